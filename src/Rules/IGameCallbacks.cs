/*
 * Interface through which the rules code reaches the host game: lookups on game objects, logging,
 * localized strings, tick counts, triggering effects, spawning, bracketing calls and status change
 * notifications. Game objects are passed as plain object, so an implementation must handle
 * whatever object type the host passes in.
 */
using System;

namespace Rules
{
    public interface IGameCallbacks
    {
		string GetLocalizedStringByLocID(string locID);

        string GetDebugName(object target);
		object GetGameObjectByName(object source, string name);

		void Log(string s);
        void Error(string s);
        float GetPower(object target);
        float GetMaxHealth(object target);
        Int32 GetLevel(object target);
        int GetNumberAquired(object target, string name);
        string GetObjectName(object target);
        bool IsMissionComplete(object target, string name);

        object GetInstanceController(object target);
		object FindChildWithName(object obj, string name);
        object GetCreator(object target);
        Rules.Object GetObjectDefinition(object target);
	
		int GetTickCount();

		void TriggerAffect(object source, object target, float value, RuleContext context, Rule rule);
        object SpawnObject(object source, object target, float value, RuleContext context, Rule rule, Rules.Object spawnObject);
			
		/// <summary>
		/// The start and end of a call share a callID; the end also says whether it was a tick
		/// event.
		/// </summary>
		void OnStartCall(int callID, object contextData);
		void OnEndCall(int callID, bool isTickEvent);

		RulesMixin GetRulesMixin(object gameObject);
		void OnStatusAdded(RulesMixin rm, StatusInstance si);
		void OnStatusRemoved(RulesMixin rm, StatusInstance si);
		void OnStatusUpdated(RulesMixin rm, StatusInstance si);
		void OnStatusRestored(RulesMixin rm, StatusInstance si);
    }
}
