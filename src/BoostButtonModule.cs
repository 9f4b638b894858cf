/*
 * Copies the four boost counts from the saved player data into their matching labels.
 */
using UnityEngine;

public class BoostButtonModule : ModuleContext 
{
	/// <summary>
	/// Refresh the UI elements to accurately reflect the current values
	/// </summary>
	public void RefreshButton()
	{
		UILabel flowLabel = GetElement<UILabel>("Label_flow_number");
		UILabel rewindLabel = GetElement<UILabel>("Label_rewind_number");
		UILabel waxLabel = GetElement<UILabel>("Label_wax_number");
		UILabel restartLabel = GetElement<UILabel>("Label_restart_number");

		// Each label must exist, and each of the keys "f", "rw", "w" and "rs" must be present in
		// boosts, because neither lookup is checked before use.
		flowLabel.text = Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.boosts["f"].Num.ToString();
		rewindLabel.text = Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.boosts["rw"].Num.ToString();
		waxLabel.text = Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.boosts["w"].Num.ToString();
		restartLabel.text = Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.boosts["rs"].Num.ToString();
	}
}
