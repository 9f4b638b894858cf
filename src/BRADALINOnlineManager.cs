/*
 * Manages the game's online session on top of OnlineManager. It picks a server endpoint, registers
 * the social networks, and sends game commands as form posts to one PHP endpoint through
 * mWWWHelper; these cover scores, challenges, ghosts, inventory, tutorials, achievements,
 * leaderboards and friends. Login and account-data responses are parsed into cached raw strings,
 * challenge rows, score rows and a per-friend extra-info map keyed by social ID, which the
 * accessors and friend callbacks read later. After login, each network's friend list is merged
 * with the server's friend rows, and friends known only socially are uploaded in batches.
 * Initialize must run first because it sets mPHPServer and the user factory.
 */
#define USE_FB
#define USE_ANDROID
#define USE_APPLE

using System;
using System.Collections.Generic;
using UnityEngine;
using SocialWrapper;
using JsonFx.Json;

public class BRADALINOnlineManager : OnlineManager
{
    public BRADALINOnlineManager ()
    {

    }

    // call this when user information from the server is received by the client, containing
    // the user's current campaign level and gear
    public event Action<ISocialNetwork> UserDataRetrieved = delegate(ISocialNetwork a){};

    // challenge information. all of this info is stored as two buckets: 
    // the raw rows in mChallengesRawData, and a list of the parsed data inside
    // of mChallenges.
    private List<Dictionary<string, object>> mChallengesRawData = new List<Dictionary<string, object>>();
    private List<ChallengeData> mChallenges = new List<ChallengeData>();

    /// <summary>
    /// Returns the live list, not a copy, so callers see it cleared and refilled whenever a login,
    /// an account-data response or UpdateChallengeData replaces the challenges.
    /// </summary>
    public List<ChallengeData> FriendChallenges { get { return mChallenges; } }

    /// <summary>
    /// Score rows from the last login or account-data response that carried a "scores" array. They
    /// stay null until then and are emptied by ClearLoginScores.
    /// </summary>
    private List<Dictionary<string, object>> mScoresRawData;
    /// <summary>
    /// Stored as the raw strings the server sent in the first "user" row, which the caller parses.
    /// Each stays null until a response carries its key, and a non-string value becomes null
    /// through the as cast.
    /// </summary>
    private string mAchievementsRawData;
    private string mTutorialsRawData;
    private string mInventoryRawData;
    /// <summary>
    /// Only set to true by the Production branch of Initialize and read through isProduction.
    /// </summary>
    private bool misProduction;

    /// <summary>
    /// Set by ResetPlayerDataCallback and never cleared here, so the reader is responsible for
    /// resetting it.
    /// </summary>
    public bool PlayerDataReset;

    /// <summary>
    /// Maps a friend's SocialID to that friend's server row ("Gear", "CampaignLevel" and so on). It
    /// is rebuilt from scratch on every response that has "friendMoreInfo", so friends missing from
    /// the newest response drop out. Duplicate SocialIDs keep the last row.
    /// </summary>
    private Dictionary<string,Dictionary<string, object>> mExtraFriendInfo;

    public string GetAchievementRawData()
    {
    	return mAchievementsRawData;
    }
    public string GetTutorialsRawData()
    {
    	return mTutorialsRawData;
    }
    public string GetInventoryRawData()
    {
    	return mInventoryRawData;
    }

    public bool isProduction
    {
        get
        {
            return misProduction;
        }
    }

    /// <summary>
    /// Returns the cached list itself, or null if no response has carried scores yet.
    /// </summary>
    public List<Dictionary<string, object>> GetScoresOnLogin()
    {
        return mScoresRawData;
    }

    /// <summary>
    /// Empties the list in place instead of nulling it, so GetScoresOnLogin returns an empty list,
    /// not null, after this call.
    /// </summary>
    public void ClearLoginScores()
    {
        if (mScoresRawData != null)
            mScoresRawData.Clear();
    }

    public Dictionary<string,Dictionary<string, object>> GetExtraFriendInfo()
    {
        return mExtraFriendInfo;
    }

    /// <summary>
    /// Sets up the user factory, the primary user, an empty friend map and the social network list
    /// before base.Initialize runs. Base setup can then rely on these fields and on the chosen
    /// server.
    /// </summary>
    public override void Initialize()
    {
        mUserFactory                = new OnlineUserFactory(BRADALINOnlineUser.Factory);
        CreatePrimaryUser(false);
        mFriends                    = new Dictionary<string, OnlineUser>();
        mSocialNetworkList.Clear();
        // The Facebook network is a component, so it is attached to this GameObject. The other two
        // networks are plain objects.
        ISocialNetwork fb                   = (ISocialNetwork)gameObject.AddComponent( typeof( FacebookSN ) );
        mSocialNetworkList.Add( fb );
        mSocialNetworkList.Add( (ISocialNetwork)new GooglePlayGameSocialNetwork() );
        mSocialNetworkList.Add( (ISocialNetwork)new NoSocialNetwork() );
        // Lets more than one of the listed social networks be logged in at once.
        mAllowMultipleLogin = true;

        // Because m_Server is assigned just above, the switch takes the Production case, which
        // also sets misProduction to true. The other cases apply only if this assignment changes.
        m_Server = ServerType.Production;
        switch(m_Server)
        {
            case ServerType.Debug:
                mPHPServer	            = "http://dev.studio.example:8081/FRSdev/Grouse/server/command.php";
                mGoogleStorePublicKey   = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_DEV";
                break;
            case ServerType.QA:
                mPHPServer	            = "http://dev.studio.example:8081/FRSqa/Grouse/server/command.php";
                mGoogleStorePublicKey   = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_PROD";
                break;
            case ServerType.Production:
                mPHPServer              = "https://bradalin1.studio.example/FRSprod/Grouse/server/command.php";
                mGoogleStorePublicKey   = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_PROD";
                misProduction = true;
                break;  
            default:
                mPHPServer	            = "http://macmini.studio.example/BRADALIN/BRADALIN_DB_Test/command.php";
                mGoogleStorePublicKey   = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_DEV";
                break;
        }

        // A GAME_SERVER_URL environment variable, when set, replaces whichever endpoint the switch
        // chose. The ?? keeps the switch's choice when the variable is absent.
        mPHPServer = System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? mPHPServer;
        // Runs last so the base class sees the final endpoint and the configured networks.
        base.Initialize();
    }

