/*
 * Drives sign-in across a list of social network adapters and a PHP game server, then keeps the
 * session data that comes back. AnalyzeSocialNetworks wires each adapter's events and starts its
 * status check. NetworkTestedHandler waits until every adapter has answered, then sends the
 * logged-in user IDs to the server, and AnalyzeIDs picks one network to hand to CallLoginCommand.
 * LoginHandler stores the token, player, shard and friend data that CreateWWWForm attaches to
 * later requests, links extra logged-in networks as aliases and logs in the networks the alias
 * list names. Initialize or AnalyzeSocialNetworks must run before any server call, since they
 * create the WWWCallHelper that every request uses.
 */
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;
using ISocialNetwork = SocialWrapper.ISocialNetwork;
using OnlineState = SocialWrapper.OnlineState;
using OnlineUserFactory = SocialWrapper.OnlineUserFactory;
using SocialNetworkStatus = SocialWrapper.SocialNetworkStatus;

public class OnlineManager : Singleton<OnlineManager>
{
	public enum ServerType
	{
		MacMini = 0,
		Debug = 1,
		QA = 2,
		Production = 3,
	}

	public enum SocialNetwork
	{
		None = 0,
		Facebook = 1,
		Kongregate = 2,
	}
	/********************
	 * User Properties
	 */

#region Properties

	protected Dictionary<string, OnlineUser> mFriends;
	public Dictionary<string, System.Object> mUserRawData;
	public Dictionary<string, System.Object>[] mFriendRawData;

	public OnlineUser User
	{
		get { return mUser; }
	}

	public Dictionary<string, OnlineUser> Friends
	{
		get { return mFriends; }
	}

	protected OnlineState state;

	public OnlineState State
	{
		get { return state; }
	}

	protected WWWCallHelper mWWWHelper;
	protected string mPlayerSID = string.Empty;
	protected string mPlayerID = string.Empty;
	protected string mShardID = string.Empty;
	/// <summary>
	/// Server token from the last successful login reply, or from an account-data reply for the
	/// same network. CreateWWWForm sends it as uat, and it is 0 before any login.
	/// </summary>
	protected int mToken;
	public SocialNetwork m_SocialNetwork = SocialNetwork.Facebook;
	/// <summary>
	/// Counts down from the adapter count as each adapter raises NetworkTested. The server query
	/// goes out only when it reaches zero, so with three adapters it is sent after the third
	/// answer.
	/// </summary>
	private int mNumNetworksAnswered;
	/// <summary>
	/// Number of adapters that had LOGGED_IN_WITH_ACCESS when analysis finished. AnalyzeIDs
	/// compares it with the list size to choose a login path, and a new-user session forces it to
	/// 1.
	/// </summary>
	private int mNumNetworksLoggedIn;
	protected OnlineUser mUser;
	protected OnlineUserFactory mUserFactory = OnlineUser.Factory;
	/// <summary>
	/// Order matters: Index follows list position, the no-login path reports entry 0, and
	/// SelectSocialNetwork and the fallback loops take the first match.
	/// </summary>
	protected List<ISocialNetwork> mSocialNetworkList = new List<ISocialNetwork>(3);
	public string m_SocialNetworkAccessToken;
	public float m_clientVersion = -1;
	/// <summary>
	/// When false, CallLoginCommand refuses a second login once a network is recorded. When true, a
	/// successful session with a known primary ID fetches account data instead.
	/// </summary>
	protected bool mAllowMultipleLogin;
	private ISocialNetwork mLoggedInSocialNetwork;

	/// <summary>
	/// SocialID of the first account in the checkids3 reply. SelectSocialNetwork matches its prefix
	/// to pick an adapter, and it keys mAliasMaps to find this account's alias list.
	/// </summary>
	private string mPrimarySocialNetworkID;
	/// <summary>
	/// Whole checkids3 reply. Besides "accounts", LoginHandler and RetrieveAccountDataCallback look
	/// user IDs up in it as keys.
	/// </summary>
	private Dictionary<string, System.Object> mAliasMaps;
	private Dictionary<string, System.Object>[] mMyAliasList;
	private Dictionary<string, System.Object>[] mAccountMap;
	
	#endregion

	#region Networking and Connection Properties

