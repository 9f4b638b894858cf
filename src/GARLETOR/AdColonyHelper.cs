using System.Collections;
using UnityEngine;

namespace GARLETOR
{
	/// <summary>
	/// Video ads through AdColony. No ad network is reached from this build, so no zone ever has a
	/// video ready: a request reports failure on the next frame.
	/// </summary>
	public class AdColonyHelper : Singleton<AdColonyHelper>
	{
		public delegate void AdColonyEvent();
		public delegate void AdColonyFailEvent(AdFailEvent fail);

		public enum AdFailEvent
		{
			NoVideoAvailable,
		}

		public event AdColonyEvent OnAdStarted;
		public event AdColonyEvent OnAdFinished;
		public event AdColonyFailEvent OnAdFailed;

		public void PlayVideoAd(string zoneKey)
		{
			StartCoroutine(ReportNoVideo(zoneKey));
		}

		IEnumerator ReportNoVideo(string zoneKey)
		{
			yield return null;
			Debug.Log("AdColony: no video ad for zone " + zoneKey);
			if (OnAdFailed != null)
			{
				OnAdFailed(AdFailEvent.NoVideoAvailable);
			}
		}
	}
}