    public override void Login()
    {
        base.Login();
    }

    /// <summary>
    /// A null field map is replaced with a new one, so the device ID can always be added.
    /// Dictionary.Add throws if the caller's map already holds a "swid" key.
    /// </summary>
    public override void CallLoginCommand(ISocialNetwork sn, Dictionary<string, string> additionalFields)
    {
        if (additionalFields == null)
        {
            additionalFields = new Dictionary<string, string>();
        }
        additionalFields.Add("swid", SystemInfo.deviceUniqueIdentifier);
        base.CallLoginCommand(sn, additionalFields);
    }

    /// <summary>
    /// On a successful response, this parses challenges, user blobs, scores and extra friend info
    /// into the caches, then hands the data to the base handler. The caches fill first so that
    /// anything the base triggers can read them.
    /// </summary>
    public override void LoginHandler(object r, int error)
    {
        Dictionary<string, object> data = ( Dictionary<string, object> ) r;
        // On error nothing is parsed, but the base handler still runs and friend retrieval is
        // still started below.
        if ( error != 0 )
        {
        }
        else
        {
            Dictionary<string, object>[] dicArray;
            if ( data.ContainsKey( "challenges" ) ) 
            {
                dicArray = data["challenges"] as Dictionary<string, object>[];
                // Challenges are replaced only when the array is non-empty. An empty or missing
                // array leaves the previous challenges in place, unlike UpdateChallengeData, which
                // always clears them.
                if ( dicArray != null && dicArray.GetLength(0) > 0 )    
                {
                    List<Dictionary<string, object>> challenges = new List<Dictionary<string, object>>( dicArray );
                    mChallengesRawData.Clear();
                    mChallengesRawData = challenges;
                    mChallenges.Clear();
                    foreach ( Dictionary<string, object> dataRowData in challenges ) 
                    {
                        ChallengeData challengedata = new ChallengeData(dataRowData);
                        mChallenges.Add(challengedata);
                    }
                }
            }

            // Only the first row of the "user" array is read. Keys it lacks keep their earlier
            // cached values.
            if ( data.ContainsKey( "user" ) )
            {
                dicArray = data["user"] as Dictionary<string, object>[];
                if ( dicArray[0].ContainsKey( "Achievements" ) )
                {
                    mAchievementsRawData = dicArray[0]["Achievements"] as string;
                }
                if ( dicArray[0].ContainsKey( "Tutorials" ) )
                {
                    mTutorialsRawData = dicArray[0]["Tutorials"] as string;
                }
                if ( dicArray[0].ContainsKey( "Inventory" ) )
                {
                    mInventoryRawData = dicArray[0]["Inventory"] as string;
                }
            }

            if ( data.ContainsKey( "scores" ) )
            {
                dicArray = data["scores"] as Dictionary<string, object>[];
                if ( dicArray != null )
                {
                    mScoresRawData = new List<Dictionary<string, object>>( dicArray );
                }
            }

            // Builds mExtraFriendInfo here, before friend retrieval starts, so that
            // mFriendsCallback can attach gear and campaign level to each friend.
            if (data.ContainsKey("friendMoreInfo"))
            {
                dicArray = data["friendMoreInfo"] as Dictionary<string, object>[];
                if (dicArray != null )
                {
                    List<Dictionary<string, object>> friendRating = new List<Dictionary<string, object>>( dicArray );

                    mExtraFriendInfo = new Dictionary<string, Dictionary<string, object>>( friendRating.Count );
                    foreach ( Dictionary<string, object> friend in friendRating )
                    {
                        // The indexer overwrites existing entries, so a repeated SocialID keeps
                        // its last row rather than throwing.
                        mExtraFriendInfo[(string)friend["SocialID"]] = friend;
                    }
                }
            }
        }
        base.LoginHandler(data, error);

        // Subscribes mFriendsCallback to each network's friend-list event and then asks each
        // network for its friends, using the same user factory as Initialize. Each network's
        // result arrives separately.
        foreach(ISocialNetwork sn in mSocialNetworkList)
        {
            sn.FriendListReady += mFriendsCallback;
            sn.RetrieveFriends(new OnlineUserFactory(BRADALINOnlineUser.Factory));
        }
    }