	public ServerType m_Server;
	protected string mPHPServer;
	/** public events, signals that a login callback has been received. */
	public event System.Action<string> ServerConnectionFailure;
	public event WWWCallHelper.CallResponse loginSucceededEvent;
	public event System.Action<string> loginFailedEvent;
	public event System.Action<string,bool> socialNetworkLogin;
	public event System.Action<string,bool> socialNetworkLogout;
	public event System.Action FriendListUpdated;
	public event System.Action<OnlineState> AnalysisComplete;
	#endregion

	#region Google Store Flow

	protected string mGoogleStorePublicKey;

	public string GoogleStorePublicKey
	{
		get { return mGoogleStorePublicKey; }
		set { mGoogleStorePublicKey = value; }
	}

	#endregion

	#region constructor and initialization

	/// <summary>
	/// Resets state, makes sure a user object exists, adds a call helper component and asks the
	/// server for the client version.
	/// </summary>
	public virtual void Initialize()
	{
		state = OnlineState.NONE;
		CreatePrimaryUser();
		mWWWHelper = gameObject.AddComponent<WWWCallHelper>();
		GetVersion();
	}

	public virtual void GetVersion()
	{
		WWWForm form = CreateWWWForm("checkversion");
		form.AddField("os", 1);
		mWWWHelper.Call(mPHPServer, VersionCallback, form);
	}

	/// <summary>
	/// Only an array-of-dictionaries reply is read, and only from its first entry. Any other shape
	/// leaves m_clientVersion at its previous value, which is -1 before any answer.
	/// </summary>
	private void VersionCallback(object r, int error)
	{
		if (error != 0 || r == null)
		{
			Debug.LogError("There was an error in the response : VersionCallback");
			return;
		}
		var response = r as Dictionary<string, System.Object>[];
		if (response != null)
		{
			if (response[0].ContainsKey("ClientVersion"))
			{
				m_clientVersion = System.Convert.ToInt32(response[0]["ClientVersion"]);
			}
		}
	}

	/// <summary>
	/// Keeps the existing user unless clearOldUser is set, so the repeated calls from Initialize
	/// and AnalyzeSocialNetworks do not replace it. Logout passes true to start fresh.
	/// </summary>
	protected virtual void CreatePrimaryUser(bool clearOldUser = false)
	{
		if (mUser == null || clearOldUser)
		{
			mUser = mUserFactory();
		}
	}

	#endregion

	#region Init and Account Management

	public virtual void AnalyzeSocialNetworks()
	{
		state = OnlineState.ANALYZING_NETWORKS;
		CreatePrimaryUser();
		mWWWHelper = gameObject.AddComponent<WWWCallHelper>();
		// The countdown is armed before any check starts, because StartCoroutine runs each check
		// up to its first yield at once, so a network could answer before the loop ends. With an
		// empty list nothing ever answers.
		mNumNetworksAnswered = mSocialNetworkList.Count;

		int i = 0;

		foreach (var sn in mSocialNetworkList)
		{
			sn.Index = i++;
			sn.NetworkTested += NetworkTestedHandler;
			sn.LoggedIn += socialNetworkSessionOpenedEvent;
			sn.LoggedOut += socialNetworkLoggedOut;
			sn.Initialize(mWWWHelper);
			// In the editor each check gets m_SocialNetworkAccessToken; builds pass an empty
			// string.
			StartCoroutine(sn.CheckLoggedInAndPermitted(this, mUser, Application.isEditor ? m_SocialNetworkAccessToken : string.Empty));
		}
	}

	#region Google Store Function

	/// <summary>
	/// Builds its own form instead of using CreateWWWForm, so no player, shard or session token is
	/// sent. The reply goes straight to the caller's handler.
	/// </summary>
	public virtual void ConfirmGooglePurchase(string productId, string purchaseToken,
		WWWCallHelper.CallResponse handler)
	{
		var form = new WWWForm();
		form.AddField("c", "checkpurchase");
		form.AddField("uat", "0");
		form.AddField("pi", productId);
		form.AddField("pt", purchaseToken);
		mWWWHelper.Call(mPHPServer, handler, form);
	}

	#endregion

