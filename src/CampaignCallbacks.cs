using UnityEngine;

/// <summary>
/// What a campaign screen does for the campaign manager: it hears of each node button, of the
/// mission picked (open, locked or to collect) and of the map's buttons.
/// </summary>
public abstract class CampaignCallbacks : MonoBehaviour
{
	public abstract void OnRegisterNodeButton(NodeButton nodeButton);
	public abstract void SelectMission(CampaignManager.MissionDesc missionDesc);
	public abstract void SelectLockedMission(CampaignManager.MissionDesc missionDesc);
	public abstract void SelectCollectMission(CampaignManager.MissionDesc missionDesc);
	public abstract void SetVisualLink(GameObject node, Vector3 node1Position, Vector3 node2Position);
	public abstract void OnPlayLevel(GameObject go);
	public abstract void AdvanceToNextCampaign();
	public abstract void ReturnToPreviousCampaign();
	public abstract void ReturnToCampaign(GameObject go);
	public abstract void ReturnToMainMenu();
	public abstract void OpenInventory();
	public abstract void OpenShop();
	public abstract void GoToPvp();
}