    /// <summary>
    /// The base handler runs first. On success, this repeats the login parsing for challenges, user
    /// blobs, scores and friend info. It then raises UserDataRetrieved with the network matching
    /// the user's SocialID. On error no event is raised.
    /// </summary>
    public override void RetrieveAccountDataCallback ( object r, int error )
    {
        base.RetrieveAccountDataCallback( r, error );

        if ( error == 0 )
        {
            Dictionary<string, object> data = ( Dictionary<string, object> ) r;
            if ( data.ContainsKey( "challenges" ) ) 
            {
                Dictionary<string, object>[] dicArray = data["challenges"] as Dictionary<string, object>[];
                if ( dicArray != null && dicArray.GetLength(0) > 0 )    
                {
                    List<Dictionary<string, object>> challenges = new List<Dictionary<string, object>>( dicArray );
                    mChallengesRawData.Clear();
                    mChallengesRawData = challenges;
                    mChallenges.Clear();
                    foreach ( Dictionary<string, object> dataRowData in challenges ) 
                    {
                        ChallengeData challengedata = new ChallengeData(dataRowData);
                        mChallenges.Add(challengedata);
                    }
                }
            }
            if ( data.ContainsKey( "user" ) )
            {
                Dictionary<string, object>[] dicArray = data["user"] as Dictionary<string, object>[];
                if ( dicArray[0].ContainsKey( "Achievements" ) )
                {
                    mAchievementsRawData = dicArray[0]["Achievements"] as string;
                }
                if ( dicArray[0].ContainsKey( "Tutorials" ) )
                {
                    mTutorialsRawData = dicArray[0]["Tutorials"] as string;
                }
                if ( dicArray[0].ContainsKey( "Inventory" ) )
                {
                    mInventoryRawData = dicArray[0]["Inventory"] as string;
                }
            }
            if ( data.ContainsKey( "scores" ) )
            {
                Dictionary<string, object>[] dicArray = data["scores"] as Dictionary<string, object>[];
                if ( dicArray != null )
                {
                    mScoresRawData = new List<Dictionary<string, object>>( dicArray );
                }
            }
            if (data.ContainsKey("friendMoreInfo"))
            {
                Dictionary<string, object>[] dicArray = data["friendMoreInfo"] as Dictionary<string, object>[];
                if (dicArray != null )
                {
                    List<Dictionary<string, object>> friendRating = new List<Dictionary<string, object>>( dicArray );

                    mExtraFriendInfo = new Dictionary<string, Dictionary<string, object>>( friendRating.Count );
                    foreach ( Dictionary<string, object> friend in friendRating )
                    {
                        mExtraFriendInfo[(string)friend["SocialID"]] = friend;
                    }
                }
            }

            // Looks up the social network from the first user row's "SocialID", so listeners learn
            // which network the account belongs to.
            Dictionary<string,object> user = (Dictionary<string,object>)(data["user"] as object[])[0];
            ISocialNetwork sn = SelectSocialNetwork(user["SocialID"] as string);
            UserDataRetrieved( sn );
        }
    }

    /// <summary>
    /// Merges a network's friend list with the server's friend rows in mFriendRawData. It fills in
    /// each friend's stats and uploads friends that exist only on the social side.
    /// </summary>
    private void mFriendsCallback( ISocialNetwork sn, Dictionary<string, OnlineUser> friendsWithGameMap, Dictionary<string, object> allFriendsMap )
    {
        // Replaces the whole friend map with this network's result, so friends added by an earlier
        // network's callback are not kept here.
        mFriends = friendsWithGameMap;
        if ( mFriends != null )
        {
            if ( mFriendRawData == null )
            {
                Debug.Log("Missing Raw Friend Data");
            }
            else
            {
                foreach ( Dictionary<string, object> friendData in mFriendRawData )
                {
                    BRADALINOnlineUser fu;
                    List<string> idsToRequest = new List<string>();

                    string friendSID = (string)friendData[ "FriendSocialID" ];
                    if ( mFriends.ContainsKey( friendSID ) )
                    {
                        fu                      = (BRADALINOnlineUser)mFriends[friendSID];
                        // A friend already known to the network who also has a server row plays
                        // the game too, so SocialOnly becomes Both. Other types stay unchanged.
                        if ( fu.FriendType == OnlineUser.eFriendType.SocialOnly )
                        {
                            fu.FriendType       = OnlineUser.eFriendType.Both;
                        }
                    }
                    else
                    {
                        // A server friend not in the network's list is added as GameOnly under its
                        // full server social ID.
                        fu                      = new BRADALINOnlineUser();
                        fu.FriendType           = OnlineUser.eFriendType.GameOnly;

                        string socialID         = (string)friendData[ "FriendSocialID" ];
                        // socialID is set only when the ID carries this network's identifier as a
                        // prefix. Otherwise the new user keeps the factory default.
                        if ( socialID.StartsWith( sn.Identifier ) )
                        {
                            fu.socialID         = socialID;
                            // Substring(2) drops the first two characters, for example "ab12345"
                            // gives "12345". The list is local to each loop pass.
                            idsToRequest.Add( socialID.Substring(2) );
                        }
                        mFriends[ socialID ]    = fu;
                    }
                    
                    // The server sends these counts as strings. int.Parse throws on a missing,
                    // empty or non-numeric value, which ends the whole loop.
                    fu.Wins                     = int.Parse( (string)friendData[ "Wins" ] );
                    fu.Losses                   = int.Parse( (string)friendData[ "Losses" ] );
                    fu.Matches                  = int.Parse( (string)friendData[ "MatchCount" ] );
                    // Convert.ToUInt64 accepts either a numeric string or a boxed number for the
                    // recent-match record.
                    fu.History                  = Convert.ToUInt64( friendData[ "RecentMatches" ] );
                    // Only the exact string "1" marks the friend hidden. Any other value,
                    // including "0" or "true", counts as visible.
                    fu.Hidden                   = (string) friendData[ "Hidden" ] == "1";

                    // Gear and campaign level come from the separate friendMoreInfo rows. They are
                    // applied only when that map exists and has an entry for this friend.
                    if (mExtraFriendInfo != null && mExtraFriendInfo.ContainsKey(( string ) friendData[ "FriendSocialID" ]))
                    {
                        Dictionary<string, object> friendTalkingInfo = mExtraFriendInfo[( string ) friendData[ "FriendSocialID" ]];
                        fu.Rating               = Convert.ToInt32(friendTalkingInfo["Gear"]);
                        fu.CampaignLevel        = Convert.ToInt32(friendTalkingInfo["CampaignLevel"]);
                    }
                }
            }

            // Collects the socialIDs of SocialOnly friends into comma-separated batches of at most
            // 100 for the "addfriends" command. For example, 250 such friends give three posts of
            // 100, 100 and 50 IDs.
            string friends = string.Empty;
            int count = 0;
            string seperator = string.Empty;
            foreach ( KeyValuePair<string,OnlineUser> pair in mFriends )
            {
                if ( pair.Value.FriendType == OnlineUser.eFriendType.SocialOnly )
                {
                    friends += seperator + pair.Value.socialID;
                    count++;
                    seperator = ",";

                    // A full batch is sent at once, and the string, count and separator are reset
                    // so the next ID starts a new list without a leading comma.
                    if ( count == 100 )
                    {
                        SendFriendsHelper( friends );
                        friends = string.Empty;
                        count = 0;
                        seperator = string.Empty;
                    }
                }
            }

            // Sends the last partial batch. With no SocialOnly friends, count stays 0 and nothing
            // is posted.
            if ( count > 0 )
            {
                SendFriendsHelper( friends );
            }
        }
        // Listeners are told of an update even when the network returned a null friend map.
        AnnounceFriendListUpdated();
    }