	/// <summary>
	/// The adapter and result passed in are not used; only the countdown matters. On the last
	/// answer it comma-joins the UserIDs of adapters with access, so IDs A and B become "A,B", and
	/// either queries the server or goes offline and reports a failed login for the first adapter.
	/// </summary>
	private void NetworkTestedHandler(ISocialNetwork localsn, bool result)
	{
		mNumNetworksAnswered--;

		if (mNumNetworksAnswered == 0)
		{
			string userQueryNetworkIDs = string.Empty;
			string delim = string.Empty;
			mNumNetworksLoggedIn = 0;

			// go see if we have any that are LOGGED_IN_WITH_ACCESS
			foreach (var sn in mSocialNetworkList)
			{
				if (sn.Status == SocialNetworkStatus.LOGGED_IN_WITH_ACCESS)
				{
					userQueryNetworkIDs += delim + sn.UserID;
					delim = ",";
					mNumNetworksLoggedIn++;
				}
			}

			if (mNumNetworksLoggedIn > 0)
			{
				// we have user ID's try to login with these networks.
				WWWForm form = new WWWForm();
				form.AddField("c", "checkids3");
				form.AddField("l", userQueryNetworkIDs);
				form.AddField("uat", "1");
				mWWWHelper.Call(mPHPServer, AnalyzeIDs, form);
			}
			else
			{
				// none logged in.
				Offline();
				// this is a failed login.
				socialNetworkSessionOpenedEvent(mSocialNetworkList[0], false);
			}
		}
	}

	/// <summary>
	/// Chooses the network that logs into the server. With known accounts it prefers the adapter
	/// matching the first account's SocialID, otherwise the first accessible adapter with
	/// authentication. With no accounts the user is new, and the first authenticated, accessible
	/// adapter is used. If nothing qualifies, a failed session is reported.
	/// </summary>
	protected virtual void AnalyzeIDs(object r, int error)
	{
		if (error != 0)
		{
			if (ServerConnectionFailure != null)
				ServerConnectionFailure("Failed to connect to " + mPHPServer);
			Offline();
		}
		else if (r != null)
		{
			// Kept whole because LoginHandler later reads alias lists from it by user ID.
			mAliasMaps = (Dictionary<string, System.Object>) r;
			mAccountMap = mAliasMaps["accounts"] as Dictionary<string, System.Object>[];

			if (mAccountMap != null && mAccountMap.Length > 0)
			{
				mPrimarySocialNetworkID = (string) mAccountMap[0]["SocialID"];
				// When every adapter is logged in, the primary adapter is used without checking
				// its status. For example, with two adapters and two logged in, the primary is
				// chosen directly.
				if (mNumNetworksLoggedIn == mSocialNetworkList.Count)
				{
					//ok so they may have a primary ID, but presumably don't have a profile object set to it
					ISocialNetwork sn = SelectSocialNetwork(mPrimarySocialNetworkID);
					CallLoginCommand(sn, null);
				}
				else if (mNumNetworksLoggedIn > 0)
				{
					//ok so they have a primary ID, but not all networks logged in. lets see what is going on /see if we can find a valid network with which to login.
					//then we will be able to acquire their account info.
					ISocialNetwork sn = SelectSocialNetwork(mPrimarySocialNetworkID);
					if (sn.Status == SocialNetworkStatus.LOGGED_IN_WITH_ACCESS)
					{
						CallLoginCommand(sn, null);
					}
					else
					{
						foreach (var loginSN in mSocialNetworkList)
						{
							if (loginSN.Status == SocialNetworkStatus.LOGGED_IN_WITH_ACCESS && loginSN.HasAuthentication())
							{
								CallLoginCommand(loginSN, null);
								break;
							}
						}
					}
				} //otherwise..
				else
				{
					socialNetworkSessionOpenedEvent(null, false);
				}
			}
			else if (mNumNetworksLoggedIn > 0)
			{
				//new user.
				bool didLogin = true;
				foreach (var sn in mSocialNetworkList)
				{
					logSNState(sn);

					if (didLogin && sn.HasAuthentication() && sn.Status == SocialNetworkStatus.LOGGED_IN_WITH_ACCESS)
					{
						CallLoginCommand(sn, null);
						didLogin = false;
					}
				}

				if (didLogin)
					socialNetworkSessionOpenedEvent(null, false);
			}
			else
			{
				socialNetworkSessionOpenedEvent(null, false);
			}
		}

		// Raised after every outcome, including connection errors and a null reply.
		if (AnalysisComplete != null)
			AnalysisComplete(State);
	}

	/// <summary>
	/// Uses CreateWWWForm, so the current session's player, shard and token go along with the new
	/// network's ID and token. No reply handler is given.
	/// </summary>
	private void LinkSubAccount(ISocialNetwork localsn)
	{
		WWWForm form = CreateWWWForm("linkaccount");
		form.AddField("nid", localsn.UserID);
		form.AddField("nuat", localsn.AccessToken);
		mWWWHelper.Call(mPHPServer, null, form);
	}

