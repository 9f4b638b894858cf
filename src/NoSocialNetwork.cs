/*
 * Implements the social network interface with fixed answers: empty strings for every ID, a
 * logged-out status, false from every capability test and empty bodies for the remaining calls. Of
 * its four events, only NetworkTested is ever raised by this class.
 */
using System.Collections;
using System.Collections.Generic;
using SocialWrapper;
using UnityEngine;

/// <summary>
/// The network that is never signed in. It closes the manager's list: its empty Identifier
/// prefixes any ID that no real network claims, and it answers each test once, with false.
/// </summary>
public class NoSocialNetwork : ISocialNetwork
{
	public event FriendListHandler FriendListReady;
	public event BooleanEvent LoggedIn;
	public event BooleanEvent LoggedOut;
	public event BooleanEvent NetworkTested;

	public string Identifier
	{
		get { return string.Empty; }
	}

	public string UserID
	{
		get { return string.Empty; }
	}

	public string AccessToken
	{
		get { return string.Empty; }
	}

	/// <summary>
	/// The only state this class keeps; it is stored for whoever sets it and never read here.
	/// </summary>
	public int Index
	{
		get;
		set;
	}

	public SocialNetworkStatus Status
	{
		get { return SocialNetworkStatus.LOGGED_OUT; }
	}

	public bool HasAuthentication()
	{
		return false;
	}

	public bool HasAchievements()
	{
		return false;
	}

	public bool HasFriends()
	{
		return false;
	}

	public bool HasLeaderboards()
	{
		return false;
	}

	public void Initialize(WWWCallHelper callHelper)
	{
	}

	public void Destroy()
	{
	}

	/// <summary>
	/// Raises NetworkTested with false when a handler is attached, then ends without yielding a
	/// frame.
	/// </summary>
	public IEnumerator CheckLoggedInAndPermitted(MonoBehaviour parent, OnlineUser user, string debugAccessToken = "")
	{
		if (NetworkTested != null)
			NetworkTested(this, false);
		yield break;
	}

	/// <summary>
	/// Ends at once and raises no LoggedIn event.
	/// </summary>
	public IEnumerator DoLogin(MonoBehaviour parent, OnlineUser user, string debugAccessToken = "")
	{
		yield break;
	}

	public void RetrieveFriends(OnlineUserFactory onlineUserFactory)
	{
	}

	public void DoLogout()
	{
	}

	public void PostMessage(string title, string contents, string imageURL, OnlineUser user = null)
	{
	}

	public void ReportAchievementProgress(Achievement.AchievementInstance achievement)
	{
	}

	public void ReportLeaderboardScore(string id, string value)
	{
	}

	public void ShowAchievementUI()
	{
	}

	public void ShowLoaderboardUI()
	{
	}
}