    /// <summary>
    /// Both friend-update requests share HandleUpdateFriendsData, which refreshes stats for friends
    /// already in mFriends.
    /// </summary>
    public virtual void UpdateFriendProgress()
    {
        WWWForm fields = CreateWWWForm( "updatefriendprogress" );

        mWWWHelper.Call( mPHPServer, HandleUpdateFriendsData, fields );
    }

    public virtual void UpdateFriendWinLoss()
    {
        WWWForm fields = CreateWWWForm( "updatewinloss" );

        mWWWHelper.Call( mPHPServer, HandleUpdateFriendsData, fields );
    }

    /// <summary>
    /// Asks the server to reset this player's data. The reply only raises PlayerDataReset.
    /// </summary>
    public virtual void ResetPlayerData()
    {
        WWWForm fields = CreateWWWForm( "reset" );

        mWWWHelper.Call( mPHPServer, ResetPlayerDataCallback, fields );
    }

    /// <summary>
    /// The flag is set on any response, error or not, so a reader learns only that the reset
    /// request completed.
    /// </summary>
    public void ResetPlayerDataCallback( object r, int error )
    {
        PlayerDataReset = true;
    }

    /// <summary>
    /// After the base handler, this refreshes extra friend info and the stats of friends already in
    /// mFriends. Unlike mFriendsCallback, it never adds new friends or changes friend types.
    /// </summary>
    protected override void HandleUpdateFriendsData( object r, int error )
    {
        base.HandleUpdateFriendsData(r, error);

        Dictionary<string, object> dic = (Dictionary<string, object>)r;

        if ( mFriendRawData == null )
        {
            Debug.Log("Missing Raw Friend Data");
        }
        else
        {
            // New Friend data
            List<Dictionary<string, object>> friendRating = null;
            // The map is replaced only when the response carries a friendMoreInfo array. Otherwise
            // the previous map keeps supplying gear and campaign level.
            if ( dic.ContainsKey( "friendMoreInfo" ) )
            {
                Dictionary<string, object>[] dicArray  = dic["friendMoreInfo"] as Dictionary<string, object>[];
                if (dicArray != null )
                {
                    friendRating = new List<Dictionary<string, object>>( dicArray );

                    mExtraFriendInfo = new Dictionary<string, Dictionary<string, object>>( friendRating.Count );
                    foreach ( Dictionary<string, object> friend in friendRating )
                    {
                        mExtraFriendInfo[(string)friend["SocialID"]] = friend;
                    }
                }
            }

            // Server rows whose FriendSocialID is not in mFriends are skipped, so friends first
            // appear only through mFriendsCallback.
            foreach ( Dictionary<string, object> friendData in mFriendRawData )
            {
                string sid = (string)friendData[ "FriendSocialID" ];
                if ( mFriends.ContainsKey( sid ) )
                {
                    BRADALINOnlineUser fu        = (BRADALINOnlineUser)mFriends[ sid ];
                    fu.Wins                 = int.Parse( (string)friendData[ "Wins" ] );
                    fu.Losses               = int.Parse( (string)friendData[ "Losses" ] );
                    fu.Matches              = int.Parse( (string)friendData[ "MatchCount" ] );
                    fu.History              = Convert.ToUInt64( friendData[ "RecentMatches" ] );
                    fu.Hidden               = (string) friendData[ "Hidden" ] == "1";

                    if (mExtraFriendInfo != null && mExtraFriendInfo.ContainsKey(sid))
                    {
                        Dictionary<string, object> friendTalkingInfo = mExtraFriendInfo[( string ) friendData[ "FriendSocialID" ]];
                        fu.Rating           = Convert.ToInt32(friendTalkingInfo["Gear"]);
                        fu.CampaignLevel    = Convert.ToInt32(friendTalkingInfo["CampaignLevel"]);
                    }
                }
            }
        }
        // Raised even when raw friend data was missing and nothing was refreshed.
        AnnounceFriendListUpdated();
    }

