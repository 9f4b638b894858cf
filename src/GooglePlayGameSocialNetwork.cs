/*
 * Keeps a sign-in status, user id and token that SignIn sets together and DoLogout clears
 * together, plus a PlayerPrefs flag that outlasts the run. DoLogin signs in, sets the flag and
 * raises LoggedIn, while CheckLoggedInAndPermitted signs in only if the flag is 1 and then reports
 * the result through NetworkTested. Both coroutines yield once before doing anything, so nothing
 * changes until their second step. Friend retrieval and achievement reports act only while the
 * status is LOGGED_IN_WITH_ACCESS.
 */
using System.Collections;
using System.Collections.Generic;
using SocialWrapper;
using UnityEngine;

/// <summary>
/// Google Play Games sign-in, as a plain stand-in: it signs in one local player, whose one friend
/// who plays the game is the Facebook stand-in's local player (f:100001), and logs the achievements
/// reported and shown. The session is kept in PlayerPrefs, as the service keeps its own, so the
/// player is still signed in at the next start until DoLogout.
/// </summary>
public class GooglePlayGameSocialNetwork : ISocialNetwork
{
	/// <summary>
	/// The key holds 1 after DoLogin and is deleted by DoLogout; a missing key reads as 0, so the
	/// check leaves the player signed out.
	/// </summary>
	private const string SESSION_KEY = "GooglePlayGameSocialNetwork.Session";

	private SocialNetworkStatus m_status = SocialNetworkStatus.LOGGED_OUT;
	private string m_userID = string.Empty;
	private string m_accessToken = string.Empty;

	public event FriendListHandler FriendListReady;
	public event BooleanEvent LoggedIn;
	public event BooleanEvent LoggedOut;
	public event BooleanEvent NetworkTested;

	public string Identifier
	{
		get { return "o"; }
	}

	public string UserID
	{
		get { return m_userID; }
	}

	public string AccessToken
	{
		get { return m_accessToken; }
	}

	public int Index
	{
		get;
		set;
	}

	public SocialNetworkStatus Status
	{
		get { return m_status; }
	}

	public bool HasAuthentication()
	{
		return true;
	}

	public bool HasAchievements()
	{
		return true;
	}

	public bool HasFriends()
	{
		return true;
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

	public IEnumerator CheckLoggedInAndPermitted(MonoBehaviour parent, OnlineUser user, string debugAccessToken = "")
	{
		yield return null;
		// NetworkTested fires whether or not the flag was set, and reports true if SignIn ran now
		// or earlier in this run.
		if (PlayerPrefs.GetInt(SESSION_KEY, 0) == 1)
			SignIn(user);
		if (NetworkTested != null)
			NetworkTested(this, m_status == SocialNetworkStatus.LOGGED_IN_WITH_ACCESS);
	}

	public IEnumerator DoLogin(MonoBehaviour parent, OnlineUser user, string debugAccessToken = "")
	{
		yield return null;
		SignIn(user);
		PlayerPrefs.SetInt(SESSION_KEY, 1);
		if (LoggedIn != null)
			LoggedIn(this, true);
	}

	private void SignIn(OnlineUser user)
	{
		m_status = SocialNetworkStatus.LOGGED_IN_WITH_ACCESS;
		// The id is the Identifier prefix plus a fixed number, so it reads "o:200001".
		m_userID = Identifier + ":200001";
		m_accessToken = "local-play-games-token";
		// SignIn writes onto the user passed in, so that user's socialID always matches UserID.
		user.socialID = m_userID;
		user.username = "Local Player";
		user.PictureURL = string.Empty;
	}

	public void RetrieveFriends(OnlineUserFactory onlineUserFactory)
	{
		// Nothing is raised while signed out or with no listener, so a caller waiting on
		// FriendListReady gets no answer.
		if (m_status == SocialNetworkStatus.LOGGED_IN_WITH_ACCESS && FriendListReady != null)
			FriendListReady(this, FacebookSN.LocalFriend(onlineUserFactory, "f:100001"), new Dictionary<string, object>());
	}

	public void DoLogout()
	{
		m_status = SocialNetworkStatus.LOGGED_OUT;
		m_userID = m_accessToken = string.Empty;
		PlayerPrefs.DeleteKey(SESSION_KEY);
		if (LoggedOut != null)
			LoggedOut(this, true);
	}

	public void PostMessage(string title, string contents, string imageURL, OnlineUser user = null)
	{
	}

	public void ReportAchievementProgress(Achievement.AchievementInstance achievement)
	{
		// A report made while signed out is dropped without a log line.
		if (m_status == SocialNetworkStatus.LOGGED_IN_WITH_ACCESS)
			Debug.Log("Google Play Games: achievement " + achievement.description.name + " reported, progress " + achievement.instanceData.progress + "/" + achievement.description.goal);
	}

	public void ReportLeaderboardScore(string id, string value)
	{
	}

	public void ShowAchievementUI()
	{
		Debug.Log("Google Play Games: achievements shown");
	}

	public void ShowLoaderboardUI()
	{
	}
}
