using System.Collections;
using System.Collections.Generic;
using SocialWrapper;
using UnityEngine;

/// <summary>
/// Facebook sign-in, as a plain stand-in: it signs in one local player, whose one friend who plays
/// the game is the Google Play Games stand-in's local player (o:200001). The session is kept in
/// PlayerPrefs, as the SDK keeps its own, so the player is still signed in at the next start until
/// DoLogout.
/// </summary>
public class FacebookSN : MonoBehaviour, ISocialNetwork
{
	private const string SESSION_KEY = "FacebookSN.Session";

	private SocialNetworkStatus m_status = SocialNetworkStatus.LOGGED_OUT;
	private string m_userID = string.Empty;
	private string m_accessToken = string.Empty;

	public event FriendListHandler FriendListReady;
	public event BooleanEvent LoggedIn;
	public event BooleanEvent LoggedOut;
	public event BooleanEvent NetworkTested;

	public string Identifier
	{
		get { return "f"; }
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
		return false;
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
		Object.Destroy(this);
	}

	public IEnumerator CheckLoggedInAndPermitted(MonoBehaviour parent, OnlineUser user, string debugAccessToken = "")
	{
		yield return null;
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
		m_userID = Identifier + ":100001";
		m_accessToken = "local-facebook-token";
		user.socialID = m_userID;
		user.username = "Local Player";
		user.PictureURL = string.Empty;
	}

	public void RetrieveFriends(OnlineUserFactory onlineUserFactory)
	{
		if (m_status == SocialNetworkStatus.LOGGED_IN_WITH_ACCESS && FriendListReady != null)
			FriendListReady(this, LocalFriend(onlineUserFactory, "o:200001"), new Dictionary<string, object>());
	}

	/// <summary>
	/// The other sign-in stand-in's local player, as a friend who plays the game; both stand-ins report theirs.
	/// </summary>
	public static Dictionary<string, OnlineUser> LocalFriend(OnlineUserFactory onlineUserFactory, string socialID)
	{
		OnlineUser friend = onlineUserFactory();
		friend.socialID = socialID;
		friend.username = "Local Player";
		friend.FriendType = OnlineUser.eFriendType.SocialOnly;
		Dictionary<string, OnlineUser> friends = new Dictionary<string, OnlineUser>();
		friends[friend.socialID] = friend;
		return friends;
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
		Debug.Log("Facebook post: " + title);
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
