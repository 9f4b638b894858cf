using System.Collections.Generic;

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
	}
}
