using System.Collections.Generic;
using UnityEngine;

namespace Achievement
{
	/// <summary>
	/// Holds an instance for every achievement of the rules and counts the grants the rules make.
	/// Grants can be switched off, notifications of finished achievements can be held back and
	/// released, and saving waits while exporting is disabled (the inventory screen). Changes are
	/// exported through the callbacks on the next frame.
	/// </summary>
	public class AchievementManager : Singleton<AchievementManager>
	{
		private IAchievementCallbacks m_callbacks;
		private Dictionary<string, AchievementInstance> m_achievementInstances = new Dictionary<string, AchievementInstance>();

		private bool m_processGrants = true;
		private bool m_exportEnabled = true;
		private bool m_exportPending;
		private bool m_notificationPaused;
		private List<AchievementInstance> m_pendingNotifications = new List<AchievementInstance>();

		public Dictionary<string, AchievementInstance> AchievementInstances
		{
			get { return m_achievementInstances; }
		}

		/// <summary>
		/// Builds the instances from the rules, then lays the saved progress over them. Saved
		/// entries whose achievement is no longer in the rules are dropped.
		/// </summary>
		public void Initialize(IAchievementCallbacks callbacks)
		{
			m_callbacks = callbacks;
			m_callbacks.OnInitialize();

			m_achievementInstances.Clear();
			foreach (AchievementDesc desc in Rules.RulesManager.Instance().GetAllOfType<AchievementDesc>())
			{
				m_achievementInstances[desc.name] = new AchievementInstance(desc);
			}

			Dictionary<string, AchievementInstance.InstanceData> saved = m_callbacks.ImportAchievements();
			if (saved != null)
			{
				foreach (KeyValuePair<string, AchievementInstance.InstanceData> kvp in saved)
				{
					if (m_achievementInstances.ContainsKey(kvp.Key))
					{
						m_achievementInstances[kvp.Key].instanceData = kvp.Value;
					}
				}
			}
		}

		/// <summary>
		/// Adds amount toward the named achievement, up to its goal. Finishing it notifies the
		/// callbacks (or queues the notification while paused); a finished one takes no more.
		/// </summary>
		public void GrantAchievement(string name, int amount)
		{
			if (!m_processGrants)
			{
				return;
			}

			AchievementInstance instance;
			if (!m_achievementInstances.TryGetValue(name, out instance))
			{
				Debug.LogError("There is no achievement named : " + name);
				return;
			}

			if (instance.Completed())
			{
				return;
			}

			instance.instanceData.progress = Mathf.Min(instance.instanceData.progress + amount, instance.description.goal);
			if (instance.Completed())
			{
				if (m_notificationPaused)
				{
					m_pendingNotifications.Add(instance);
				}
				else
				{
					m_callbacks.OnAchiveAchievement(instance);
				}
			}
			else
			{
				m_callbacks.OnProgressAchievement(instance);
			}

			m_exportPending = true;
		}

		public void EnableProcessAchievementGrants()
		{
			m_processGrants = true;
		}

		public void DisableProcessAchievementGrants()
		{
			m_processGrants = false;
		}

		public void EnableExportAchievements()
		{
			m_exportEnabled = true;
		}

		public void DisableExportAchievements()
		{
			m_exportEnabled = false;
		}

		/// <summary>
		/// Asks for an export on the next frame, e.g. after the saved data was merged with the
		/// server's.
		/// </summary>
		public void SetExportAchievements()
		{
			m_exportPending = true;
		}

		public void PauseAchievementNotification()
		{
			m_notificationPaused = true;
		}

		/// <summary>
		/// Sends the notifications held back while paused, oldest first.
		/// </summary>
		public void UnpauseAchievementNotification()
		{
			m_notificationPaused = false;

			List<AchievementInstance> pending = m_pendingNotifications;
			m_pendingNotifications = new List<AchievementInstance>();
			foreach (AchievementInstance instance in pending)
			{
				m_callbacks.OnAchiveAchievement(instance);
			}
		}

		public void MarkAllUnlockedAchievementsViewed()
		{
			foreach (AchievementInstance instance in m_achievementInstances.Values)
			{
				if (instance.Completed() && !instance.instanceData.viewed)
				{
					instance.instanceData.viewed = true;
					m_exportPending = true;
				}
			}
		}

		public void Update()
		{
			if (m_exportPending && m_exportEnabled && m_callbacks != null)
			{
				m_exportPending = false;
				m_callbacks.ExportAchievements(m_achievementInstances);
			}
		}
	}
}