	/// <summary>
	/// Matches by prefix: a user ID belongs to the first adapter whose Identifier it starts with.
	/// Because a string starts with itself, a bare identifier also selects its adapter. Returns
	/// null when nothing matches.
	/// </summary>
	public virtual ISocialNetwork SelectSocialNetwork(string userID)
	{
		for (int i = 0; i < mSocialNetworkList.Count; i++)
		{
			if (userID.StartsWith(mSocialNetworkList[i].Identifier))
				return mSocialNetworkList[i];
		}

		return null;
	}
	#endregion

	#region state manager and utilities

	public void logState()
	{
		switch (state)
		{
			case OnlineState.ANALYZING_NETWORKS:
				break;
			case OnlineState.LOGGING_INTO_ROADHOUSE:
				break;
			case OnlineState.LOGGING_INTO_SOCIALNETWORK:
				break;
			case OnlineState.NEW_USER:
				break;
			case OnlineState.MISSING_NETWORKS:
				break;
			case OnlineState.NONE:
				break;
			case OnlineState.OFFLINE:
				break;
			case OnlineState.ONLINE:
				break;
		}
	}

	public void logSNState(ISocialNetwork sn)
	{
		switch (sn.Status)
		{
			case SocialNetworkStatus.LOGGED_OUT:
				break;
			case SocialNetworkStatus.LOGGED_IN:
				break;
			case SocialNetworkStatus.LOGGED_IN_WITH_ACCESS:
				break;
		}
	}
	#endregion

	#region Login and Logout

	/// <summary>
	/// State is checked before each adapter starts. If a login sets ONLINE during the loop, the
	/// remaining adapters are skipped.
	/// </summary>
	public virtual void Login()
	{
		foreach (ISocialNetwork sn in mSocialNetworkList)
		{
			logState();
			if (NeedToLogin())
			{
				StartCoroutine(sn.DoLogin(this, mUser, Application.isEditor ? m_SocialNetworkAccessToken : string.Empty));
			}
		}
	}

	public virtual void Login(string identifier)
	{
		ISocialNetwork sn = SelectSocialNetwork(identifier);
		if (sn != null)
		{
			StartCoroutine(sn.DoLogin(this, mUser, Application.isEditor ? m_SocialNetworkAccessToken : string.Empty));
			return;
		}
	}

	/// <summary>
	/// Unknown identifiers and adapters already logged out are ignored.
	/// </summary>
	public virtual void Logout(string identifier)
	{
		ISocialNetwork sn = SelectSocialNetwork(identifier);
		if (sn != null)
		{
			if (sn.Status != SocialNetworkStatus.LOGGED_OUT)
				sn.DoLogout();
		}
	}

	public bool NeedToLogin()
	{
		return state != OnlineState.ONLINE;
	}

	#endregion

	#region Query State
	/// <summary>
	/// Has a side effect: finding any adapter with access sets state to ONLINE, even without a
	/// server login.
	/// </summary>
	public bool SocialNetworkConnected()
	{
		if (state == OnlineState.ONLINE)
		{
			return true;
		}

		foreach (ISocialNetwork sn in mSocialNetworkList)
		{
			if (sn.Status == SocialNetworkStatus.LOGGED_IN_WITH_ACCESS)
			{
				state = OnlineState.ONLINE;
				return true;
			}
		}

		logState();
		return false;
	}

