/*
 * Extends a campaign map node button so that it marks completed missions as medals, hides related
 * objects when disabled, and can queue an unlock animation on the screen's shared animation
 * sequencer. The unlock sequence hides each related object and queues reactivating it and firing
 * an "invoke" rules event on it. It then swaps the disabled sprite for the in-progress sprite and
 * starts the sequencer. A separate gate state hides the disabled, in-progress and complete sprites
 * and shows only the gate sprite.
 */
using UnityEngine;
using System.Collections.Generic;

public class CampaignNodeButton : NodeButton 
{	
	public Transform m_GateActiveSprite;

	public CampaignScreenContext m_campaignScreenContext;
	public RulesHandle m_campaignRulesHandle;

	public MedalContainerModule m_medalContainer;

	public override void SetDisabled(Rules.Mission mission)
	{
		base.SetDisabled(mission);
		RelatedObjectsSetEnabled(false);
	}
	
	public override void SetMissionsCompleted(List<Rules.Mission> missions , List<Rules.Mission> missionsCompleted)
	{
		// Handle medals display
		for(int x = 0; x < missions.Count; x++)
		{
			// Medal slots are indexed by each mission's position in missions, not by completion
			// order, so a completed missions[1] lights medal 1.
			if(missionsCompleted.Contains(missions[x]))
			{
				m_medalContainer.SetMedalCompleted(x);
			}
		}
	}
	
	public override void SetInProgress(Rules.Mission mission)
	{
		base.SetInProgress(mission);
		// The unlock animation plays only when setup data exists and requests it; null setup data
		// skips it.
		if(m_campaignScreenContext.setupData != null && m_campaignScreenContext.setupData.playUnlockedNewNodeAnimation)
		{
			PlayUnlockedAnimation();
		}
	}
	
	public void PlayUnlockedAnimation()
	{
		UIAnimationSequencer uiAnimSeq = m_campaignScreenContext.m_animationSequencer;

		for(int i = 0, count = relatedGameObjects.Count; i < count; i++)
		{
			relatedGameObjects[i].SetActive(false);
			uiAnimSeq.AddStep(UIAnimationSequencer.StepTypes.SetActive , true , relatedGameObjects[i] , 0.25f , null);
			uiAnimSeq.AddStep(FireRulesEvent , "invoke" , relatedGameObjects[i]);
		}
		
		disabledSprite.gameObject.SetActive(true);
		inprogressSprite.gameObject.SetActive(false);
		
		uiAnimSeq.AddStep(UIAnimationSequencer.StepTypes.SetActive , false , disabledSprite.gameObject , 0.25f , null);
		uiAnimSeq.AddStep(UIAnimationSequencer.StepTypes.SetActive , true , inprogressSprite.gameObject , 0.25f , null);

		uiAnimSeq.AddStep(FireRulesEvent , "invoke" , inprogressSprite.gameObject);
		
		uiAnimSeq.Begin();
	}

	public void SetGateActive()
	{
		disabledSprite.gameObject.SetActive(false);
		inprogressSprite.gameObject.SetActive(false);
		completeSprite.gameObject.SetActive(false);
		m_GateActiveSprite.gameObject.SetActive(true);
	}
	

	// animation delegate to call a specfic event on a gameobject's ruleset independent of its current state
	float FireRulesEvent(object data , GameObject target , float time)
	{
		// Returns the time it was given unchanged, and a target without a RulesObject fires
		// nothing.
		RulesObject ro  = target.GetComponent<RulesObject>();

		if(ro != null)
		{
			m_campaignRulesHandle.FireEventOnRuleList((string)data , ro.ObjectDesc.ruleList);
		}
		
		return time;
	}
}
