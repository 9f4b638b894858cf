/*
 * Updates the speed label and the distance-to-ghost readout, and tracks whether that readout is
 * shown.
 */
using UnityEngine;

public class HUDSpeedModule : ModuleContext
{
	public enum DistanceContext
	{
		Good,
		Bad
	}

	/// <summary>
	/// Mirrors the last EnableDistanceDisplay call; it starts true, so it reports enabled before
	/// any call.
	/// </summary>
	private bool m_ghostDisplayEnabled = true;

	public void SetSpeedText(string speed)
	{
		GetElement<UILabel>("SPEED_TEXT").text = speed;
	}

	public void EnableDistanceDisplay(bool enable)
	{
		SetElementActive("GHOST_DISTANCE_DISPLAY", enable);
		m_ghostDisplayEnabled = enable;
	}

	public void SetDistanceText(DistanceContext context, string distance)
	{
		GetElement<UILabel>("DISTANCE_TEXT").text = distance;
		// Exactly one background is left active for each context.
		switch(context)
		{
		case DistanceContext.Good:
			SetElementActive("GOOD_DISTANCE_BG", true);
			SetElementActive("BAD_DISTANCE_BG", false);
			break;
		case DistanceContext.Bad:
			SetElementActive("BAD_DISTANCE_BG", true);
			SetElementActive("GOOD_DISTANCE_BG", false);
			break;
		}
	}

	public bool IsGhostDisplayEnabled()
	{
		return m_ghostDisplayEnabled;
	}
}
