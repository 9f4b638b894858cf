using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The device's local notifications, as a plain stand-in: bookkeeping only, nothing is shown on a
/// device. It keeps the game's notification ids in step with the game. The game registers delegates that
/// list the notifications to schedule, the ids scheduled earlier and where to store the new ids.
/// Cancelling clears the earlier ids and schedules the game's current list again; leaving the app
/// does the same, so the reminders count from the last time the game was used.
/// </summary>
public class NotificationManager : Singleton<NotificationManager>
{
	public delegate void AddNotificationsDelegate(ref List<LocalNotificationData> notifications);
	public delegate void AddNotificationIDsDelegate(ref List<int> notificationIDs);
	public delegate void SaveNotificationIDsDelegate(List<int> notificationIDs);

	private AddNotificationsDelegate m_addNotifications;
	private AddNotificationIDsDelegate m_addNotificationIDs;
	private SaveNotificationIDsDelegate m_saveNotificationIDs;

	private int m_nextID = 1;

	public void Initialize()
	{
	}

	public void RegisterAddNotificationsDelegate(AddNotificationsDelegate addNotifications)
	{
		m_addNotifications = addNotifications;
	}

	public void RegisterAddNotificationIDsDelegate(AddNotificationIDsDelegate addNotificationIDs)
	{
		m_addNotificationIDs = addNotificationIDs;
	}

	public void RegisterSaveNotificationIDsDelegate(SaveNotificationIDsDelegate saveNotificationIDs)
	{
		m_saveNotificationIDs = saveNotificationIDs;
	}

	/// <summary>
	/// Cancels the notifications scheduled earlier, here or in an earlier run, then schedules the
	/// ones the game lists now and saves their ids.
	/// </summary>
	public void CancellAllNotifications()
	{
		List<int> oldIDs = new List<int>();
		if (m_addNotificationIDs != null)
		{
			m_addNotificationIDs(ref oldIDs);
		}
		foreach (int id in oldIDs)
		{
			CancelNotification(id);
		}

		List<LocalNotificationData> notifications = new List<LocalNotificationData>();
		if (m_addNotifications != null)
		{
			m_addNotifications(ref notifications);
		}

		List<int> newIDs = new List<int>();
		foreach (LocalNotificationData data in notifications)
		{
			newIDs.Add(ScheduleNotification(data));
		}

		if (m_saveNotificationIDs != null)
		{
			m_saveNotificationIDs(newIDs);
		}
	}

	int ScheduleNotification(LocalNotificationData data)
	{
		int id = m_nextID++;
		Debug.Log("Local notification " + id + " scheduled for " + DateTime.Now.AddSeconds(data.secondsFromNow) + ": " + data.subtitle);
		return id;
	}

	/// <summary>
	/// The device drops the notification; here only its id is kept from reuse.
	/// </summary>
	void CancelNotification(int id)
	{
		m_nextID = Math.Max(m_nextID, id + 1);
	}

	void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			CancellAllNotifications();
		}
	}
}