	/// <summary>
	/// Needs an exact identifier match, unlike the prefix match in SelectSocialNetwork.
	/// </summary>
	public bool SocialNetworkConnected(string identifier)
	{
		for (int i = mSocialNetworkList.Count - 1; i > -1; i--)
		{
			if (mSocialNetworkList[i].Identifier == identifier
				&& mSocialNetworkList[i].Status == SocialNetworkStatus.LOGGED_IN_WITH_ACCESS)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the live list, so changes made by callers change the manager's adapters.
	/// </summary>
	public List<ISocialNetwork> GetAllNetworks()
	{
		return mSocialNetworkList;
	}

	public bool ServerConnected()
	{
		return state == OnlineState.ONLINE;
	}

	protected void AnnounceFriendListUpdated()
	{
		if (FriendListUpdated != null) FriendListUpdated();
	}

	#endregion

	#region SNS Friend Request/Notification Handling

	/// <summary>
	/// Raises loginSucceededEvent with a null reply and error 0. Listeners tell the offline case
	/// apart by the null reply.
	/// </summary>
	public virtual void Offline()
	{
		logState();
		state = OnlineState.OFFLINE;

		if (loginSucceededEvent != null) loginSucceededEvent(null, 0);
	}

	#endregion

	#region Helper Creation

	/// <summary>
	/// Values come from the last login; before LoginHandler succeeds they are empty strings and
	/// token 0.
	/// </summary>
	protected virtual WWWForm CreateWWWForm(string command)
	{
		WWWForm form = new WWWForm();
		form.AddField("c", command);
		form.AddField("p", mPlayerID);
		form.AddField("s", mShardID);
		form.AddField("uat", mToken);
		form.AddField("m", mPlayerSID); // this is to make the log files more readable.
		return form;
	}

	/// <summary>
	/// Skipped only in OFFLINE; in NONE or during analysis the request is still sent.
	/// </summary>
	public virtual void AddFriends(string friendList)
	{
		if (state == OnlineState.OFFLINE)
			return;

		WWWForm form = CreateWWWForm("addfriends");
		form.AddField("f", friendList);
		mWWWHelper.Call(mPHPServer, null, form);
	}

	public virtual void HideFriends(string friendList)
	{
		if (state == OnlineState.OFFLINE)
			return;

		WWWForm form = CreateWWWForm("hidefriends");
		form.AddField("f", friendList);
		mWWWHelper.Call(mPHPServer, null, form);
	}

	#endregion
	#region Post Log-in

	/// <summary>
	/// Handles every adapter's LoggedIn event as well as the failure reports raised above.
	/// </summary>
	public virtual void socialNetworkSessionOpenedEvent(ISocialNetwork me, bool success)
	{
		if (success)
		{
			//OK. we may have logged in without a primary ID.
			if (string.IsNullOrEmpty(mPrimarySocialNetworkID))
			{
				//only the case if the user is new.

				mNumNetworksLoggedIn = 1;
				WWWForm form = new WWWForm();
				form.AddField("c", "checkids3");
				form.AddField("l", me.UserID);
				form.AddField("uat", "1");
				mWWWHelper.Call(mPHPServer, AnalyzeIDs, form);
			}
			else if (mAllowMultipleLogin)
			{
				RetrieveAccountData(me);
			}
		}

		// Every success announces the network and sets ONLINE, even while the resent check is
		// still pending.
		if (success)
		{
			if (socialNetworkLogin != null)
				socialNetworkLogin(me.Identifier, true);

			state = OnlineState.ONLINE;
		}
		else
		{
			//pass off a fail message:
			if (socialNetworkLogin == null)
				Offline();
			else if (socialNetworkLogin != null)
				socialNetworkLogin(me == null ? string.Empty : me.Identifier, false);
		}
	}

	/// <summary>
	/// A logout from any adapter clears the whole session, whatever its success flag.
	/// </summary>
	public virtual void socialNetworkLoggedOut(ISocialNetwork me, bool success)
	{
		OnPrimaryLogout();
		if (socialNetworkLogout != null) socialNetworkLogout(me.Identifier, success);
	}

	protected virtual void OnPrimaryLogout()
	{
		state = OnlineState.OFFLINE;
		CreatePrimaryUser(true);
		mFriends.Clear();
		mUserRawData = null;
		mFriendRawData = null;
		mPrimarySocialNetworkID = null;
	}

	/// <summary>
	/// Records the network before sending, so a second call is refused while single login is in
	/// force; LoginHandler clears it only on failure. Extra fields are appended after c, m and uat,
	/// and a repeated key adds a second field rather than replacing one.
	/// </summary>
	public virtual void CallLoginCommand(ISocialNetwork me, Dictionary<string, string> additionalFields)
	{
		if (!mAllowMultipleLogin && mLoggedInSocialNetwork != null)
		{
			Debug.LogError("Attempt to call Login twice.");
			return;
		}
		mLoggedInSocialNetwork = me;
		WWWForm form = new WWWForm();
		mPlayerSID = me.UserID;
		form.AddField("c", "login");
		form.AddField("m", mPlayerSID);
		form.AddField("uat", me.AccessToken);

		if (additionalFields != null)
		{
			foreach (KeyValuePair<string, string> args in additionalFields)
			{
				form.AddField(args.Key, args.Value);
			}
		}
		mWWWHelper.Call(mPHPServer, LoginHandler, form);
	}

	/// <summary>
	/// Expects token, user and friends keys. The user value is an array whose first element holds
	/// PID and Shard.
	/// </summary>
	public virtual void LoginHandler(object r, int error)
	{
		if (error == 0)
		{
			Dictionary<string, System.Object> response = (Dictionary<string, System.Object>)r;

			mToken = (int)response["token"];
			object[] output;
			output = response["user"] as object[];
			mUserRawData = (Dictionary<string, System.Object>)output[0];

			mPlayerID = (string)mUserRawData["PID"];
			mShardID = (string)mUserRawData["Shard"];
			output = response["friends"] as object[];

			// An empty friends array is swapped for a new empty typed array instead of being cast.
			mFriendRawData = output.Length > 0 ?
				(Dictionary<string, System.Object>[])output
				: new Dictionary<string, object>[0];

			state = OnlineState.ONLINE;

			// With no primary ID the alias list is empty. Otherwise the primary ID's entry in the
			// checkids3 reply supplies it.
			object[] ja = string.IsNullOrEmpty(mPrimarySocialNetworkID) ? new object[0] : (object[])mAliasMaps[mPrimarySocialNetworkID];

			mMyAliasList = ja.Length > 0 ? (Dictionary<string, System.Object>[])ja : new Dictionary<string, object>[0];

			//wasn't the original login.
			foreach (ISocialNetwork localsn in mSocialNetworkList)
			{

				{
					// Links each other network that has access, is not a key in the alias reply
					// and is not already in this account's alias list. doLink becomes true when an
					// alias matches, and the link is sent only when none matches.
					if (mLoggedInSocialNetwork != localsn && localsn.Status == SocialNetworkStatus.LOGGED_IN_WITH_ACCESS && !mAliasMaps.ContainsKey(localsn.UserID))
					{
						bool doLink = false;
						foreach (Dictionary<string, System.Object> alias in mMyAliasList)
						{
							if ((string)alias["Alias"] == localsn.UserID)
							{
								doLink = true;
							}
						}

						if (!doLink)
						{
							LinkSubAccount(localsn);
						}
					}
				}
			}

			// Any aliased network that lacks access is asked to log in.
			foreach (Dictionary<string, System.Object> alias in mMyAliasList)
			{
				ISocialNetwork localsn = SelectSocialNetwork((string)alias["Alias"]);

				if (localsn != null && localsn.Status != SocialNetworkStatus.LOGGED_IN_WITH_ACCESS)
				{
					//try to login.
					StartCoroutine(localsn.DoLogin(this, mUser, Application.isEditor ? m_SocialNetworkAccessToken : string.Empty));
				}
			}

			ISocialNetwork mainLogin = string.IsNullOrEmpty(mPrimarySocialNetworkID) ? null : SelectSocialNetwork(mPrimarySocialNetworkID);
			if (mainLogin != null && mainLogin.Status != SocialNetworkStatus.LOGGED_IN_WITH_ACCESS)
			{
				StartCoroutine(mainLogin.DoLogin(this, mUser, Application.isEditor ? m_SocialNetworkAccessToken : string.Empty));
			}

			// Raised once the links and logins have been started, without waiting for them to
			// finish.
			if (loginSucceededEvent != null)
				loginSucceededEvent(r, error);

		}
		else
		{
			// Cleared so that a later CallLoginCommand is allowed again.
			mLoggedInSocialNetwork = null;

			if (loginFailedEvent != null)
				loginFailedEvent("Uh-oh.");
		}
	}

	#endregion

	#region Multiple Account Support

	/// <summary>
	/// Sends a login command for another network without changing mLoggedInSocialNetwork or
	/// mPlayerSID. The debug log shows *** in place of any token.
	/// </summary>
	public virtual void RetrieveAccountData(ISocialNetwork me)
	{
		//retrieve the account data.
		WWWForm form = new WWWForm();
		form.AddField("c", "login");
		form.AddField("m", me.UserID); // cheat so we don't log in.
		form.AddField("uat", me.AccessToken);
		if (GameManager.Instance.Debug.debugOnline)
		{
			Debug.Log("c=login&echo=1&p="+mPlayerID+"&s="+mShardID+"&m="+me.UserID+"&uat="+(string.IsNullOrEmpty(me.AccessToken) ? string.Empty : "***"));
		}

		mWWWHelper.Call(mPHPServer, RetrieveAccountDataCallback, form);
	}

	/// <summary>
	/// Finds the returned user's adapter by the prefix of its SocialID. The token is replaced only
	/// when that adapter has the session's identifier. The network is linked when a primary ID
	/// exists, the alias reply has arrived, its ID is not a key there and no alias entry matches it
	/// ordinally.
	/// </summary>
	public virtual void RetrieveAccountDataCallback(object r, int error)
	{
		if (error == 0)
		{
			Dictionary<string, System.Object> response = (Dictionary<string, System.Object>)r;

			var user = (Dictionary<string, System.Object>)(response["user"] as object[])[0];
			ISocialNetwork who = SelectSocialNetwork(user["SocialID"] as string);


			if (who.Identifier.Equals(mLoggedInSocialNetwork.Identifier, System.StringComparison.Ordinal))
			{
				//this is one account. we shouldn't need to worry about the server session here.
				mToken = (int)response["token"];
			}
			// add a new account.
			if (!string.IsNullOrEmpty(mPrimarySocialNetworkID)
				&& mAliasMaps != null
				&& !mAliasMaps.ContainsKey(who.UserID)
				&& System.Array.Find(mMyAliasList, (Dictionary<string, System.Object> alias) =>
					{
						return ((string)alias["Alias"]).Equals(who.UserID, System.StringComparison.Ordinal);
					}) == null
			)
			{
				LinkSubAccount(who);
			}
		}

	}
	#endregion

	#region Client/PHP Server Communication

	#region Update Friends

	public virtual void UpdateFriendsData()
	{
		WWWForm form = CreateWWWForm("getfriends");
		mWWWHelper.Call(mPHPServer, HandleUpdateFriendsData, form);

	}

	/// <summary>
	/// Replaces mFriendRawData only when the reply has a friends array. Errors and other replies
	/// leave it unchanged.
	/// </summary>
	protected virtual void HandleUpdateFriendsData(object r, int error)
	{
		if (error == 0)
		{
			Dictionary<string, System.Object> response = (Dictionary<string, System.Object>)r;

			//parse out our data
			if (response.ContainsKey("friends"))
			{
				object[] retList;
				retList = response["friends"] as object[];
				if (retList != null)
				{
					mFriendRawData = retList.Length > 0 ?
						(Dictionary<string, System.Object>[])retList
						: new Dictionary<string, object>[0];
				}
			}
		}
	}

	#endregion

	#endregion

	#region SNS Interfacing Functions

	#region Trophy Items

	/// <summary>
	/// Sent to every adapter, whatever its login status; the same holds for leaderboard scores
	/// below.
	/// </summary>
	public virtual void ReportAchievementProgress(Achievement.AchievementInstance achievement)
	{
		foreach (ISocialNetwork sn in mSocialNetworkList)
		{
			sn.ReportAchievementProgress(achievement);
		}
	}

	public virtual void ReportLeaderboardScore(string id, string value)
	{
		foreach (ISocialNetwork sn in mSocialNetworkList)
		{
			sn.ReportLeaderboardScore(id, value);
		}
	}

	/// <summary>
	/// Uses the prefix match and does not check login status.
	/// </summary>
	public virtual void ShowAchievementsUI(string identifier)
	{
		ISocialNetwork sn = SelectSocialNetwork(identifier);

		if (sn.HasAchievements())
		{
			sn.ShowAchievementUI();
			return;
		}
	}

	/// <summary>
	/// Shows the UI of the first logged-in adapter that has achievements; HasAchievements below
	/// applies the same test.
	/// </summary>
	public virtual void ShowAchievementsUI()
	{
		foreach (ISocialNetwork sn in mSocialNetworkList)
		{
			if (sn.Status == SocialNetworkStatus.LOGGED_IN_WITH_ACCESS)
				if (sn.HasAchievements())
				{
					sn.ShowAchievementUI();
					return;
				}
		}
	}

	#endregion
	#endregion

	public bool HasAchievements()
	{
		foreach (ISocialNetwork sn in mSocialNetworkList)
		{
			if (sn.Status == SocialNetworkStatus.LOGGED_IN_WITH_ACCESS)
			{
				if (sn.HasAchievements())
				{
					return true;
				}
			}
		}
		return false;
	}
}