    /// <summary>
    /// Posts one comma-separated batch of social IDs. No callback is passed, so the reply is
    /// ignored.
    /// </summary>
    private void SendFriendsHelper( string friends )
    {
        WWWForm fields = CreateWWWForm( "addfriends" );
        fields.AddField( "f", friends );
        mWWWHelper.Call( mPHPServer, null, fields );
    }

    /// <summary>
    /// Sends a track result while online. Offline it does nothing and never invokes the callback,
    /// so callers must not wait on it in that state.
    /// </summary>
    public virtual void ReportScore(float time, int stars, float score, int trackid, int currentRating, WWWCallHelper.CallResponse callback, string ghost=null, long challenge=0 )
    {
        if ( state != OnlineState.OFFLINE )
        {
            if ( Singleton<GameManager>.Instance.Debug.debugOnline )
            {
                Debug.Log( "c=score&echo=1&p=" + mPlayerID + "&s=" + mShardID + "&m=" + mPlayerSID + "&uat=***" + "&sc=" + score +"&st=" + stars + "&tid=" + trackid +"&ti="+ time + "&gr=" + currentRating + "&g=" + ghost + "&cid=" + challenge);
            }

            WWWForm fields = CreateWWWForm( "score" );
            fields.AddField( "sc", score.ToString() );
            fields.AddField( "st", stars.ToString() );
            fields.AddField( "tid", trackid.ToString() );
            fields.AddField( "ti", time.ToString() );
            fields.AddField( "gr", currentRating.ToString() );
            // A challenge ID of 0 means the score is not tied to a challenge, and "cid" is left
            // out of the post.
            if (challenge != 0)
            {
                fields.AddField( "cid", challenge.ToString());
            }
            // The ghost field is sent only when one is given, since the default is null.
            if ( ghost != null )
                fields.AddField( "g", ghost );

            mWWWHelper.Call( mPHPServer, callback, fields );
            
        }
    }

    /// <summary>
    /// Sends a challenge to the friend challengeeSID, passing time as the "sc" score. Offline, the
    /// callback gets null data with error 0 at once, so handlers must treat a null result as "not
    /// sent" rather than rely on the error code.
    /// </summary>
    public virtual void Challenge(string challengeeSID, string challengeDetails, float time, bool matchGear, int currentRating, string ghost, WWWCallHelper.CallResponse callback)
    {
        if ( state != OnlineState.OFFLINE )
        {
            if ( Singleton<GameManager>.Instance.Debug.debugOnline )
            {
                Debug.Log( "c=challenge&echo=1&p=" + mPlayerID + "&s=" + mShardID + "&uat=***" + "&m=" + mPlayerSID + "&fsid=" + challengeeSID + "&sc=" + time + "&cd=" + challengeDetails + "&g=" + ghost + "&mg=" + (matchGear?1:0) +"&ti=" + time + "&gr=" + currentRating);
            }
            
            WWWForm fields = CreateWWWForm( "challenge" );
            fields.AddField( "fsid", challengeeSID );
            fields.AddField( "sc", time.ToString() );
            fields.AddField( "cd", challengeDetails.ToString() );        
            fields.AddField( "gr", currentRating.ToString() );
            fields.AddField( "g", ghost.ToString() );
            fields.AddField( "mg", matchGear?1:0 );
            mWWWHelper.Call( mPHPServer, callback, fields );
        }
        else
        {
            callback( null, 0 );
        }
    }

    /// <summary>
    /// Claims a challenge reward. Like the other callback methods here, it reports offline as a
    /// null result with error 0.
    /// </summary>
    public virtual void ClaimReward(int challengeid, WWWCallHelper.CallResponse callback)
    {
        if (state != OnlineState.OFFLINE)
        {
            if ( Singleton<GameManager>.Instance.Debug.debugOnline )
            {
                Debug.Log( "c=claimchallengereward&echo=1&p=" + mPlayerID + "&s=" + mShardID + "&m=" + mPlayerSID + "&uat=***" + "&cid=" + challengeid);
            }
            
            WWWForm fields = CreateWWWForm( "claimchallengereward" );
            fields.AddField( "cid", challengeid );
            mWWWHelper.Call( mPHPServer, callback, fields );
        }
        else
        {
            callback( null, 0 );
        }
    }

