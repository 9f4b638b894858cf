using UnityEngine;

public class BRADALINAnalyticsEvents : MonoBehaviour
{
    public static bool isVideoPlaying = false;

    // Analytics
    public void OnApplicationPause(bool pauseStatus)
    {
		// A pause caused by video playback is ignored. The next resume just clears the flag, so no
		// session end or start is sent.
		if(isVideoPlaying)
		{
			if(!pauseStatus)
			{
				isVideoPlaying = false;
			}
            return;
		}


        // When the user hit's the home button, or receives a call
        if (pauseStatus)
        {
            BRADALINAnalytics.AppClose(PelreTor.Localytics.Instance);
        }
        else
        {
            BRADALINAnalytics.AppLaunch(PelreTor.Localytics.Instance, true);
        }
    }
}
