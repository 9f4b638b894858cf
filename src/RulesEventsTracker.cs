/*
 * Counts how many times each named event fired, kept per scene in a nested dictionary from scene
 * name to event name to count. Initialize loads the table from EventData.dat through
 * PersistenceManager and subscribes to GameManager's scene transition events, saving the table
 * whenever OnTransitionScene fires. RulesEventsTrackerPersistenData rebuilds the nested dictionary
 * from the loaded generic dictionary and rejects a stored version that differs from
 * DataObjectVersions.EventDataVersion. The static getters read the live singleton and return 0
 * when it or the entry is absent.
 */
using System;
using System.Collections.Generic;
using TalviNia;

public class RulesEventsTrackerPersistenData : PersistenceManager.IPersistentDataObject
{
	public float versionNumber = 1.0f;
	public Dictionary<string, Dictionary<string, int>> eventsTableByScene
		= new Dictionary<string, Dictionary<string, int>>();

	public RulesEventsTrackerPersistenData()
	{
		// Overrides the 1.0 field initializer with the current event data version.
		versionNumber = DataObjectVersions.EventDataVersion;
	}

	public void OnLoadPersistentData(object data, int version)
	{
		Dictionary<string, object> dto = data as Dictionary<string, object>;

		if (dto != null)
		{
			if (dto.ContainsKey("versionNumber"))
			{
				// Convert.ToSingle accepts whatever numeric type the stored value was boxed as.
				float storedVersion = System.Convert.ToSingle(dto["versionNumber"]);

				if (storedVersion != DataObjectVersions.EventDataVersion)
				{
					throw new PersistenceManager.OldVersionException(storedVersion, DataObjectVersions.EventDataVersion);
				}
				versionNumber = storedVersion;
				if (dto.ContainsKey("eventsTableByScene"))
				{
					Dictionary<string, object> eventsTable = dto["eventsTableByScene"] as Dictionary<string, object>;
					if (eventsTable != null)
					{
						foreach (KeyValuePair<string, object> EventPair in eventsTable)
						{
							// ImportData creates a fresh object before each load, so the table
							// starts empty and Add does not meet an existing scene key.
							eventsTableByScene.Add(EventPair.Key, new Dictionary<string, int>());
							Dictionary<string, object> ev = EventPair.Value as Dictionary<string, object>;

							foreach (KeyValuePair<string, object> eventCounters in ev)
							{
								eventsTableByScene[EventPair.Key].Add(eventCounters.Key, System.Convert.ToInt32(eventCounters.Value));
							}
						}
					}
				}
			}
		}
	}
}

public class RulesEventsTracker : Singleton<RulesEventsTracker> {
	public const string EVENT_DATA = "EventData.dat";
	private RulesEventsTrackerPersistenData m_cache;
	private Dictionary<string, Dictionary<string, int>> m_eventsTableByScene = new Dictionary<string, Dictionary<string, int>>();
	public Dictionary<string, Dictionary<string, int>> EventsTableByScene { get { return m_eventsTableByScene; } }

	public RulesEventsTracker ()
	{
	}
	
	public void Initialize()
	{
		ImportData();
		Singleton<GameManager>.Instance.OnPreTransitionScene += new GameManager.TransitionSceneEventHandler(transitionSceneEvent_OnPreTransitionScene);
		Singleton<GameManager>.Instance.OnPostTransitionScene += new GameManager.TransitionSceneEventHandler(transitionSceneEvent_OnPostTransitionScene);
		Singleton<GameManager>.Instance.OnTransitionScene += new GameManager.TransitionSceneEventHandler(transitionSceneEvent_OnTransitionScene);
	}

	void transitionSceneEvent_OnPreTransitionScene() {
	}

	void transitionSceneEvent_OnPostTransitionScene() {
	}

	void transitionSceneEvent_OnTransitionScene() {
		ExportData();
	}

	public void ImportData()
	{
		m_cache = new RulesEventsTrackerPersistenData();
		try {
			PersistenceManager.Instance.LoadObject(PersistenceManager.Instance.GetPath() + EVENT_DATA, m_cache);
			// The live table is replaced only after a successful load; on any exception the
			// previous table is kept.
			m_eventsTableByScene = m_cache.eventsTableByScene;
		} catch {
		}
	}

	public void ExportData()
	{
		if (m_cache != null) {
			// Saves only after ImportData has created m_cache.
			m_cache.eventsTableByScene = m_eventsTableByScene;
			PersistenceManager.Instance.SaveObject(PersistenceManager.Instance.GetPath() + EVENT_DATA, m_cache);
		}
	}

	public void IncrementTriggerCount(string sceneName, string eventName)
	{
		// Missing scene or event entries are created at 0 before incrementing, so the first call
		// for a pair leaves a count of 1.
		if (!m_eventsTableByScene.ContainsKey(sceneName)) {
			m_eventsTableByScene.Add(sceneName, new Dictionary<string, int>());
		}
		Dictionary<string, int> sceneEventTable = m_eventsTableByScene[sceneName];
		if (!sceneEventTable.ContainsKey(eventName)) {
			sceneEventTable.Add(eventName, 0);
		}
		sceneEventTable[eventName]++;
	}

	public static int GetEventCount(string sceneName, string eventName) {
		int count = 0;
		if (Singleton<RulesEventsTracker>.Exists) {
			Dictionary<string, Dictionary<string, int>> table = Singleton<RulesEventsTracker>.Instance.EventsTableByScene;
			if (table.ContainsKey(sceneName)) {
				if (table[sceneName].ContainsKey(eventName)) {
					count = table[sceneName][eventName];
				}
			}
		}
		return count;
	}

	public static int GetTotalEventCount(string eventName) {
		int count = 0;
		if (Singleton<RulesEventsTracker>.Exists) {
			Dictionary<string, Dictionary<string, int>> table = Singleton<RulesEventsTracker>.Instance.EventsTableByScene;
			// TryGetValue leaves ecount at 0 on a miss; scenes with 2 and 3 and one without the
			// event sum to 5.
			foreach (Dictionary<string, int> rulesEvents in table.Values) {
				int ecount = 0;

				rulesEvents.TryGetValue(eventName, out ecount);
				count+=ecount;
			}
		}
		return count;
	}
}
