/*
 * On click, selects a mission by storing its scene name in the session. It does this only when the
 * rules define a Scene with that name.
 */
using UnityEngine;

public class ButtonSetMissionData : MonoBehaviour
{
    public string MissionTarget = "ForgeWorld_RunForever";

    public void Start()
    {
        UIEventListener.Get(base.gameObject).onClick += this.ButtonPress;
    }

    public void ButtonPress(GameObject go)
    {
        Rules.Scene scene = Rules.RulesManager.Instance().GetByName<Rules.Scene>(this.MissionTarget);
        if (scene != null)
        {
            Singleton<GameManager>.Instance.SessionData.sceneDefinitionName = this.MissionTarget;
            // The two character entries are added together, and only when "main_player" is absent.
            // This way a repeat click does not try to add a duplicate key.
            if (!Singleton<GameManager>.Instance.SessionData.characterData.ContainsKey("main_player"))
            {
                Singleton<GameManager>.Instance.SessionData.characterData.Add("main_player", "userCharacter");
                Singleton<GameManager>.Instance.SessionData.characterData.Add("ghost", "ghostCharacter");
            }
        }
    }
}
