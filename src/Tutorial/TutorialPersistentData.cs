namespace Tutorial
{
    using System;
    using System.Collections.Generic;
    using TalviNia;
    using static TalviNia.PersistenceManager;

    /// <summary>
    /// Tutorial progress as saved. On load it adds to the lists that already exist and does not
    /// clear them, so it should run only on a fresh object.
    /// </summary>
    public class TutorialPersistentData : IPersistentDataObject
    {
        public bool bypassed = false;

        // We will allow the player to save and quit at anytime during the tutorial and then pick up where they left off.
        // The way we do this is this bool and by checking the count on the currentTutorialSteps.
        // We check these two data points when the player returns - then we can put them in the current
        // step of the tutorial.
        public bool started = false;

        // The tutorial data version, checked against DataObjectVersions.TutorialDataVersion on load
        public float versionNumber = 1f;

        //Holds the unlocked UnlockType values
        public List<int> unlocks = new List<int>();

        // Used to ensure the player has completed all of the tutorial branches for the current section
        public List<string> currentTutorialSteps = new List<string>();

        // This will hold the branch name and the current step of the branch to remind us where the player is within
        // the tutorial logic at a particular branch
        public Dictionary<string, int> branchProgression = new Dictionary<string, int>();

        public TutorialPersistentData()
        {
            // A new object is stamped with the current version, so fresh data always passes the
            // check on load.
            this.versionNumber = DataObjectVersions.TutorialDataVersion;
        }

        public void OnLoadPersistentData(object data, int version)
        {
            // No safety checks as we always want this to load after a fresh install.
            Dictionary<string, object> persistedData = data as Dictionary<string, object>;

            if (persistedData != null && persistedData.ContainsKey("versionNumber"))
            {
                this.versionNumber = Convert.ToSingle(persistedData["versionNumber"]);

                // Any version mismatch, older or newer, throws OldVersionException and stops the
                // load, so stale tutorial data is never merged in.
                if (this.versionNumber != DataObjectVersions.TutorialDataVersion)
                {
                    throw new PersistenceManager.OldVersionException(this.versionNumber, DataObjectVersions.TutorialDataVersion);
                }

                if (persistedData.ContainsKey("started"))
                {
                    this.started = Convert.ToBoolean(persistedData["started"]);
                }

                if (persistedData.ContainsKey("currentTutorialSteps"))
                {
                    object[] data2 = persistedData["currentTutorialSteps"] as object[];

                    if (data2 != null)
                    {
                        foreach (var branchName in data2)
                        {
                            currentTutorialSteps.Add(Convert.ToString(branchName));
                        }
                    }
                }

                if (persistedData.ContainsKey("unlocks"))
                {
                    // Accepts any list the deserializer gives, such as an int[] or an object[].
                    System.Collections.IEnumerable unlocks = persistedData["unlocks"] as System.Collections.IEnumerable;

                    if (unlocks != null)
                    {
                        foreach (var unlock in unlocks)
                        {
                            this.unlocks.Add(Convert.ToInt32(unlock));
                        }
                    }
                }

                if (persistedData.ContainsKey("branchProgression"))
                {
                    Dictionary<string, object> data2 = persistedData["branchProgression"] as Dictionary<string, object>;

                    if (data2 != null)
                    {
                        foreach (KeyValuePair<string, object> kvp in data2)
                        {
                            // Add throws on a duplicate branch key.
                            branchProgression.Add(Convert.ToString(kvp.Key), Convert.ToInt32(kvp.Value));
                        }
                    }
                }
            }
        }
      }
}
