using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Posts a command form to the game server and hands the parsed JSON reply to the callback, on a
/// later frame. Every call is answered once: no connection, an error status, an unreadable body or
/// an {"error":N} reply give (null, N or 1).
/// </summary>
public class WWWCallHelper : MonoBehaviour
{
	public delegate void CallResponse(object response, int error);

	public void Call(string url, CallResponse callback, WWWForm form)
	{
		StartCoroutine(WaitForResponse(new WWW(url, form), callback));
	}

	private IEnumerator WaitForResponse(WWW www, CallResponse callback)
	{
		yield return www;

		object response = null;
		int error = 1;
		try
		{
			response = new JsonReader(www.text).Deserialize();
		}
		catch (System.Exception e)
		{
			Debug.Log("Unreadable reply from " + www.url + ": " + e.Message);
		}

		Dictionary<string, object> fields = response as Dictionary<string, object>;
		if (fields != null && fields.ContainsKey("error"))
		{
			error = System.Convert.ToInt32(fields["error"]);
			response = null;
		}
		else if (string.IsNullOrEmpty(www.error) && response != null)
		{
			error = 0;
		}
		else
		{
			Debug.Log("Server call to " + www.url + " failed: " + www.error);
			response = null;
		}

		if (callback != null)
			callback(response, error);
	}
}
