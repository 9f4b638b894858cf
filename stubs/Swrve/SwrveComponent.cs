// Stands in for the Swrve Unity SDK (older): SwrveComponent queues the events and logs them when sending; nothing leaves the machine.
using System.Collections.Generic;
using UnityEngine;

namespace Swrve
{
	public enum SwrveAppStore
	{
		SelectYourAppStore,
		Google,
		Apple,
		Amazon,
	}

	public static class SwrveAppStoreExtensions
	{
		public static string ToArgument(this SwrveAppStore store)
		{
			return store.ToString().ToLowerInvariant();
		}
	}

	public class SwrveComponent : MonoBehaviour
	{
		public int GameId;
		public string ApiKey;
		public string AppStore;
		public string EventsServer;
		public bool InitialiseOnStart;
		public bool AutomaticallySendQueuedEvents;
		public float SendQueuedEventsInterval = 30f;

		string m_userId;
		List<string> m_queue = new List<string>();

		void Start()
		{
			if (InitialiseOnStart)
			{
				Init(GameId, ApiKey, null, AppStore);
				SessionStart();
			}
		}

		public void Init(int gameId, string apiKey, string userId, string appStore)
		{
			GameId = gameId;
			ApiKey = apiKey;
			m_userId = userId;
			AppStore = appStore;
		}

		public void SessionStart()
		{
			Queue("session_start");
		}

		public void SessionEnd()
		{
			Queue("session_end");
		}

		public void NamedEvent(string name, Dictionary<string, string> payload)
		{
			Queue("event " + name + Describe(payload));
		}

		public void UserUpdate(Dictionary<string, string> attributes)
		{
			Queue("user" + Describe(attributes));
		}

		public void Purchase(string item, string currency, int cost, int quantity)
		{
			Queue("purchase " + item + " " + quantity + " for " + cost + " " + currency);
		}

		public void CurrencyGiven(string givenCurrency, double amount)
		{
			Queue("currency_given " + amount + " " + givenCurrency);
		}

		public void BuyIn(string rewardCurrency, int rewardAmount, double localCost, string localCurrency, string paymentProvider)
		{
			Queue("buy_in " + rewardAmount + " " + rewardCurrency + " for " + localCost + " " + localCurrency + " via " + paymentProvider);
		}

		public void SendQueuedEvents()
		{
			foreach (string e in m_queue)
			{
				Debug.Log("Swrve " + GameId + " (" + m_userId + "): " + e);
			}
			m_queue.Clear();
		}

		void Queue(string e)
		{
			m_queue.Add(e);
			// While this flag is set, each event is logged the moment it is queued, and
			// SendQueuedEventsInterval is never read; the SDK sends its queue to the server in
			// batches.
			if (AutomaticallySendQueuedEvents)
			{
				SendQueuedEvents();
			}
		}

		static string Describe(Dictionary<string, string> values)
		{
			string text = "";
			if (values != null)
			{
				foreach (KeyValuePair<string, string> pair in values)
				{
					text += " " + pair.Key + "=" + pair.Value;
				}
			}
			return text;
		}
	}
}

namespace Swrve.Messaging
{
	// Only imported by the game.
	internal static class Imported
	{
	}
}

namespace SwrveUnity
{
	// Only imported by the game.
	internal static class Imported
	{
	}
}