    /// <summary>
    /// Fire-and-forget. Offline, the details are dropped with no callback or retry.
    /// </summary>
    public virtual void SetChallengeDetails(int challengeid, string info)
    {
        if ( state != OnlineState.OFFLINE )
        {
            if ( Singleton<GameManager>.Instance.Debug.debugOnline )
            {
                Debug.Log( "c=setchallengedetails&echo=1&m=" + mPlayerSID + "&uat=***" + "&cid=" + challengeid+ "&cd=" + info);
            }
            
            WWWForm fields = CreateWWWForm( "setchallengedetails" );
            fields.AddField( "cid", challengeid );
            fields.AddField( "cd", info);
            mWWWHelper.Call( mPHPServer, null, fields );
        }
    }

    public virtual void AcceptChallenge(int challengeid, WWWCallHelper.CallResponse callback)
    {
        if ( state != OnlineState.OFFLINE )
        {
            if ( Singleton<GameManager>.Instance.Debug.debugOnline )
            {
                Debug.Log( "c=acceptchallenge&echo=1&p=" + mPlayerID + "&s=" + mShardID + "&uat=***" + "&m=" + mPlayerSID + "&cid=" + challengeid );
            }
            
            WWWForm fields = CreateWWWForm( "acceptchallenge" );
            fields.AddField( "cid", challengeid );
            mWWWHelper.Call( mPHPServer, callback, fields );
        }
        else
        {
            callback( null, 0 );
        }
    }

    /// <summary>
    /// The reject, withdraw and clear commands post without callbacks and do nothing offline, so
    /// local challenge lists update only on the next challenge fetch.
    /// </summary>
    public virtual void RejectChallenge(int challengeid, string challengeeSID)
    {
        if ( state != OnlineState.OFFLINE )
        {
            if ( Singleton<GameManager>.Instance.Debug.debugOnline )
            {
                Debug.Log( "c=rejectchallenge&echo=1&p=" + mPlayerID + "&s=" + mShardID + "&uat=***" + "&m=" + mPlayerSID + "&cid=" + challengeid + "&fsid=" + challengeeSID );
            }
            
            WWWForm fields = CreateWWWForm( "rejectchallenge" );
            fields.AddField( "cid", challengeid );
            fields.AddField( "fsid", challengeeSID );
            mWWWHelper.Call( mPHPServer, null, fields );
        }
    }

    public virtual void WithdrawChallenge(int challengeid)
    {
        if ( state != OnlineState.OFFLINE )
        {
            if ( Singleton<GameManager>.Instance.Debug.debugOnline )
            {
                Debug.Log( "c=withdrawchallenge&echo=1&p=" + mPlayerID + "&s=" + mShardID + "&m=" + mPlayerSID + "&uat=***" + "&cid=" + challengeid );
            }
            
            WWWForm fields = CreateWWWForm( "withdrawchallenge" );
            fields.AddField( "cid", challengeid );
            mWWWHelper.Call( mPHPServer, null, fields );
        }
    }

    public virtual void ClearChallenge(int challengeID)
    {
        if ( state != OnlineState.OFFLINE )
        {
            if ( Singleton<GameManager>.Instance.Debug.debugOnline )
            {
                Debug.Log( "c=clearchallenges&echo=1&p=" + mPlayerID + "&s=" + mShardID + "&m=" + mPlayerSID + "&uat=***" + "&cid=" + challengeID);
            }
            
            WWWForm fields = CreateWWWForm( "clearchallenges" );
            fields.AddField( "cid", challengeID);
            mWWWHelper.Call( mPHPServer, null, fields );
        }
    }

    /// <summary>
    /// Requests a ghost for a track. When friendSocialID is given, the friend's ghost is asked for
    /// through "fsid".
    /// </summary>
    public virtual void GetGhost(int trackID, WWWCallHelper.CallResponse callback, string friendSocialID=null)
    {
        if ( state != OnlineState.OFFLINE )
        {
            WWWForm fields = CreateWWWForm( "getghost" );
            fields.AddField( "tid", trackID.ToString() );
            if ( friendSocialID != null )
            {
                fields.AddField( "fsid", friendSocialID );
            }

            mWWWHelper.Call( mPHPServer, callback, fields );
        }
        else
        {
            callback( null, 0 );
        }
    }

     /// <summary>
     /// The result reaches the caller's callback only. To refresh the cached challenges, that
     /// callback must pass the data to UpdateChallengeData.
     /// </summary>
     public virtual void GetChallenges(WWWCallHelper.CallResponse callback)
     {
        if ( state != OnlineState.OFFLINE )
        {
            WWWForm fields = CreateWWWForm( "getchallenges" );
            mWWWHelper.Call( mPHPServer, callback, fields );
        }
        else
        {
            callback( null, 0 );
        }
     }

    /// <summary>
    /// Always clears both challenge caches first, so null data, data that is not a row array, or an
    /// empty array all leave no challenges. Each remaining row becomes one ChallengeData, in order.
    /// </summary>
    public void UpdateChallengeData(object data)
    {
        mChallengesRawData.Clear();
        mChallenges.Clear();
        if (data != null)
        {        
            Dictionary<string, object>[] dicArray = data as Dictionary<string, object>[];
            if (dicArray != null)
            {           
                List<Dictionary<string, object>> challenges = new List<Dictionary<string,object>>(dicArray);
                mChallengesRawData = challenges; 
                foreach(Dictionary<string, object> dataRowData in challenges)
                {
                    ChallengeData challengedata = new ChallengeData(dataRowData);
                    mChallenges.Add(challengedata);
                }
            }
        }
    }

