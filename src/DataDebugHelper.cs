/*
 * Debug singleton driven by inspector fields. Each frame, Update checks the fields, writes any set
 * value into the persisted player data, clears the field so it acts once, and reloads the current
 * scene if anything changed. It can overwrite tickets, premium currency, loot and one boost count,
 * and it can grant all wargear that has statuses. It can also mark campaign tracks as completed up
 * to a number while moving the tutorial to a matching step.
 */
using Rules;
using static TalviNia.CommonInventoryManager;
using System;
using System.Collections.Generic;
using UnityEngine;

public class DataDebugHelper : Singleton<DataDebugHelper> {

    public int m_giveDebugTickets = 0;
    public int m_giveDebugPremium = 0;
    public int m_giveDebugLoot = 0;
    public string m_giveDebugBoostType;
    public int m_giveDebugBoostAmount = 0;

    public bool m_giveAllGear = false;
    
    public int m_openToTrackNum = 0;
    /// <summary>
    /// Tutorial step to activate for each track number, indexed from 0. SkipTutorialSteps takes the
    /// entry at the requested track.
    /// </summary>
    public string[] TUTORIAL_STEP_PER_TRACK = new string[11] {  "welcomeToFreeride", 
    															"gameplay2-1",
    															"gameplay3-1",
    															"gameplay4-1",
    															"preRaceScreen1-1",
    															"preRaceScreen2-1",
    															"preRaceScreen3-1",
    															"campaign1-1",
    															"campaign2-1",
    															"campaign3-1",
    															"campaign4-1" }; 
    
    /// <summary>
    /// Replaces the inventory with every wargear that has at least one status, all in Construction
    /// state. It then switches the items named in the playerGear loot table to Available and
    /// re-equips the player from the saved data.
    /// </summary>
    public void GiveAllGear()
    {
        PlayerData pd = GameManager.Instance.SavedData.PersistentPlayerData;
        pd.inventory.Clear();
        List<Wargear> allGear = RulesManager.Instance().GetAllOfType<Wargear>();
        foreach (Wargear w in allGear)
        {
            if (w.statusList != null && w.statusList.Count > 0)
            {
                ItemStatus status = new ItemStatus();
                status.name = w.name;
                status.state = NetworkObjectState.Construction;
                status.TimeToDeliverStart = DateTime.Now;
                status.TimeToDeliverEnd = DateTime.Now;
                status.uses = 0;
                pd.inventory.Add(status);
            }
        }
        List<Loot> all_gear = RulesManager.Instance().GetAllOfType<Loot>();
        foreach (Loot l in all_gear)
        {
            if (l.name.Equals("playerGear"))
            {
                foreach (string name in l.rewards)
                {
                   foreach (ItemStatus i in pd.inventory)
                   {
                       if (i.name.Equals(name))
                       {
                           i.state = NetworkObjectState.Available;
                       }
                   } 
                }
            }
        }
        GameManager.Instance.SavedData.EquipInventoryPlayerFromPlayerData();
    }
    
    /// <summary>
    /// Removes the first "Node" from the location and parses the rest, so "Node7" yields 7. A
    /// location without "Node" is parsed whole, and non-numeric text makes Convert.ToInt32 throw.
    /// </summary>
    private int GetNodeNumberFromLocation(string sourceString) {
    	string searchString = "Node";
    	int index = sourceString.IndexOf(searchString);
    	string extractedNumberString = (index < 0) ? sourceString : sourceString.Remove(index, searchString.Length);
    	return Convert.ToInt32(extractedNumberString);
    }
    
