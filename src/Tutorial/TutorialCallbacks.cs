/*
 * Connects the tutorial manager to saving, loading and online sync of tutorial progress. That
 * progress is held in one TutorialPersistentData record, which is also kept as GameManager's
 * SavedData.TutorialData. Initialize hooks scene transitions and online events. ImportTutorials
 * loads the record from TutorialData.dat. ExportTutorials only stages the manager's state, and
 * _ExportTutorials writes it to disk and online when a scene transition begins. When online data
 * arrives, ReconcileWithOnlineData either replaces progress with a fully unlocked bypass record,
 * or merges the local and online records and hands the result to the registered restore function.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using JsonFx.Json;

using Rules;

using TalviNia;

using SocialWrapper;

namespace Tutorial
{
    public class TutorialCallbacks : ITutorialCallbacks
    {
        private GameManager m_gameManager;
        private TutorialManager m_tutorialManager;
        private bool m_bypassTutorial;
        private RulesHandle m_tutorialRulesHandle;

        /// <summary>
        /// BypassOutdatedTutorial, ReconcileWithOnlineData and Clear each replace this record
        /// wholesale. Each replacement is reassigned to SavedData.TutorialData, so the game keeps
        /// pointing at the current record.
        /// </summary>
        private TutorialPersistentData m_persistantData = new TutorialPersistentData();

        /// <summary>
        /// Initialize assigns this rather than adding to it, so only the last registered restore
        /// function is kept.
        /// </summary>
        private event TutorialManager.TutorialRestoreFunction TutorialRestoreFunction;

        public class ExportTutorialsData
        {
            public List<TutorialStepDesc> activeTutorials;
            public List<int> unlocks;
            public Dictionary<string, int> branchProgression;
        }

        /// <summary>
        /// Null means nothing is staged. _ExportTutorials does nothing until ExportTutorials sets
        /// this, and it clears this again after writing.
        /// </summary>
        private ExportTutorialsData m_exportData;

        public void Log(string text)
        {
        }

        /// <summary>
        /// Must run before Start and StartTutorial, which use the game manager and rules handle
        /// stored here.
        /// </summary>
        public void Initialize(TutorialManager manager, TutorialManager.TutorialRestoreFunction tutorialRestoreFunction)
        {
            m_gameManager = Singleton<GameManager>.Instance;
            m_gameManager.OnPreTransitionScene += preTransitionScene;
            m_gameManager.SavedData.TutorialData = m_persistantData;
            m_tutorialManager = manager;
            m_tutorialRulesHandle = manager.GetComponent<RulesHandle>();
            Singleton<OnlineManager>.Instance.loginSucceededEvent += this.OnOnlineNetworkLogin;
            BRADALINOnlineManager.BRADALINInstance.UserDataRetrieved += OnUserDataRetrieved;
            TutorialRestoreFunction = tutorialRestoreFunction;
        }

        public void Start()
        {
            // The status is added and the "initialize" event fired only when a Status named
            // "TutorialManager" exists.
            Status tutorialManagerStatus = RulesManager.Instance().GetByName<Status>("TutorialManager", false);
            if (tutorialManagerStatus != null)
            {
                m_tutorialRulesHandle.RulesMixin.AddStatus(tutorialManagerStatus, m_tutorialManager.gameObject, m_tutorialManager.gameObject);
                m_tutorialRulesHandle.FireEvent("initialize");
            }
        }

        public void FireRulesEvent(string eventName, TutorialStepDesc tutorialStep)
        {
            m_tutorialRulesHandle.FireEventOnRuleList(eventName, tutorialStep.ruleList);
        }

        /// <summary>
        /// Returns true only when the tutorial is begun for the first time. A debug step or the
        /// debug skip flag takes over and suppresses both the first-run start and the normal
        /// restore. The bypass flag counts as already started, so a bypassed player is restored
        /// instead.
        /// </summary>
        public bool StartTutorial()
        {
            string debugTutorialStep = m_gameManager.Debug.debugTutorialStep;
            if (!string.IsNullOrEmpty(debugTutorialStep))
            {
                m_tutorialManager.ActivateTutorialStep(RulesManager.instance.GetByName<TutorialStepDesc>(debugTutorialStep));
                m_tutorialManager.SendEvent("restore");
            }

            if (m_gameManager.Debug.debugSkipTutorial)
            {
                // Unlocks every UnlockType value below Count by its name, then asks the manager to
                // export.
                for (int i = 0; i < (int)UnlockType.Count; ++i)
                {
                    m_tutorialManager.Unlock(((UnlockType)i).ToString());
                }
                m_tutorialManager.ExportTutorials();
            }

            bool bFirstTimeUser = false;

            if (string.IsNullOrEmpty(debugTutorialStep) && !m_gameManager.Debug.debugSkipTutorial)
            {
                if (!m_persistantData.started && !m_bypassTutorial)
                {
                    bFirstTimeUser = true;
                    // it's the first time a player starts the tutorial
                    m_persistantData.started = true;

                    // start the rules engine tracking the tutorial
                    m_tutorialRulesHandle.FireEvent("start_tutorial");
                }
                else
                {
                    m_tutorialManager.SendEvent("restore");
                }
            }

            return bFirstTimeUser;
        }

        /// <summary>
        /// The outputs stay empty when the loaded record is not started. Step names with no
        /// matching rules object are logged and skipped, so one stale name does not block the rest.
        /// </summary>
        public void ImportTutorials(out List<TutorialStepDesc> activeTutorials, out List<int> unlocks, out Dictionary<string, int> branchProgression)
        {
            activeTutorials = new List<TutorialStepDesc>();
            unlocks = new List<int>();
            branchProgression = new Dictionary<string, int>();

            PersistenceManager.Instance.LoadObject(PersistenceManager.Instance.GetPath() + "TutorialData.dat", m_persistantData);

            if (!m_persistantData.started)
            {
                return;
            }

            for (int i = 0, count = m_persistantData.currentTutorialSteps.Count; i < count; ++i)
            {
                TutorialStepDesc desc = RulesManager.instance.GetByName<TutorialStepDesc>(m_persistantData.currentTutorialSteps[i], false);
                if (desc == null)
                {
                    UnityEngine.Debug.LogError("Wasn't about to find Rules Object named : " + m_persistantData.currentTutorialSteps[i]);
                }
                else
                {
                    activeTutorials.Add(RulesManager.instance.GetByName<TutorialStepDesc>(m_persistantData.currentTutorialSteps[i]));
                }
            }

            // These hand out the same list and dictionary objects the record holds, so later
            // changes made through them alter the persistent data.
            unlocks = m_persistantData.unlocks;
            branchProgression = m_persistantData.branchProgression;

            m_gameManager.SavedData.TutorialData = m_persistantData;
        }

        /// <summary>
        /// Only stores references to the given collections. Nothing is written until
        /// _ExportTutorials runs, and a later call replaces anything still staged.
        /// </summary>
        public void ExportTutorials(List<TutorialStepDesc> activeTutorials, List<int> unlocks, Dictionary<string, int> branchProgression)
        {
            m_exportData = null;
            m_exportData = new ExportTutorialsData();
            m_exportData.activeTutorials = activeTutorials;
            m_exportData.unlocks = unlocks;
            m_exportData.branchProgression = branchProgression;
        }

        public void _ExportTutorials()
        {
            if (m_exportData != null)
            {
                // save persistent!
                m_persistantData.currentTutorialSteps.Clear();
                // Steps are stored by name, so they can be looked up again through RulesManager on
                // import.
                for (int i = 0, count = m_exportData.activeTutorials.Count; i < count; ++i)
                {
                    m_persistantData.currentTutorialSteps.Add(m_exportData.activeTutorials[i].name);
                }

                m_persistantData.unlocks = m_exportData.unlocks;
                m_persistantData.branchProgression = m_exportData.branchProgression;

                // save to disk
                byte[] bytes = PersistenceManager.Instance.SaveObject(PersistenceManager.Instance.GetPath() + "TutorialData.dat", m_persistantData);

                if (m_bypassTutorial)
                {
                    m_persistantData.bypassed = true;
                }

                // save to online
                string assetData = System.Text.Encoding.Default.GetString(bytes);
                // The online copy is the same serialized bytes as the disk file, turned into a
                // string with the platform's default encoding.
                BRADALINOnlineManager.BRADALINInstance.SaveTutorials(assetData);

                m_gameManager.SavedData.TutorialData = m_persistantData;

                // Clearing the staged data means later transitions write again only after a new
                // ExportTutorials.
                m_exportData = null;
            }
        }

        private void preTransitionScene()
        {
            _ExportTutorials();
        }

        /// <summary>
        /// Replaces current progress with a record that has every UnlockType unlocked, no active
        /// steps and started set. It also sets m_bypassTutorial, so StartTutorial restores instead
        /// of starting. It then asks the manager to export and writes the staged data at once,
        /// without waiting for a scene transition.
        /// </summary>
        private void BypassOutdatedTutorial()
        {
            m_tutorialManager.Clear();

            m_persistantData = new TutorialPersistentData();
            for (int i = 0; i < (int)UnlockType.Count; ++i)
            {
                m_persistantData.unlocks.Add(i);
                m_tutorialManager.Unlock(((UnlockType)i).ToString());
            }

            m_persistantData.branchProgression.Clear();
            m_persistantData.currentTutorialSteps.Clear();
            m_persistantData.started = true;
            m_bypassTutorial = true;

            m_tutorialRulesHandle.FireEvent("initialize");

            m_gameManager.SavedData.TutorialData = m_persistantData;
            
            m_tutorialManager.ExportTutorials();
            _ExportTutorials();
        }

        /// <summary>
        /// A successful login and retrieved user data both lead to the same reconciliation, and
        /// their arguments are not used.
        /// </summary>
        private void OnUserDataRetrieved(ISocialNetwork network)
        {
            ReconcileWithOnlineData();
        }

        private void OnOnlineNetworkLogin(object response, int error)
        {
            ReconcileWithOnlineData();
        }

        private void ReconcileWithOnlineData()
        {
            // Nothing happens unless the online state is ONLINE and the stored online tutorial
            // data is non-empty.
            if (Singleton<OnlineManager>.Instance.State == SocialWrapper.OnlineState.ONLINE)
            {
                string tutorialsOnlineRaw = BRADALINOnlineManager.BRADALINInstance.GetTutorialsRawData();
                if (!string.IsNullOrEmpty(tutorialsOnlineRaw))
                {
                    for (int i = 0; i < 20; ++i)
                    {
                        // Builds the keys "T0-0" through "T19-19". For example, i = 3 checks for
                        // "T3-3" anywhere in the raw text.
                        string keyCheck = "T" + (i) + "-" + (i);
                        if (tutorialsOnlineRaw.Contains(keyCheck))
                        {
                            // outdated tutorial targeted key found, bypass tutorial
                            Log("Found key : " + keyCheck + " in tutorial data - bypassing tutorial");
                            BypassOutdatedTutorial();
                            return;
                        }
                    }

                    // if the tutorial restoration function has been registered,
                    // make sure we restore state also

                    try
                    {
                        // Expects a JSON object with "saveObject" and with "versionInfo" holding
                        // "version". A parse error or missing key throws before m_persistantData
                        // is replaced, and the catch logs it. In either case the current record is
                        // exported after the try.
                        JsonReader reader = new JsonReader(new StringReader(tutorialsOnlineRaw));
                        Dictionary<string, object> assetData = reader.Deserialize() as Dictionary<string, object>;

                        Dictionary<string, object> versionInfo = assetData["versionInfo"] as Dictionary<string, object>;

                        TutorialPersistentData onlineTutorialData = new TutorialPersistentData();
                        onlineTutorialData.OnLoadPersistentData(assetData["saveObject"], Convert.ToInt32(versionInfo["version"]));

                        Log("Logging into online and reconciling tutorials");

                        TutorialPersistentData data = Reconcile(m_persistantData, onlineTutorialData);

                        //clear all existing tutorial and unlock data
                        m_tutorialManager.Clear();

                        m_persistantData = data;

                        // Rebuilds the step list from the stored names and passes it, with the
                        // merged unlocks and branch progression, to the restore function set in
                        // Initialize.
                        if (TutorialRestoreFunction != null)
                        {
                            List<TutorialStepDesc> currentActiveTutorials = new List<TutorialStepDesc>();
                            for (int i = 0, count = m_persistantData.currentTutorialSteps.Count; i < count; ++i)
                            {
                                currentActiveTutorials.Add(RulesManager.instance.GetByName<TutorialStepDesc>(m_persistantData.currentTutorialSteps[i]));
                            }
                            // restore from online data
                            TutorialRestoreFunction(currentActiveTutorials, m_persistantData.unlocks, m_persistantData.branchProgression);
                        }
                    }
                    catch (System.Exception e)
                    {
                        if (e != null)
                        {
                            UnityEngine.Debug.LogError(e.ToString());
                        }
                    }

                    // Runs whether or not the merge succeeded, so the local file and the online
                    // copy are rewritten with whichever record is current.
                    m_gameManager.SavedData.TutorialData = m_persistantData;
                    m_tutorialManager.ExportTutorials();
                    _ExportTutorials();
                }
            }
        }

        /// <summary>
        /// Merges two records. Unlocks are unioned without duplicates, so [0,1] and [1,2] give
        /// [0,1,2]. Each branch takes the higher progression, along with the current step from the
        /// record that value came from.
        /// </summary>
        private TutorialPersistentData Reconcile(TutorialPersistentData data1, TutorialPersistentData data2)
        {
            TutorialPersistentData result = new TutorialPersistentData();

            result.unlocks = data1.unlocks.Union(data2.unlocks).ToList();

            // restore tutorials in progress
            Dictionary<string, TutorialStepDesc> data1Tutorials = new Dictionary<string, TutorialStepDesc>();
            // Current steps are keyed by their branch. A record holding two current steps in the
            // same branch makes Add throw, and ReconcileWithOnlineData catches and logs that.
            foreach (string name in data1.currentTutorialSteps)
            {
                var step = RulesManager.Instance().GetByName<TutorialStepDesc>(name);
                if (step != null)
                {
                    data1Tutorials.Add(step.branch, step);
                }
            }

            Dictionary<string, TutorialStepDesc> data2Tutorials = new Dictionary<string, TutorialStepDesc>();
            foreach (string name in data2.currentTutorialSteps)
            {
                var step = RulesManager.Instance().GetByName<TutorialStepDesc>(name);
                if (step != null)
                {
                    data2Tutorials.Add(step.branch, step);
                }
            }

            // reconcile branch progression

            // first, figure out which category ids are present in one and not the other
            List<string> missingInOne = new List<string>();
            List<string> intersection = new List<string>();
            List<string> data1Keys = data1.branchProgression.Keys.ToList();
            List<string> data2Keys = data2.branchProgression.Keys.ToList();

            // Example: data1 {a:2, b:1} and data2 {b:3, c:0} give [a, c] as keys found in only one
            // record and [b] as keys found in both.
            missingInOne = (data1Keys.Except(data2Keys).ToList() as IEnumerable<string>).Union(data2Keys.Except(data1Keys).ToList()).ToList();
            intersection = (data1Keys.Intersect(data2Keys).ToList() as IEnumerable<string>).Union(data2Keys.Intersect(data1Keys).ToList()).ToList();

            // use the greatest value to represent the category progression
            foreach (string category in intersection)
            {
                int data1Val = data1.branchProgression[category];
                int data2Val = data2.branchProgression[category];
                // Ties keep data1, the local record passed first. For b in the example, data2 wins
                // with 3 and supplies b's current step if it has one.
                if (data1Val >= data2Val)
                {
                    result.branchProgression.Add(category, data1Val);
                    if (data1Tutorials.ContainsKey(category))
                    {
                        result.currentTutorialSteps.Add(data1Tutorials[category].name);
                    }
                }
                else if (data2Val > data1Val)
                {
                    result.branchProgression.Add(category, data2Val);
                    if (data2Tutorials.ContainsKey(category))
                    {
                        result.currentTutorialSteps.Add(data2Tutorials[category].name);
                    }
                }
            }

            // carry over progressions that each doesn't have data for
            foreach (string category in missingInOne)
            {
                // Keys found in only one record are copied from it, so a becomes 2 and c becomes
                // 0. A current step is kept only for a branch that appears in branchProgression.
                if (data1.branchProgression.ContainsKey(category))
                {
                    result.branchProgression.Add(category, data1.branchProgression[category]);
                    if (data1Tutorials.ContainsKey(category))
                    {
                        result.currentTutorialSteps.Add(data1Tutorials[category].name);
                    }
                }
                else if (data2.branchProgression.ContainsKey(category))
                {
                    result.branchProgression.Add(category, data2.branchProgression[category]);
                    if (data2Tutorials.ContainsKey(category))
                    {
                        result.currentTutorialSteps.Add(data2Tutorials[category].name);
                    }
                }
            }

            // Started is derived from content, so two empty records merge into an unstarted one.
            result.started = result.unlocks.Count > 0 || result.currentTutorialSteps.Count > 0 || result.branchProgression.Count > 0;
            return result;
        }

        /// <summary>
        /// Resets only the in-memory record and SavedData's reference to it. The file, the online
        /// copy and any staged export are left as they are.
        /// </summary>
        public void Clear()
        {
            m_persistantData = new TutorialPersistentData();
            m_gameManager.SavedData.TutorialData = m_persistantData;
        }
    }
}
