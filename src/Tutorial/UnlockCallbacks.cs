/*
 * Translates unlock names into UnlockType values and records unlocks as ints in
 * TutorialManager.Unlocks. The string overloads look the name up in a static table; an unknown
 * name logs an error and yields false or does nothing. Otherwise they pass the enum value to the
 * typed overloads. Unlock adds the int only if it is missing, then notifies the scene controller,
 * the screen context and each registered UnlockablesHandler. These notifications are sent even
 * when the type was already unlocked.
 */
namespace Tutorial
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Unlock interface doesn't specify types - as that will be tutorial specific code.
    /// We use the string naming convention as our actual calls will be to a common interface
    /// Classes that want to have this unlock communication functionality - implement this.
    /// Register to the tutorial - tutorial calls this interface and specifies the type in the dictionary
    /// </summary>
    public class UnlockCallbacks : IUnlockCallbacks
    {
        /// <summary>
        /// Keys are the enum names produced by ToString, so a name must match exactly, including
        /// case, for a lookup to succeed.
        /// </summary>
        public static readonly Dictionary<string, UnlockType> UNLOCK_TYPES_BY_NAME;

        /// <summary>
        /// Captured once in the constructor, so each instance works against whichever manager
        /// instance existed when it was created.
        /// </summary>
        private TutorialManager tutorialManager;

        public UnlockCallbacks()
        {
            this.tutorialManager = TutorialManager.Instance;
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so listing a type twice makes the static
        /// initialization fail. A new UnlockType not added here can't be used through the string
        /// overloads.
        /// </summary>
        static UnlockCallbacks()
        {
            Dictionary<string, UnlockType> unlockTypesByName = new Dictionary<string, UnlockType>();
            unlockTypesByName.Add(UnlockType.None.ToString(), UnlockType.None);
            unlockTypesByName.Add(UnlockType.LandingScreenRaceButton.ToString(), UnlockType.LandingScreenRaceButton);
            unlockTypesByName.Add(UnlockType.Creds.ToString(), UnlockType.Creds);
            unlockTypesByName.Add(UnlockType.Tickets.ToString(), UnlockType.Tickets);
            unlockTypesByName.Add(UnlockType.Gold.ToString(), UnlockType.Gold);
            unlockTypesByName.Add(UnlockType.Retry.ToString(), UnlockType.Retry);
            unlockTypesByName.Add(UnlockType.Wax.ToString(), UnlockType.Wax);
            unlockTypesByName.Add(UnlockType.Ullr.ToString(), UnlockType.Ullr);
            unlockTypesByName.Add(UnlockType.Rewind.ToString(), UnlockType.Rewind);
            unlockTypesByName.Add(UnlockType.Restart.ToString(), UnlockType.Restart);
            unlockTypesByName.Add(UnlockType.Flow.ToString(), UnlockType.Flow);
            unlockTypesByName.Add(UnlockType.FreeridePrime.ToString(), UnlockType.FreeridePrime);
            unlockTypesByName.Add(UnlockType.NewGearNotification.ToString(), UnlockType.NewGearNotification);
            unlockTypesByName.Add(UnlockType.Leaderboards.ToString(), UnlockType.Leaderboards);
            unlockTypesByName.Add(UnlockType.TutorialComplete.ToString(), UnlockType.TutorialComplete);
            unlockTypesByName.Add(UnlockType.Perfects.ToString(), UnlockType.Perfects);
            unlockTypesByName.Add(UnlockType.HUDTimeToBeat.ToString(), UnlockType.HUDTimeToBeat);
            unlockTypesByName.Add(UnlockType.PerfectRace.ToString(), UnlockType.PerfectRace);
            unlockTypesByName.Add(UnlockType.BoostScreen.ToString(), UnlockType.BoostScreen);
            unlockTypesByName.Add(UnlockType.BackButton.ToString(), UnlockType.BackButton);
            unlockTypesByName.Add(UnlockType.InventoryScreenButton.ToString(), UnlockType.InventoryScreenButton);
            unlockTypesByName.Add(UnlockType.StoreScreenButton.ToString(), UnlockType.StoreScreenButton);
            unlockTypesByName.Add(UnlockType.GlobalChallenges.ToString(), UnlockType.GlobalChallenges);

            UNLOCK_TYPES_BY_NAME = unlockTypesByName;
        }

        public bool IsUnlocked(string unlockTypeName)
        {
            // Checking the key first turns an unknown name into a logged error and a false result
            // instead of a KeyNotFoundException.
            if (!UNLOCK_TYPES_BY_NAME.ContainsKey(unlockTypeName))
            {
                Debug.LogError("There is no unlock key of : " + unlockTypeName);
                return false;
            }

            return IsUnlocked(UNLOCK_TYPES_BY_NAME[unlockTypeName]);
        }

        public bool IsUnlocked(UnlockType unlockType)
        {
            // Unlocks are stored as int casts of the enum, so a type is unlocked only if that int
            // value is present in the list.
            return tutorialManager.Unlocks.Contains((int)unlockType);
        }

        public void Unlock(string unlockTypeName)
        {
            if (!UNLOCK_TYPES_BY_NAME.ContainsKey(unlockTypeName))
            {
                Debug.LogError("There is no unlock key of : " + unlockTypeName);
                return;
            }

            Unlock(UNLOCK_TYPES_BY_NAME[unlockTypeName]);
        }

        public void Unlock(UnlockType unlockType)
        {
            // The Contains check keeps each value in the list at most once, however many times
            // Unlock is called.
            if (!tutorialManager.Unlocks.Contains((int)unlockType))
            {
                tutorialManager.Unlocks.Add((int)unlockType);
            }

            // Classes that want to be notified about unlocks get their Unlock method called below
            // whenever UnlockCallbacks.Unlock is called with a given UnlockType
            if (SceneController.Exists)
            {
                SceneController.Instance.Unlock(unlockType);
            }

            if (ScreenContext.Instance != null)
            {
                ScreenContext.Instance.Unlock(unlockType);
            }
            
            // The count is read once before the loop, so handlers registered while the loop runs
            // are not notified by this call.
            for (int i = 0, count = UnlockablesHandler.Instances.Count; i < count; ++i)
            {
                UnlockablesHandler.Instances[i].Unlock(unlockType);
            }
        }
    }
}