    /// <summary>
    /// Each node at or below tracknum gets a fixed completed result (skill 99, time 10, rating 1),
    /// which is saved. Campaign progress is then set to tracknum and marked dirty so
    /// SaveCampaignData writes it.
    /// </summary>
    public void OpenTracksUpTo(int tracknum) {
        List<Node> nodes = RulesManager.Instance().GetAllOfType<Node>();
        Dictionary<int, LevelResultsStats> results = GameManager.Instance.SavedData.LevelResults;
        foreach (Node n in nodes)
        {
        	if (!String.IsNullOrEmpty(n.location) && GetNodeNumberFromLocation(n.location) <= tracknum) {
        		LevelResultsStats lrs = results[n.id];
        		lrs.bestSkill = 99.0f;
        		lrs.bestTime = 10.0f;
        		lrs.ratingAchieved = 1;
        		lrs.perfectUllr = false;
                GameManager.Instance.SavedData.SaveLevelResults(n.id, null, true);
        	}
        }
        CampaignData campaignData = GameManager.Instance.SavedData.CampaignData;
        campaignData.myCampaignProgress = tracknum;
        campaignData.dirty = true;
        GameManager.Instance.SavedData.SaveCampaignData();
    }

    /// <summary>
    /// Nonzero fields replace values rather than add to them: setting tickets to 5 leaves exactly
    /// 5.
    /// </summary>
    public void Update()
    {
        PlayerData pd = GameManager.Instance.SavedData.PersistentPlayerData;
        bool reload = false;
        if (m_giveDebugTickets != 0)
        {
            pd.ticketCount = m_giveDebugTickets;
            m_giveDebugTickets = 0;
            reload = true;
        }
        if (m_giveDebugPremium != 0)
        {
            pd.premiumCurrency = m_giveDebugPremium;
            m_giveDebugPremium = 0;
            reload = true;
        }
        if (m_giveDebugLoot != 0)
        {
            pd.loot = m_giveDebugLoot;
            m_giveDebugLoot = 0;
            reload = true;
        }
        // The boost type is a key into pd.boosts. Both fields are reset after the amount is
        // written.
        if (!m_giveDebugBoostType.Equals(String.Empty))
        {
            pd.boosts[m_giveDebugBoostType].Num = m_giveDebugBoostAmount;
            m_giveDebugBoostType = String.Empty;
            m_giveDebugBoostAmount = 0;
            reload = true;
        }
        
        if (m_giveAllGear)
        {
            m_giveAllGear = false;
            GiveAllGear();
            reload = true;
        }
        
        // Only a target beyond current progress triggers this, so once progress reaches the field,
        // later frames skip it.
        if (m_openToTrackNum > GameManager.Instance.SavedData.CampaignData.myCampaignProgress) {
        	OpenTracksUpTo(m_openToTrackNum);
        	SkipTutorialSteps(m_openToTrackNum);
            reload = true;
        }
        
        if (reload)
        {
            // Reloading the current scene lets screens pick up the changed saved data.
            GameManager.Instance.TransitionScene(Application.loadedLevelName, false);
        }
    }
    
	/// <summary>
	/// The loop leaves nextStepName at the table entry for index level, or empty when level is past
	/// the table. Level 3 picks gameplay4-1, and level 11 picks nothing.
	/// </summary>
	public void SkipTutorialSteps(int level) {
		string nextStepName = String.Empty;
		int numStepsInDebugList = TUTORIAL_STEP_PER_TRACK.Length;
		for(int i = 0; i < level + 1; i++) {
			// The steps should complete anyway by the normal course, but just in case we beat the tutorialStep event handlers or something,
			// we need to make sure everything is complete, so we simulate the completion or completion-activation of something.
			if(i >= numStepsInDebugList) {
				nextStepName = String.Empty;
				break;
			}
			nextStepName = TUTORIAL_STEP_PER_TRACK[i];
		}
		// If we have a step to skip to, activate it.
		if (!String.IsNullOrEmpty(nextStepName)) {
			// Clears tutorial state before activating the chosen step, then marks the tutorial as
			// started and turns off the skip-tutorial debug flag.
			Singleton<Tutorial.TutorialManager>.Instance.Clear();
			TutorialStepDesc nextStep = RulesManager.Instance().GetByName<TutorialStepDesc>(nextStepName, true);
			Singleton<Tutorial.TutorialManager>.Instance.ActivateTutorialStep(nextStep);
			GameManager.Instance.Debug.debugSkipTutorial = false;
			GameManager.Instance.SavedData.TutorialData.started = true;
		}	
	}

}
