using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Posts a command form to the game server and hands the parsed JSON reply to the callback on the
/// main thread, on the frame after the call. Every call is answered once: no connection, a timeout,
/// an error status, an unreadable body or an {"error":N} reply give (null, N or 1).
/// </summary>
public class WWWCallHelper : MonoBehaviour
{
	public delegate void CallResponse(object response, int error);

	private static readonly HttpClient s_client = new HttpClient() { Timeout = System.TimeSpan.FromSeconds(20) };

	public void Call(string url, CallResponse callback, WWWForm form)
	{
		ByteArrayContent content = new ByteArrayContent(form.data);
		content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
		StartCoroutine(WaitForResponse(url, s_client.PostAsync(url, content), callback));
	}

	private IEnumerator WaitForResponse(string url, Task<HttpResponseMessage> request, CallResponse callback)
	{
		yield return null;

		object response = null;
		int error = 1;
		try
		{
			HttpResponseMessage reply = request.Result;
			response = new JsonReader(reply.Content.ReadAsStringAsync().Result).Deserialize();
			Dictionary<string, object> fields = response as Dictionary<string, object>;
			if (fields != null && fields.ContainsKey("error"))
			{
				error = System.Convert.ToInt32(fields["error"]);
				response = null;
			}
			else if (reply.IsSuccessStatusCode && response != null)
			{
				error = 0;
			}
			else
			{
				response = null;
			}
		}
		catch (System.Exception e)
		{
			response = null;
			Debug.Log("Server call to " + url + " failed: " + e.GetBaseException().Message);
		}

		if (callback != null)
			callback(response, error);
	}
}
