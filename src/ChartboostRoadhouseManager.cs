/*
 * Wraps the Chartboost SDK so that it is set up once at start and can pre-load and show
 * interstitial ads. Shows are rate-limited: an accepted request is scheduled after a delay, and
 * the requested location is held in a field until the delayed call reads it.
 */
using UnityEngine;

public class ChartboostRoadhouseManager : Singleton<ChartboostRoadhouseManager>
{
	private string m_queuedLocation;
	private float m_lastInterstitialTime;

    public string androidAppId = "YOUR_ANDROID_APP_ID";
    public string androidAppSignature = "YOUR_ANDROID_APP_SIGNATURE";
    public string iOSAppId = "YOUR_IOS_APP_ID";
    public string iOSAppSignature = "YOUR_IOS_APP_SIGNATURE";

    public float minimumTimeBetweenIntersitials = 60.0f;

    /// <summary>
    /// Made from the prefab when one is shipped, else on a bare object with the defaults above.
    /// </summary>
    public static void AttemptCreatePrefab()
    {
        GameObject prefab = Resources.Load("ChartboostRoadhouseManager") as GameObject;
        if (prefab != null)
        {
            m_instance = ((GameObject)Instantiate(prefab)).GetComponent<ChartboostRoadhouseManager>();
        }
        else
        {
            Create();
        }
    }

    public void Start()
	{
		Chartboost.init(androidAppId, androidAppSignature, iOSAppId, iOSAppSignature, false);
	}
	
	public void CacheInterstitial(string location)
	{
		Chartboost.cacheInterstitial(location);
	}

    public void ShowInterstitial(string location, float delay)
	{
		float currentTime = Time.realtimeSinceStartup;
		float timeDiff = currentTime - m_lastInterstitialTime;

        // Zero means no interstitial has been scheduled yet. For example, with the last one at 100
        // s, a call at 150 s gives a difference of 50, which is not over 60, so it is dropped; a
        // call at 161 s is accepted. The timestamp is taken when the show is scheduled, not when
        // it appears.
        if (m_lastInterstitialTime == 0.0f || timeDiff > minimumTimeBetweenIntersitials)
		{
			m_queuedLocation = location;
			// Invoke by name can only call a parameterless method, so the location travels through
			// m_queuedLocation.
			Invoke("ShowInterstitialDelay", delay);
			m_lastInterstitialTime = currentTime;
		}
	}

    public void ShowInterstitial(string location)
    {
        ShowInterstitial(location, 0f);
    }

	void ShowInterstitialDelay()
	{
		Chartboost.showInterstitial(m_queuedLocation);
	}
}
