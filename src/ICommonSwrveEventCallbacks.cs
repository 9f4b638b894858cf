/// <summary>
/// The game's answers to Swrve moments, handed to SwrveAnalyticsWrapper.Initialize.
/// </summary>
public interface ICommonSwrveEventCallbacks
{
	void OnSessionStart();
	void OnFacebookLoggedIn();
}
