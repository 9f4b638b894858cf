// Stands in for the Tapjoy Unity plugin (before 11): connects locally and logs the actions; nothing leaves the machine.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class TapjoyPlugin
{
	public static event Action connectCallSucceeded;
	public static event Action connectCallFailed;

	static bool s_logging;

	public static void EnableLogging(bool enable)
	{
		s_logging = enable;
	}

	public static void SetCallbackHandler(string handlerName)
	{
	}

	public static void RequestTapjoyConnect(string appID, string secretKey)
	{
		RequestTapjoyConnect(appID, secretKey, null);
	}

	public static void RequestTapjoyConnect(string appID, string secretKey, Dictionary<string, string> flags)
	{
		Log("connect " + appID);
		// Succeeds within this call and never fails, where the plugin reports back later.
		if (connectCallSucceeded != null)
		{
			connectCallSucceeded();
		}
	}

	public static void ActionComplete(string actionID)
	{
		Log("action complete " + actionID);
	}

	static void Log(string message)
	{
		if (s_logging)
		{
			Debug.Log("Tapjoy: " + message);
		}
	}
}
