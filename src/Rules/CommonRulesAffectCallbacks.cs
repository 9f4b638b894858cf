using System.Collections.Generic;
using UnityEngine;

namespace Rules
{
	/// <summary>
	/// The affects every game gets, named by class like the game's own (RulesAffectCallbacks).
	/// </summary>
	public class CommonRulesAffectCallbacks
	{
		public static IEnumerable<IAffectCallback> callbacks = new IAffectCallback[] {
			new SHOW_POPUP(),
			new FIRE_EVENT(),
			new PLAY_SFX(),
			new ADD_MUSIC_TRIGGER(),
			new REMOVE_MUSIC_TRIGGER(),
		};

		/// <summary>
		/// Shows the Popup named valueStr.
		/// </summary>
		public class SHOW_POPUP : IAffectCallback
		{
			public void Execute(object source, object target, float value, RuleContext context, Rule rule)
			{
				Popup popup = RulesManager.instance.GetByName<Popup>(rule.valueStr);
				if (popup != null)
				{
					popup.Execute();
				}
			}
		}

		/// <summary>
		/// Fires the event valueStr on the target, with this event's source and arguments.
		/// </summary>
		public class FIRE_EVENT : IAffectCallback
		{
			public void Execute(object source, object target, float value, RuleContext context, Rule rule)
			{
				RulesManager.GetRulesMixin(target).OnEvent(rule.valueStr, source, target, context.args);
			}
		}

		/// <summary>
		/// Plays the SFXTrigger named valueStr at the target (the source when the target is no
		/// object), under the rule's status.
		/// </summary>
		public class PLAY_SFX : IAffectCallback
		{
			public void Execute(object source, object target, float value, RuleContext context, Rule rule)
			{
				GameObject at = (target as GameObject) ?? (source as GameObject);
				SFXTrigger trigger = RulesManager.instance.GetByName<SFXTrigger>(rule.valueStr);
				if (at != null && trigger != null)
				{
					Audio.AudioManager.Instance.PlaySFX(trigger, at.transform, context.parentStatus, null);
				}
			}
		}

		/// <summary>
		/// Puts the MusicTrigger named valueStr on top of the music stack: its playlist plays.
		/// </summary>
		public class ADD_MUSIC_TRIGGER : IAffectCallback
		{
			public void Execute(object source, object target, float value, RuleContext context, Rule rule)
			{
				Audio.AudioManager.Instance.AddMusicTrigger(RulesManager.instance.GetByName<MusicTrigger>(rule.valueStr));
			}
		}

		/// <summary>
		/// Takes the MusicTrigger named valueStr off the music stack.
		/// </summary>
		public class REMOVE_MUSIC_TRIGGER : IAffectCallback
		{
			public void Execute(object source, object target, float value, RuleContext context, Rule rule)
			{
				Audio.AudioManager.Instance.RemoveMusicTrigger(RulesManager.instance.GetByName<MusicTrigger>(rule.valueStr));
			}
		}
	}
}
