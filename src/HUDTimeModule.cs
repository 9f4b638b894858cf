/*
 * Fills the HUD timer labels and toggles the target time, wax and mission-tier markers by element
 * name.
 */
using UnityEngine;

public class HUDTimeModule : ModuleContext
{
	/// <summary>
	/// Both parts arrive as finished strings; no formatting happens here.
	/// </summary>
	public void SetTimeText(string seconds, string subseconds)
	{
		GetElement<UILabel>("TIME_SECONDS_TEXT").text = seconds;
		GetElement<UILabel>("TIME_SUB_SECONDS_TEXT").text = subseconds;
	}

	public void EnableTargetTimeDisplay(bool enable)
	{
		SetElementActive("TARGET_TIME_DISPLAY", enable);
	}

	public bool IsTargetTimeDisplayEnabled()
	{
		// Uses activeInHierarchy, so this returns false when a parent is inactive even after
		// enabling the display.
		return GetElement("TARGET_TIME_DISPLAY").activeInHierarchy;
	}

	public void SetWaxEnabled(bool enable)
	{
		SetElementActive("WAX_DISPLAY", enable);
	}

	/// <summary>
	/// Every case sets all four markers, so exactly one stays visible.
	/// </summary>
	public void SetTargetTimeContext(GameConst.Enums.MissionTypes missionType, OnlineUser opponent = null)
	{
		switch (missionType)
		{
		case GameConst.Enums.MissionTypes.Bronze:
			SetElementActive("BRONZE_CONTEXT", true);
			SetElementActive("SILVER_CONTEXT", false);
			SetElementActive("GOLD_CONTEXT", false);
			SetElementActive("OTHER_CONTEXT", false);
			break;
		case GameConst.Enums.MissionTypes.Silver:
			SetElementActive("SILVER_CONTEXT", true);
			SetElementActive("BRONZE_CONTEXT", false);
			SetElementActive("GOLD_CONTEXT", false);
			SetElementActive("OTHER_CONTEXT", false);
			break;
		case GameConst.Enums.MissionTypes.Gold:
			SetElementActive("GOLD_CONTEXT", true);
			SetElementActive("BRONZE_CONTEXT", false);
			SetElementActive("SILVER_CONTEXT", false);
			SetElementActive("OTHER_CONTEXT", false);
			break;
		case GameConst.Enums.MissionTypes.Other:
			SetElementActive("OTHER_CONTEXT", true);
			SetElementActive("BRONZE_CONTEXT", false);
			SetElementActive("SILVER_CONTEXT", false);
			SetElementActive("GOLD_CONTEXT", false);
			if (opponent != null)
			{
				opponent.GetPicture(GetElement<UITexture>("AVATAR_ICON"));
				GetElement<UILabel>("AVATAR_NAME_TEXT").text = opponent.username;
			}
			else
			{
				// With no opponent, only the name label is hidden; the avatar icon is left as it
				// was.
				SetElementActive("AVATAR_NAME_TEXT", false);
			}
			break;
		}
	}

	public void SetTargetTimeText(string text)
	{
		GetElement<UILabel>("TARGET_TIME_TEXT").text = text;
	}
}