    /// <summary>
    /// The form is built by hand with only the command and a uat of "0", not through CreateWWWForm,
    /// so none of the fields that helper adds are sent.
    /// </summary>
    public void RequestActiveGlobalChallengeData(WWWCallHelper.CallResponse callback)
    {
        if ( state != OnlineState.OFFLINE )
        {
            WWWForm fields = new WWWForm();
            fields.AddField( "c", "getactiveglobalchallengedata" );
            fields.AddField( "uat", "0" );
            mWWWHelper.Call( mPHPServer, callback, fields );
        }
        else
        {
            callback( null, 0 );
        }
    }

    public void RequestActiveGlobalChallengeEndTime(WWWCallHelper.CallResponse callback)
    {
        if ( state != OnlineState.OFFLINE )
        {
            WWWForm fields = new WWWForm();
            fields.AddField( "c", "getactiveglobalchallengeendtime" );
            fields.AddField( "uat", "0" );
            mWWWHelper.Call( mPHPServer, callback, fields);
        }
        else
        {
            callback( null, 0 );
        }
    }

    public void RequestPreviousGlobalChallengeData(WWWCallHelper.CallResponse callback)
    {
        if ( state != OnlineState.OFFLINE )
        {
            if ( Singleton<GameManager>.Instance.Debug.debugOnline )
            {
                Debug.Log( "c=getpreviousglobalchallengedata&echo=1&p=" + mPlayerID + "&s=" + mShardID + "&m=" + mPlayerSID + "&uat=***" );
            }
            WWWForm fields = new WWWForm();
            fields.AddField( "c", "getpreviousglobalchallengedata" );
            fields.AddField( "uat", "0" );
            mWWWHelper.Call( mPHPServer, callback, fields );
        }
        else
        {
            callback( null, 0 );
        }
    }

    /// <summary>
    /// Posts a global challenge time. User.username is sent as "nm". Offline nothing is sent and
    /// the callback is not invoked.
    /// </summary>
    public void ReportGlobalChallengeScore(float time, int challengeID, WWWCallHelper.CallResponse callback, string ghost=null)
    {
        if ( state != OnlineState.OFFLINE )
        {
            if ( Singleton<GameManager>.Instance.Debug.debugOnline )
            {
                Debug.Log( "c=globalchallengescore&echo=1&p=" + mPlayerID + "&s=" + mShardID + "&m=" + mPlayerSID + "&uat=***" + "&ti="+ time + "&g=" + ghost + "&cid=" + challengeID);
            }
            WWWForm fields = CreateWWWForm( "globalchallengescore" );
            fields.AddField( "ti", time.ToString() );
            fields.AddField( "cid", challengeID.ToString());
            fields.AddField("nm",User.username);
            if ( ghost != null )
                fields.AddField( "g", ghost );
            mWWWHelper.Call( mPHPServer, callback, fields );
        }
    }

    /// <summary>
    /// Requests numRows leaderboard rows starting at startPosition. The booleans become 1 or 0
    /// flags, for example friendsOnly true with getGhosts false sends ftr=1 and gst=0. This request
    /// is posted whatever the online state.
    /// </summary>
    public void GetGlobalChallengeLeaderboard(int challengeID, int startPosition, int numRows, bool friendsOnly, bool getGhosts, WWWCallHelper.CallResponse callback)
    {
        int friendFlag = 0;
        if (friendsOnly)
            friendFlag = 1;

        int ghostFlag = getGhosts?1:0;

        if ( Singleton<GameManager>.Instance.Debug.debugOnline )
        {
            Debug.Log( "c=globalchallengeleaderboard&echo=1&p=" + mPlayerID + "&s=" + mShardID + "&m=" + mPlayerSID + "&uat=***" + "&sid="+ startPosition + "&nrw=" + numRows + "&cid=" + challengeID + "&ftr=" + friendFlag + "&gst=" + ghostFlag);
        }
        WWWForm fields = CreateWWWForm( "globalchallengeleaderboard" );
        fields.AddField( "cid", challengeID.ToString() );
        fields.AddField( "sid", startPosition.ToString() );
        fields.AddField( "nrw", numRows.ToString() );
        fields.AddField( "ftr", friendFlag.ToString() );
        fields.AddField( "gst", ghostFlag.ToString());
        mWWWHelper.Call( mPHPServer, callback, fields );
    }

    public void GetChallengeDataByID(int challengeID, WWWCallHelper.CallResponse callback)
    {
        WWWForm fields = CreateWWWForm( "getglobalchallengedatabyid" );
        fields.AddField( "cid", challengeID.ToString() );
        mWWWHelper.Call( mPHPServer, callback, fields );
    }

