using System.Collections.Generic;
using Rules;

namespace Tutorial
{
	/// <summary>
	/// Unlocks are stored by their int value, so only insert entries just before Count.
	/// </summary>
	public enum UnlockType
	{
		None = 0,
		/// <summary>
		/// Unlocks matched by name go through IUnlockCallbacks.
		/// </summary>
		LandingScreenRaceButton,	// Tutorial for player to unlock the landing screen race button
		// Unlocks by "nametag" (requested anywhere from other places in the game code, like the MenuNode
		Creds,
		Tickets,
		Gold,
		Perfects,
		Retry,
		HUDTimeToBeat,
		Wax,
		Ullr,
		Rewind,
		Restart,
		Flow,
		FreeridePrime,
		NewGearNotification,
		Leaderboards,
		TutorialComplete,
		PerfectRace,	// Delivered by the system once "perfect" races are possible
		BoostScreen,
		BackButton,
		InventoryScreenButton,
		StoreScreenButton,
		GlobalChallenges,
		/// <summary>
		/// Count is the number of unlock types and must stay last.
		/// </summary>
		Count
	}
	
    /// <summary>
    /// Hooks the tutorial manager uses to persist progress and talk to the game.
    /// </summary>
    public interface ITutorialCallbacks
    {
		void Initialize(TutorialManager manager, TutorialManager.TutorialRestoreFunction tutorialRestoreFunction);
		void Start();
		bool StartTutorial();

		/// <summary>
		/// Each out list must be set, even when empty, when there is no saved data.
		/// </summary>
		void ImportTutorials(out List<TutorialStepDesc> activeTutorials, out List<int> unlocks, out Dictionary<string, int> branchProgression);
		void ExportTutorials(List<TutorialStepDesc> activeTutorials, List<int> unlocks, Dictionary<string, int> branchProgression);
		void Log(string text);
		void Clear();
		void FireRulesEvent(string eventName, TutorialStepDesc tutorialStep);
    }

	public interface IUnlockCallbacks
	{
		/// <summary>
		/// Unlocks are looked up by the UnlockType name as a string, so renaming an entry breaks
		/// saved unlocks.
		/// </summary>
		bool IsUnlocked(string unlockTypeName);
		void Unlock(string unlockTypeName);
	}
}
