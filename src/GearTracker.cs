/*
 * Equips a racer's gear and computes its normalized movement stats. Gear and boosts come from a
 * GhostCreator when one is given; for the level's main player they come from the session race
 * setup and the inventory object. Other objects keep their gear and get no boosts. Stats come from
 * ChallengeStats when given, otherwise from the rules mixin cached in Awake. Each stat is divided
 * by 100 and clamped to 0..1, and top speed is also written to SpeedModel.
 */
using UnityEngine;
using System.Collections.Generic;
using Rules;

public class GearTracker : MonoBehaviour {

	public float m_topSpeed;
	public float m_turnAcceleration;
	public float m_jumpAcceleration;
	public float m_turnAssist;
	public float m_jumpAssist;

	RulesMixin m_mixin;

	void Awake() 
	{
        m_mixin = gameObject.GetComponent<RulesHandle>().RulesMixin;
    }

    void SwapInUllrHelmet() 
	{
	}

    public void RefreshGear(GhostCreator gc = null, ChallengeStats stats = null) 
	{
		//Determine whether we are equipping a live player or a ghost
        WargearManager wargearManager = gameObject.GetComponent<WargearManager>();
		// Only the first tuning entry is read, and only when a wax or Ullr boost applies.
		var gameTuningData = Rules.RulesManager.Instance().GetAllOfType<Rules.GameTuningData>();

        bool equipWaxen = false;
        bool equipUllr = false;

        if (gc != null)
        {
            List<string> boosts = gc.GetBoosts();
            if (boosts != null)
            {
                equipWaxen = boosts.Contains("w");
                equipUllr = boosts.Contains("u");
            }
            wargearManager.EquipWargear(gc.GetGear());
        }
        else if (gameObject == LevelManager.Instance.MainPlayer)
        {
            equipWaxen = GameManager.Instance.SessionData.raceSetupData.usingWax;
            equipUllr = GameManager.Instance.SessionData.raceSetupData.usingUllr;
            GameObject inventoryObject = GameManager.Instance.SessionData.InventoryPlayerObject;
            WargearManager invWarmanager = inventoryObject.GetComponent<WargearManager>();
            // The inventory preview object is hidden, and its equipment list is copied into a new
            // list before equipping.
            inventoryObject.SetActive(false);

            // Passing the inventory info to equip rather than using the IDs because wargear doesn't always stay consistent
            List<string> gearList = new List<string>(invWarmanager.EquipmentModule.GetEquipmentList());
            wargearManager.EquipWargear(gearList);
        }

        float topSpd = 0f;

        if (stats != null)
        {
            topSpd = stats.m_topSpeed;
        }
        else
        {
            topSpd = System.Convert.ToSingle(m_mixin.GetModifier(ModifierType.TopSpeed));
        }

        if (equipUllr)
        {
            gameObject.GetComponent<GameplayLogicHandler>().PerfectRunBoosts = gameTuningData[0].gameplayData.numUllrsPerRace;
        }

        // The wax boost is added before scaling: a modifier of 70 plus a boost of 20 gives 0.9,
        // while a total of 110 clamps to 1.
        if (equipWaxen || equipUllr)
        {
            topSpd += gameTuningData[0].gameplayData.waxBoostVal;
		}

        // Divide all the outgoing values by 100 for use in the program
        m_topSpeed = Mathf.Clamp(topSpd / 100, 0.0f, 1.0f);
        gameObject.GetComponent<SpeedModel>().m_speedBlend = m_topSpeed;

        if (stats != null)
        {
            m_turnAcceleration = Mathf.Clamp(stats.m_turnAcceleration / 100, 0.0f, 1.0f);
            m_jumpAcceleration = Mathf.Clamp(stats.m_jumpAcceleration / 100, 0.0f, 1.0f);
            m_turnAssist = Mathf.Clamp(stats.m_turnAssist / 100, 0.0f, 1.0f);
            m_jumpAssist = Mathf.Clamp(stats.m_jumpAssist / 100, 0.0f, 1.0f);
        }
        else
        {
            m_turnAcceleration = Mathf.Clamp(System.Convert.ToSingle(m_mixin.GetModifier(ModifierType.TurnAcceleration)) / 100, 0.0f, 1.0f);
            m_jumpAcceleration = Mathf.Clamp(System.Convert.ToSingle(m_mixin.GetModifier(ModifierType.JumpAcceleration)) / 100, 0.0f, 1.0f);
            m_turnAssist = Mathf.Clamp(System.Convert.ToSingle(m_mixin.GetModifier(ModifierType.TurnAssist)) / 100, 0.0f, 1.0f);
            m_jumpAssist = Mathf.Clamp(System.Convert.ToSingle(m_mixin.GetModifier(ModifierType.JumpAssist)) / 100, 0.0f, 1.0f);
        }


        if (equipUllr)
        {
            // The Ullr item is equipped after the rest of the gear.
            wargearManager.EquipWargear("Ullr");
        }
        
    }
}
