using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace SocialWrapper
{
	public delegate OnlineUser OnlineUserFactory();
	public enum SocialNetworkStatus
	{
		LOGGED_OUT = 0,
		LOGGED_IN = 1,
		LOGGED_IN_WITH_ACCESS = 2,
		REAUTHORIZING = 3
	}
	
	public enum OnlineState
	{
		NONE = 0,
		INITIALIZED = 1,
		ANALYZING_NETWORKS = 2,
		LOGGING_INTO_SOCIALNETWORK = 3,
		LOGGING_INTO_ROADHOUSE = 4,
		NEW_USER = 5,
		MISSING_NETWORKS = 6,
		ONLINE = 7,
		OFFLINE = 8
	}
		
	/// <summary>
	/// Used for login, logout and network-test results; the network passes itself so one handler
	/// can serve every network.
	/// </summary>
	public delegate void BooleanEvent(ISocialNetwork me, bool success);
	public delegate void FriendListHandler(ISocialNetwork me, Dictionary<string, OnlineUser> friendsWithGameMap, Dictionary<string, System.Object> allFriendsMap);

	public interface ISocialNetwork
	{
		event FriendListHandler FriendListReady;

		event BooleanEvent LoggedIn;
		/// <summary>
		/// Gets a value indicating whether this <see cref="SocialWrapper.ISocialNetwork"/> has authenication.
		/// </summary>
		/// <value><c>true</c> if has authenication; otherwise, <c>false</c>.</value>
		bool HasAuthentication();
		event BooleanEvent LoggedOut;
		event BooleanEvent NetworkTested;

		bool HasAchievements();

		bool HasFriends();

		bool HasLeaderboards();

		/// <summary>
		/// Called before any login coroutine runs; all networks share the manager's one call
		/// helper.
		/// </summary>
		void Initialize(WWWCallHelper callHelper);

		void Destroy();

		/// <summary>
		/// Must be a prefix of this network's UserID values, since the manager finds the network
		/// for an ID by prefix match.
		/// </summary>
		string Identifier
		{ get; }

		string UserID
		{ get; }

		string AccessToken
		{ get; }

		/// <summary>
		/// Set by the manager to this network's position in its list each time networks are
		/// analyzed.
		/// </summary>
		int Index
		{
			get;
			set;
		}

		/// <summary>
		/// The manager counts a network as usable only in LOGGED_IN_WITH_ACCESS; LOGGED_IN or
		/// REAUTHORIZING count as not connected.
		/// </summary>
		SocialNetworkStatus Status
		{ get; }

		/** FIRST in the chain! Check to see if we are already logged in this session, or permitted. data includes
		 * Status, UserID and AccessToken (optional) */
		IEnumerator CheckLoggedInAndPermitted(MonoBehaviour parent, OnlineUser user, string debugAccessToken = "");

		/** Login to this social network. data includes Status, UserID and AccessToken (optional) */

		IEnumerator DoLogin(MonoBehaviour parent, OnlineUser user, string debugAccessToken = "");
		
		// Kong doesn't have to return info here (gets them from the game server)
		void RetrieveFriends(OnlineUserFactory onlineUserFactory);

		void DoLogout();

		void PostMessage(string title, string contents, string imageURL, OnlineUser user = null);

		void ReportAchievementProgress(Achievement.AchievementInstance achievement);

		void ReportLeaderboardScore(string id, string value);

		void ShowAchievementUI();

		void ShowLoaderboardUI();
	}
}
