/*
 * Logs events by id in one dictionary, giving each accepted event the next index to record log
 * order. Lookups, range queries and removal use those indexes; the summaries read an event's
 * metadata keys to average values, count successes per key, or pick events for a ghost in index
 * order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Logs a racer's level events by id, in order, and sums them up for the results.
/// </summary>
public class LevelEventTracker : MonoBehaviour
{
	public class LevelEventData
	{
		public Dictionary<string, LevelEvent> m_levelEvents = new Dictionary<string, LevelEvent>();
	}

	private LevelEventData m_data = new LevelEventData();
	private int m_nextIndex = 0;

	/// <summary>
	/// Returns the live data, not a copy, so changes made through it show here.
	/// </summary>
	public LevelEventData GetCurrentData()
	{
		return m_data;
	}

	public void AddLevelEvent(string id, float progress, Dictionary<string, object> metaData)
	{
		// Two inputs of one kind in the same frame share an id; the first one is kept.
		if (m_data.m_levelEvents.ContainsKey(id))
		{
			Debug.Log("Level event " + id + " is already logged");
			return;
		}
		// A rejected duplicate does not use up an index, so indexes stay gapless until events are
		// removed.
		m_data.m_levelEvents.Add(id, new LevelEvent(id, progress, m_nextIndex++, metaData));
	}

	public LevelEvent RetrieveLevelEvent(string id)
	{
		LevelEvent levelEvent = null;
		m_data.m_levelEvents.TryGetValue(id, out levelEvent);
		return levelEvent;
	}

	public LevelEvent RetrieveMostRecentEventWithMetaType(string key)
	{
		return RetrieveMostRecentEventWithMetaType(key, 0, -1);
	}

	public LevelEvent RetrieveMostRecentEventWithMetaType(string key, int fromIndex, int toIndex)
	{
		LevelEvent found = null;
		foreach (LevelEvent levelEvent in m_data.m_levelEvents.Values)
		{
			// Both bounds are inclusive and a negative toIndex means no upper bound; with events 0
			// to 2 holding the key at 0 and 2, range 0 to 1 returns event 0.
			if (levelEvent.Index < fromIndex || (toIndex >= 0 && levelEvent.Index > toIndex))
				continue;
			if (levelEvent.MetaData.ContainsKey(key) && (found == null || levelEvent.Index > found.Index))
				found = levelEvent;
		}
		return found;
	}

	public void RemoveEventsFromIndexToIndex(int fromIndex, int toIndex)
	{
		// Ids are collected first because removing from the dictionary while enumerating its
		// values throws; m_nextIndex is not rewound.
		List<string> ids = new List<string>();
		foreach (LevelEvent levelEvent in m_data.m_levelEvents.Values)
		{
			if (levelEvent.Index >= fromIndex && (toIndex < 0 || levelEvent.Index <= toIndex))
				ids.Add(levelEvent.ID);
		}
		foreach (string id in ids)
		{
			m_data.m_levelEvents.Remove(id);
		}
	}

	public float RetrieveAverageScoreForLevel(string[] keys)
	{
		float total = 0f;
		int count = 0;
		foreach (LevelEvent levelEvent in OrderedEvents())
		{
			foreach (string key in keys)
			{
				if (levelEvent.MetaData.ContainsKey(key))
				{
					total += Convert.ToSingle(levelEvent.MetaData[key]);
					// Each matching key counts, so an event holding two keys adds twice; scores 80
					// and 60 average 70, and no matches return 0.
					count++;
				}
			}
		}
		return count > 0 ? total / count : 0f;
	}

	/// <summary>
	/// Every key gets an entry, even with no events, and "TAKS" holds all of them together.
	/// </summary>
	public Dictionary<string, LevelEventStats> GetLevelEventStats(string[] keys, Func<object, bool> success)
	{
		Dictionary<string, LevelEventStats> stats = new Dictionary<string, LevelEventStats>();
		LevelEventStats all = new LevelEventStats();
		foreach (string key in keys)
		{
			LevelEventStats keyStats = new LevelEventStats();
			foreach (LevelEvent levelEvent in m_data.m_levelEvents.Values)
			{
				if (levelEvent.MetaData.ContainsKey(key))
				{
					keyStats.numEvents++;
					if (success(levelEvent.MetaData[key]))
						keyStats.numSuccessfulEvents++;
				}
			}
			all.numEvents += keyStats.numEvents;
			all.numSuccessfulEvents += keyStats.numSuccessfulEvents;
			// An event holding several keys is counted under each of them, and that many times in
			// the total.
			stats[key] = keyStats;
		}
		stats[GameConst.LevelEventKeys.TOTAL_ALLKEYS_STATS] = all;
		return stats;
	}

	public List<LevelEvent> ExtractGhostDataEvents(string[] keys)
	{
		List<LevelEvent> events = new List<LevelEvent>();
		foreach (LevelEvent levelEvent in OrderedEvents())
		{
			if (Array.Exists(keys, levelEvent.MetaData.ContainsKey))
				events.Add(levelEvent);
		}
		return events;
	}

	private List<LevelEvent> OrderedEvents()
	{
		List<LevelEvent> events = new List<LevelEvent>(m_data.m_levelEvents.Values);
		// Sorted by index, since dictionary enumeration order is not guaranteed to be the logging
		// order.
		events.Sort((a, b) => a.Index.CompareTo(b.Index));
		return events;
	}
}
