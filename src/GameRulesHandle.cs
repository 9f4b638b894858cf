/*
 * Forwards input and level events from the EntityController on the same GameObject into the rules
 * system as named events. Start subscribes each handler once when that controller is present, and
 * each handler then raises one event with this GameObject as its source.
 */
using UnityEngine;
using System.Collections;

public sealed class GameRulesHandle : RulesHandle 
{
    public GameRulesHandle()
    {
    }
    public void Start()
    {
		// Without an EntityController on the same object, nothing is subscribed and none of these
		// handlers is triggered from here.
		EntityController controller = gameObject.GetComponent<EntityController>();
		if ( controller != null )
		{
			controller.OnTapForAction            += new EntityController.EntityEventHandler(OnTapForAction);
			controller.OnTapForActionLeft        += new EntityController.EntityEventHandler(OnTapForActionLeft);
			controller.OnTapForActionRight       += new EntityController.EntityEventHandler(OnTapForActionRight);
			controller.OnReleaseForAction        += new EntityController.EntityEventHandler(OnReleaseForAction);
			controller.OnStartLevel              += new EntityController.EntityEventHandler(OnStartLevel);
			controller.OnTapForStart             += new EntityController.EntityEventHandler(OnTapForStart);
			controller.OnLanding                 += new EntityController.EntityEventHandler(OnLand);
		}
    }

    
    public void OnTapForStart( System.Collections.Hashtable data )
    {
        FireEvent("tap_start", gameObject);
		// Tap-to-start reaches the tutorial as well as the rules.
		Tutorial.TutorialManager.TrySendEvent( "tap_start" );
    }
    
    public void OnStartLevel( System.Collections.Hashtable data )
    {
		// Calls the rules mixin directly instead of FireEvent, with this object as both source and
		// target and no extra data.
		m_rulesMixin.OnEvent("level_start", gameObject, gameObject, null);
    }
    
    public void OnTapForAction( System.Collections.Hashtable data )
    {
		// Sends the debug one-button setting, converted to a float, as an argument named
		// oneButtonMode.
		FireEventWithArg( "tap_action", gameObject, gameObject, "oneButtonMode", 
		                    System.Convert.ToSingle(Singleton<GameManager>.Instance.Debug.debugOneButtonMode));
    }

    public void OnTapForActionLeft( System.Collections.Hashtable data )
    {
        FireEvent("tap_action_left", gameObject);
    }
    
    public void OnTapForActionRight( System.Collections.Hashtable data )
    {
        FireEvent("tap_action_right", gameObject);
    }
    
    public void OnReleaseForAction( System.Collections.Hashtable data )
    {
        FireEvent("release_action", gameObject);
    }

    public void OnLand( System.Collections.Hashtable data )
    {
		FireEvent("landing", gameObject);
    }
	
}