    /// <summary>
    /// Requests this player's result for a global challenge, passing the player SID and token
    /// explicitly as "m" and "uat". getGhost becomes the 1 or 0 "rqg" flag.
    /// </summary>
    public void GetRaceResultsByPlayerID(int challengeID, bool getGhost, WWWCallHelper.CallResponse callback)
    {
        int ghostFlag = getGhost?1:0;

        if ( Singleton<GameManager>.Instance.Debug.debugOnline )
        {
            Debug.Log( "<color=cyan>c=getglobalchallengeplayerresult&m=" + mPlayerSID + "&uat=***" + "&cid=" + challengeID + "&rqg=" + ghostFlag + "</color>" );
        }
        WWWForm fields = CreateWWWForm( "getglobalchallengeplayerresult" );
        fields.AddField( "m", mPlayerSID );
        fields.AddField( "uat", mToken );
        fields.AddField( "cid", challengeID.ToString() );
        fields.AddField( "rqg", ghostFlag.ToString() );
        mWWWHelper.Call( mPHPServer, callback, fields );
    }

    public OnlineUser GetOpponentFromID(string ghostID)
    {
        return new OnlineUser();
    }

    /// <summary>
    /// Fetches another player's inventory by social ID. Offline, the callback gets null with error
    /// 0.
    /// </summary>
    public virtual void GetInventory(string friendSocialID, WWWCallHelper.CallResponse callback)
    {
        if ( state != OnlineState.OFFLINE )
        {
            WWWForm fields = CreateWWWForm( "getinventory" );
            fields.AddField( "fsid", friendSocialID );
            mWWWHelper.Call( mPHPServer, callback, fields );
        }
        else
        {
            callback( null, 0 );
        }
    }

    public virtual void GetLeaderboard ( int trackID, WWWCallHelper.CallResponse callback )
    {
        if ( state != OnlineState.OFFLINE )
        {
            WWWForm fields = CreateWWWForm( "leaderboard" );
            fields.AddField( "tid", trackID.ToString() );
            mWWWHelper.Call( mPHPServer, callback, fields );
        }
        else
        {
            callback( null, 0 );
        }
    }

    /// <summary>
    /// The save, campaign level, gear, tutorial and achievement uploads post without callbacks and
    /// are skipped offline, so they are not queued for later.
    /// </summary>
    public virtual void SaveInventory(string inventory)
    {
        if ( state != OnlineState.OFFLINE )
        {
            WWWForm fields = CreateWWWForm( "save" );
            fields.AddField( "in", inventory );
            mWWWHelper.Call( mPHPServer, null, fields );
        }
    }

    public virtual void SetCampaignLevel(int level)
    {
        if ( state != OnlineState.OFFLINE )
        {
            WWWForm fields = CreateWWWForm( "setcampaignlevel" );
            fields.AddField( "cl", level );
            mWWWHelper.Call( mPHPServer, null, fields );
        }
    }

    public virtual void SetRating( int gearRating )
    {
        if ( state != OnlineState.OFFLINE )
        {
            WWWForm fields = CreateWWWForm( "setgear" );
            fields.AddField( "gr", gearRating );
            mWWWHelper.Call( mPHPServer, null, fields );
        }
    }


    /// <summary>
    /// Casts the shared base instance. This is valid only when that instance was created as a
    /// BRADALINOnlineManager, for example through HijackCreate.
    /// </summary>
    public static BRADALINOnlineManager BRADALINInstance
    {
        get {
            return (BRADALINOnlineManager) Instance;
        }
    }

    /// <summary>
    /// Creates the manager and sets it as the shared instance. It prefers the
    /// "BRADALINOnlineManager" prefab under "Online/" so the prefab's settings are kept. If the
    /// asset is missing, a bare GameObject gets the component instead. Each call creates a new
    /// object and replaces m_instance.
    /// </summary>
    public static BRADALINOnlineManager HijackCreate()
    {
        GameObject prefab = AssetManager.Instance.GetAsset("BRADALINOnlineManager", "Online/") as GameObject;
        if(prefab !=null)
        {
            GameObject go = (GameObject)GameObject.Instantiate(prefab);
            go.name = "BRADALINOnlineManager";
            m_instance = go.GetComponent<BRADALINOnlineManager>();
        }
        else
        {
            GameObject go = new GameObject();
            go.name = "BRADALINOnlineManager";
            m_instance = go.AddComponent<BRADALINOnlineManager>();
        }

        return (BRADALINOnlineManager) m_instance;
    }

    public virtual void SaveTutorials(string tutorials)
    {
        if ( state != OnlineState.OFFLINE )
        {
            WWWForm fields = CreateWWWForm( "settutorials" );
            fields.AddField( "t", tutorials);
            mWWWHelper.Call( mPHPServer, null, fields );
        }
    }

    public virtual void SaveAchievements(string achievements)
    {
        if ( state != OnlineState.OFFLINE )
        {
            WWWForm fields = CreateWWWForm( "setachievements" );
            fields.AddField( "a", achievements );
            mWWWHelper.Call( mPHPServer, null, fields );
        }
    }

    /// <summary>
    /// The base logout runs first, then the player's local state is wiped and rebuilt, so the next
    /// login starts from empty saved data.
    /// </summary>
    protected override void OnPrimaryLogout()
    {
        base.OnPrimaryLogout();

        // Clear user's primary data
        SavedData.ClearPlayerSavedData();
        // Deletes every PlayerPrefs key for the app, not just this player's entries.
        PlayerPrefs.DeleteAll();
        TalviNia.PersistenceManager.Instance.FlushCache();

        // Reset tutorial and saved data state
        Tutorial.TutorialManager.Instance.Clear();
        // Saved data is reinitialized only after the clears above, so it starts from a wiped state
        // instead of reloading the old player's values.
        GameManager.Instance.SavedData.Initialize();
    }
}
