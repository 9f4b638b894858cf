/// <summary>
/// Leaderboard manager.
/// Responsible for creating the leaderboards and setting up buttons for race or friend challenge actions.
/// </summary>

using System;
using System.Collections.Generic;
using JsonFx;
using TalviNia;
using UnityEngine;

/// <summary>
/// Builds the leaderboard scroll list from m_items, marks one row as the selected ghost, and routes
/// row button presses to the context set by EnableButtonCallbacks.
/// </summary>
public class LeaderboardManager : MonoBehaviour
{

    public delegate void LeaderboardEvent();
    public delegate void LeaderboardItemEvent(LeaderboardItem item);

    /// <summary>
    /// Both events start with an empty delegate, so they can be invoked without a null check even
    /// when nobody has subscribed.
    /// </summary>
    public LeaderboardEvent OnLeaderboardPopulated = delegate() { };
    public LeaderboardItemEvent LeaderboardItemSetup = delegate(LeaderboardItem a) { };

    public GameObject m_verticalScrollView = null;
    public GameObject m_leaderboardItemPrefab = null;
    public GameObject m_facebookModule = null;
    public GameObject m_loadingIndicator = null;

    private ScrollViewModule m_scrollViewModule;
    private GameObject currentSelectedGhost = null;
    private PlayerBarModule m_playerBarModule = null;

    private GameObject m_context;
    private string m_callbackName;

    private List<LeaderboardItem> m_items = new List<LeaderboardItem>();

    private bool m_IsGlobalChallenge = false;
    private GlobalChallengeData m_GlobalChallengeData = null;

    #region creation

    /// <summary>
    /// One leaderboard row. Which fields are set depends on the constructor used, so identifier,
    /// user or rawGhostData may be null.
    /// </summary>
    public class LeaderboardItem
    {
        public readonly string identifier;
        public readonly string name;
        public readonly float score;
        public readonly int position;

        // Only used for the local user to signify they are the local user
        // Needed to do this because there could be a time that the local user does not have
        // an identifier (socialnetwork related stuff)
        public readonly bool self;
        public readonly OnlineUser user; //OnlineUser pointer for pics after Creation

        public readonly string rawGhostData; //Used to hold ghost data for Global Leaders.

        // The game object this item is attached to in the leaderboard scroll list
        public GameObject itemGo;

        public LeaderboardItem(string identifier, float score, int position, string name, string rawGhostData)
        {
            this.identifier = identifier;
            this.name = name;
            this.position = position;
            this.score = score;
            this.rawGhostData = rawGhostData;
        }

        /// <summary>
        /// Leaves identifier null, so GetPlacement and the "f:" prefix check in
        /// CreatedSortedLeaderboard would throw on items built this way.
        /// </summary>
        public LeaderboardItem(GlobalChallengeLeaderboardPersistentData.LeaderboardEntryData data)
        {
            this.name = data.Name;
            this.position = data.Rank;
            this.score = data.Time;
        }

        /// <summary>
        /// Leaves position at 0 and name null; CreatedSortedLeaderboard derives the rank from the
        /// sort order and the name from OnlineUser instead.
        /// </summary>
        public LeaderboardItem(string identifier, float score, bool self, OnlineUser user)
        {
            this.identifier = identifier;
            this.score = score;
            this.self = self;
            this.itemGo = null;
            this.user = user;

        }

        
    }

    #endregion

    #region Monobehaviour functions
    private void Start()
    {
        //Setup Delegates for when network is connect (attempted).  It'll be ready
        if(OnlineManager.Exists)
        {
            // Subscribed only when OnlineManager exists; OnDestroy unsubscribes under the same
            // check so the manager does not keep a reference to a destroyed object.
            OnlineManager.Instance.socialNetworkLogin += ReadyToLoad;
            OnlineManager.Instance.FriendListUpdated += FriendListUpdated;
        }

        //Store a ref to PlayerBar which is in the scene right above this gameobject in the hierarchy
        m_playerBarModule = ModuleContext.GetModule<PlayerBarModule>("PlayerBar");

        //Store a ref to scrollview module which is a child gameobject of this
        m_scrollViewModule = m_verticalScrollView.GetComponent<ScrollViewModule>();
    }

    private void OnDestroy()
    {
        if(OnlineManager.Exists)
        {
            OnlineManager.Instance.socialNetworkLogin -= ReadyToLoad;
            OnlineManager.Instance.FriendListUpdated -= FriendListUpdated;
        }
    }

    #endregion
    #region leaderboard functions

    /// <summary>
    /// Replaces the list with the given items. The items list is sorted in place by ascending time;
    /// RANK shows each item's own position, not its row index.
    /// </summary>
    public void PopulateLeaderboard(List<LeaderboardItem> items, Action selectGhostFunction = null)
    {
        //Auto populate the PlayerBar with appropriate data
        if (m_playerBarModule != null)
        {
            m_playerBarModule.AutoPopulate();
        }


        // m_items is cleared and refilled here, so the ghost lookups below only ever see the items
        // of the latest populate.
        ClearAllLeaderboardItems();
        m_scrollViewModule.RemoveAll();

        items.Sort(Comparison);
        // Iterates a copy, so a LeaderboardItemSetup handler that changes the list cannot break
        // the loop.
        foreach (LeaderboardItem item in items.ToArray())
        {
            GameObject itemGo = m_scrollViewModule.AddItem(m_leaderboardItemPrefab);

            item.itemGo = itemGo;

            string timeLabel = string.Empty;
            int minutes, seconds, miliseconds;
            int hundreths = 0;
            Utilities.TimeHelper.GetTimeFormat(item.score, out minutes, out seconds, out miliseconds, out hundreths, out timeLabel, new System.Text.StringBuilder(12));

            ModuleContext itemContext = itemGo.GetComponent<ModuleContext>();
            itemContext.GetElement<UILabel>("SCORE").text = timeLabel;
            itemContext.GetElement<UILabel>("RANK").text = item.position.ToString();
            itemContext.GetElement<UILabel>("NAME").text = item.name;

            itemContext.TrySetElementActive("AVATAR", true);
            itemContext.TrySetElementActive("GHOST", false);

            AddLeaderboardItem(item);
            LeaderboardItemSetup(item);
        }

        m_scrollViewModule.Reposition();

        // This needed to happen after the blade bouncing into place, otherwise there will
        // be some visual artifacts in leaderboard on single player
        if (selectGhostFunction != null)
        {
            // Runs after Reposition so the selected row is highlighted in its final place.
            selectGhostFunction();
        }

        if (m_loadingIndicator != null)
        {
            m_loadingIndicator.SetActive(false);
        }

        OnLeaderboardPopulated();
    }

    public void SetGlobalChallengeStatus(bool status)
    {
        m_IsGlobalChallenge = status;
    }

    /// <summary>
    /// Clears the list and requests fresh data. While online the rows are built later in a server
    /// callback; offline, only the local best time is shown at once.
    /// </summary>
    public void Refresh()
    {
        //Fire a RefreshLilLabels event to auto populate the small player data
        if (m_playerBarModule != null)
        {
            m_playerBarModule.AutoPopulate();
        }
        

        //Remove any items from the data for the leaderboard
        ClearAllLeaderboardItems();

        //Remove any current Leaderboard Items in the Scrollview
        m_scrollViewModule.RemoveAll();
        m_scrollViewModule.Reposition();

        // We should try to get the leaderboard since we are logged in
        if (OnlineManager.Instance.ServerConnected() )
        {

            // With no global challenge data there is no challenge ID to ask for, so the loading
            // indicator stays off and the list stays empty.
            if ( m_IsGlobalChallenge )
            {
                if ( Singleton<GameManager>.Instance.SessionData.globalChallengeData != null)
                {
                    m_GlobalChallengeData = Singleton<GameManager>.Instance.SessionData.globalChallengeData;
                    int challengeID = m_GlobalChallengeData.challengeID;
                    int startRank = 0;
                    // Requests the top ten entries starting at rank 0.
                    int count = 10;
                    BRADALINOnlineManager.BRADALINInstance.GetGlobalChallengeLeaderboard(challengeID, startRank, count, false, true, GlobalChallengeLeaderboardCallback);

                }
                else 
                    return;
            }
            //Local leaderboard, get all....
            else
            {
                BRADALINOnlineManager.BRADALINInstance.GetLeaderboard(Singleton<GameManager>.Instance.SessionData.currentNode.id, LeaderboardCallback);
            }

            if (m_loadingIndicator != null)
            {
                m_loadingIndicator.SetActive(true);
            }
        }
        else
        {

            //populate the empty avatars so we see ghosts and labels rather than a black hole
            CreatedSortedLeaderboard();

            // Get the login button from the 'AttemptLogin' scroll view item
            if (m_facebookModule != null)
            {
                GenericButtonCallback loginButton = m_facebookModule.GetComponentInChildren<GenericButtonCallback>();
                if (loginButton != null)
                {
                    loginButton.m_sceneController = this.gameObject;
                }
            }
        }
    }

    /// <summary>
    /// Server reply for a global challenge. On failure the indicator is hidden and the empty list
    /// stays as it is.
    /// </summary>
    private void GlobalChallengeLeaderboardCallback(object response, int error)
    {
        if (response == null || error != 0)
        {
            if (m_loadingIndicator != null)
            {
                m_loadingIndicator.SetActive(false);
            }
            return;
        }
        
        Dictionary<string, object>[] responseArray = response as Dictionary<string, object>[];
        if (responseArray != null)
        {
            for (int i = 0; i < responseArray.Length; i++)
            {
                Dictionary<string, object> response2 = responseArray[i];
                // facebookUID ~ 'PID' == our server, 'SocialID' = theirs
                string identifier = response2["PID"] as string;
                float time = Convert.ToSingle(response2["Time"]);
                string name = response2["Name"] as string;
                // Falls back to the response order when the server omits Position, so the first
                // entry is rank 1.
                int rank = i + 1;
                if ( response2.ContainsKey( "Position" ) )
                {
                    rank = Convert.ToInt32(response2["Position"]);
                }

                LeaderboardItem item = new LeaderboardItem(identifier, time, rank, name, response2["Ghost"] as string);

                AddLeaderboardItem(item);
            }
        }

        //Save the received entries for the current global challenge.
        Singleton<GameManager>.Instance.SavedData.globalLeaderboardData.Save(m_items, Singleton<GameManager>.Instance.SessionData.globalChallengeData.challengeID);

        //Creates the UI for the leaderboard.
        CreateGlobalLeaderboard();
        OnLeaderboardPopulated();


        //Turn off loading indicator
        if (m_loadingIndicator != null)
        {
            m_loadingIndicator.SetActive(false);
        }
    }


    /// <summary>
    /// Server reply for the friends leaderboard. On error the loading indicator is left on.
    /// </summary>
    private void LeaderboardCallback(object response, int error)
    {
        if (response == null || error != 0)
        {
            return;
        }


        Dictionary<string, object>[] responseArray = response as Dictionary<string, object>[];

        if (responseArray != null)
        {
            for (int i = 0; i < responseArray.Length; i++)
            {
                Dictionary<string, object> response2 = responseArray[i];
                // facebookUID ~ 'PID' == our server, 'SocialID' = theirs
                string identifier = response2["SocialID"] as string;
                float time = Convert.ToSingle(response2["Time"]);

                // The Friends indexer throws if a SocialID from the server is not in the local
                // friend list.
                LeaderboardItem item = new LeaderboardItem(identifier, time, false, BRADALINOnlineManager.BRADALINInstance.Friends[identifier]);

                AddLeaderboardItem(item);
            }
        }

        // Appends the local best time, then builds the rows.
        CreatedSortedLeaderboard();
        OnLeaderboardPopulated();

        if (m_loadingIndicator != null)
        {
            m_loadingIndicator.SetActive(false);
        }
    }


    private void AddLeaderboardItem(LeaderboardItem item)
    {
        m_items.Add(item);
    }

    private void ClearAllLeaderboardItems()
    {
        m_items.Clear();
    }

    #endregion

    public void EnableButtonCallbacks(GameObject context, string callbackName)
    {
        m_context = context;
        m_callbackName = callbackName;
    }

    #region sort

    //Custom compare, ascending by score
    private static int Comparison(LeaderboardItem x, LeaderboardItem y)
    {
        if (x.score > y.score)
        {
            return 1;
        }
        else if (x.score < y.score)
        {
            return -1;
        }
        return 0;
    }

    #endregion


    /// <summary>
    /// Builds rows for global challenge entries. The ranks shown are 1, 2, 3… in sorted order, so a
    /// server Position is replaced by its row index.
    /// </summary>
    public void CreateGlobalLeaderboard()
    {
        //Exit out if there is nothing in the leaderboards to show.
        if(m_items.Count == 0)
        {
            return;
        }

        m_items.Sort(Comparison);

        int rank = 1;
        for (int i = 0; i < m_items.Count; i++)
        {
            LeaderboardItem item = m_items[i];

            // Storing off reference to the game object we are adding
            GameObject itemGo = m_scrollViewModule.AddItem(m_leaderboardItemPrefab);
            item.itemGo = itemGo;
            string timeLabel = string.Empty;
            int minutes, seconds, miliseconds;
            int hundreths = 0;
            Utilities.TimeHelper.GetTimeFormat(item.score, out minutes, out seconds, out miliseconds, out hundreths, out timeLabel, new System.Text.StringBuilder(12));

            ModuleContext itemContext = itemGo.GetComponent<ModuleContext>();
            itemContext.GetElement<UILabel>("SCORE").text = timeLabel;
            itemContext.GetElement<UILabel>("RANK").text = rank++.ToString();
            itemContext.GetElement<UILabel>("NAME").text = item.name;

            itemContext.TrySetElementActive("AVATAR", true);
            itemContext.TrySetElementActive("GHOST", false);

            if (LeaderboardItemSetup != null)
            {
                LeaderboardItemSetup(item);
            }
        }

        // Once we have finished adding our items to the scrollview, we need to refresh the scrollview
        // This puts everything in place and makes it seem all fresh
        m_scrollViewModule.Reposition();
    }

    /// <summary>
    /// Adds a "Self" item for the local best time on the current node, sorts, builds the rows and
    /// picks the starting ghost. Each call adds another Self item, so the list must be cleared
    /// first, as Refresh does.
    /// </summary>
    public void CreatedSortedLeaderboard()
    {
        //Set up the Self info.  Everytime Leaderboard is reshown need to build a new Self item 
        LevelResultsStats stats = Singleton<GameManager>.Instance.SavedData.LevelResults[Singleton<GameManager>.Instance.SessionData.currentNode.id];
        // float.MaxValue means no completed run on this node, so there is no Self row.
        if (stats.bestTime != float.MaxValue)
        {
            LeaderboardItem item = new LeaderboardItem( "Self", stats.bestTime, true, OnlineManager.Instance.User );

            AddLeaderboardItem(item);
        }


        //Exit out if there is nothing in the leaderboards to show.
        if (m_items.Count == 0)
        {
            return;
        }

        //Sort the leaderboard info - [1]
        m_items.Sort(Comparison);

        // Set once a ghost choice is final. A friend match on raceSetupData.ghostID sets
        // desiredStartingGhost but leaves this false, so a later fallback can still replace it.
        bool hasSetCustomGhost = false;
        GameObject desiredStartingGhost = null;

        int rank = 1;
        for (int i = 0; i < m_items.Count; i++)
        {
            LeaderboardItem item = m_items[i];
            LeaderboardItem nextItem = null;
            if (i < m_items.Count - 1)
            {
                nextItem = m_items[i + 1];
            }

            // Assuming by default that we are missing this item, if the code flow works then this will be
            // replaced by one of the valid naming paths
            string itemName = "Missing";

            // Storing off reference to the game object we are adding
            GameObject itemGo = null;
            ModuleContext itemContext = null;
            if (m_scrollViewModule != null)
            {
                itemGo = m_scrollViewModule.AddItem(m_leaderboardItemPrefab);
                item.itemGo = itemGo;
                itemContext = itemGo.GetComponent<ModuleContext>();
            }
            else
            {
                Debug.LogError("<color=red>TRYING TO CREATE A LEADERBOARD WITHOUT A SCROLL VIEW MODULE!</color>");
                return;
            }

            GameObject avatarGo = itemContext.GetElement("AVATAR");
            UITexture avatarTexture = avatarGo.GetComponent<UITexture>();
            avatarGo.SetActive(true);

            GameObject ghostGo = itemContext.GetElement("GHOST");
            ghostGo.SetActive(false);


            // Self is the local users item
            if (item.self)
            {

                //This needs to be removed at some point, but if a user signs in and out of a social network
                //oddly the self data doesn't get populated from OnlineManager
                if (OnlineManager.Instance.SocialNetworkConnected())
                {
                    OnlineUser user = OnlineManager.Instance.User;

                    itemName = user.username;
                    user.GetPicture(avatarTexture);

                    // Check for our custom ghosts first
                    if (Singleton<GameManager>.Instance.SessionData.raceSetupData.ghostID != null)
                    {
                        if (Singleton<GameManager>.Instance.SessionData.raceSetupData.ghostID.Equals("Self"))
                        {
                            desiredStartingGhost = itemGo;
                            hasSetCustomGhost = true;
                        }
                    }
                    // Try and find if this is our ghost after other possibile seed cases
                    else if (!hasSetCustomGhost)
                    {
                        desiredStartingGhost = itemGo;
                        hasSetCustomGhost = true;
                    }

                    //if the user isnt logged in to a social network
                }
                else
                {
                    itemName = LocManager.Instance.GetLocString("personal_best_id");
                    desiredStartingGhost = itemGo;
                    hasSetCustomGhost = true;
                }


            }
            // Friends ie the leaderboard data that came with the response
            else if (item.identifier.StartsWith("f:"))
            {
                //Grab OnlineUser data correlating to friend-ID
                //Use .username (friend struct) for Name and GetPicture sets pics


                Dictionary<string, OnlineUser> users = OnlineManager.Instance.Friends;
                OnlineUser user = users[item.identifier];

                itemName = user.username;
                user.GetPicture(avatarTexture);

                // Check for our custom ghosts first
                if (!hasSetCustomGhost)
                {
                    if (Singleton<GameManager>.Instance.SessionData.raceSetupData.ghostID != null)
                    {
                        if (Singleton<GameManager>.Instance.SessionData.raceSetupData.ghostID.Equals( user.socialID ) )
                        {
                            desiredStartingGhost = itemGo;
                        }
                    }
                    // Try un earth other ways to find the custom ghost
                    else if (( nextItem != null && nextItem.self) || nextItem == null)
                    {
                        desiredStartingGhost = itemGo;
                        hasSetCustomGhost = true;
                    }
                }

            }
            //Hook up the button callback set through EnableButtonCallbacks.
            if (m_context != null)
            {
                //For each item in the Leaderboard Scrollview, look for the GenericButtonCallback component
                //and assign the sceneController and CallbackName given to EnableButtonCallbacks

                GenericButtonCallback callback = itemGo.GetComponent<GenericButtonCallback>();
                // Assumes the prefab carries a GenericButtonCallback; a prefab without one throws
                // here.
                callback.m_sceneController = m_context;
                callback.m_callbackName = m_callbackName;
            }

            // Update the score time - This is how we list the time next to the user name
            string timeLabel = string.Empty;
            int minutes, seconds, miliseconds;
            int hundreths = 0;
            Utilities.TimeHelper.GetTimeFormat(item.score, out minutes, out seconds, out miliseconds, out hundreths, out timeLabel, new System.Text.StringBuilder(12));

            //Set the childs UILabels.
            itemContext.GetElement<UILabel>("SCORE").text = timeLabel;
            itemContext.GetElement<UILabel>("RANK").text = rank++.ToString();
            itemContext.GetElement<UILabel>("NAME").text = itemName;

            if(LeaderboardItemSetup != null)
            {
                LeaderboardItemSetup(item);
            }
        }

        if (desiredStartingGhost != null)
        {
            currentSelectedGhost = desiredStartingGhost;
            desiredStartingGhost.GetComponent<UIToggleButton>().SetEnabled(true);
            ModuleContext desiredStartingGhostContext = desiredStartingGhost.GetComponent<ModuleContext>();
            GameObject ghostGo = desiredStartingGhostContext.GetElement("GHOST");
            ghostGo.SetActive(true);
        }

        // Once we have finished adding our items to the scrollview, we need to refresh the scrollview
        // This puts everything in place and makes it seem all fresh
        m_scrollViewModule.Reposition();

        // This needed to happen after the blade bouncing into place, otherwise there will
        // be some visual artifacts in leaderboard
        m_scrollViewModule.transform.root.gameObject.SetActive(false);
        m_scrollViewModule.transform.root.gameObject.SetActive(true);
    }

    /// <summary>
    /// Throws on an empty list. It selects the fastest item, because m_items is kept sorted.
    /// </summary>
    public void SelectFirstGhost()
    {
        this.currentSelectedGhost = m_items[0].itemGo;
        this.currentSelectedGhost.GetComponent<UIToggleButton>().SetEnabled(true);
        this.currentSelectedGhost.GetComponent<ModuleContext>().TrySetElementActive("GHOST", true);
    }
    
    public void SetCurrentGhost(GameObject ghost)
    {
        if (ghost != null)
        {
            UIToggleButton button = ghost.GetComponent<UIToggleButton>();
            button.SetEnabled(true);
            ModuleContext moduleContext = ghost.GetComponent<ModuleContext>();
            GameObject ghostGo = moduleContext.GetElement("GHOST");
            ghostGo.SetActive(true);
            currentSelectedGhost = ghost;
        }
    }

    /// <summary>
    /// Returns the cached selection if there is one; otherwise the first row whose toggle is
    /// enabled, or null.
    /// </summary>
    public GameObject FindGhostObject()
    {
        if (this.currentSelectedGhost != null)
        {
            return this.currentSelectedGhost;
        }

        UIGrid grid = m_verticalScrollView.GetComponentInChildren<UIGrid>();
        ModuleContext[] items = grid.gameObject.GetComponentsInChildren<ModuleContext>();

        foreach (ModuleContext itemModule in items)
        {
            if (itemModule.gameObject.GetComponent<UIToggleButton>().IsEnabled())
            {
                return itemModule.gameObject;
            }
        }

        return null;
    }

    /// <summary>
    /// ghostScore is 0 when no ghost is found; the identifier is null for global entries built from
    /// saved data.
    /// </summary>
    public string FindGhostIdentifier( out float ghostScore )
    {
        GameObject ghostObject = this.FindGhostObject();

        if (ghostObject != null)
        {
            foreach (LeaderboardItem item in m_items)
            {
                if (item.itemGo == ghostObject)
                {
                    ghostScore = item.score;
                    return item.identifier;
                }
            }
        }

        ghostScore = 0.0f;
        return null;
    }

    public LeaderboardItem FindGhostIdentifier()
    {
        GameObject ghostObject = this.FindGhostObject();

        if (ghostObject != null)
        {
            foreach (LeaderboardItem item in m_items)
            {
                if (item.itemGo == ghostObject)
                {
                    return item;
                }
            }
        }

        return null;
    }

    #region actions on list

    private void FacebookLoginCallback()
    {
        //Force the connection to start
        PlayerPrefs.SetInt("Logout", 0);
        // The Logout pref is cleared first so the login is not skipped.
        OnlineManager.Instance.Login("f:");
    }

    #endregion

    //Invoked by OnlineManager when a social network login has been attempted
    private void ReadyToLoad(string network, bool success)
    {
        Singleton<GameManager>.Instance.SavedData.OnlineManagerInitialize();
    }

    //LeaderBoard used to Refresh everytime it had the init call in OnEnable, Load blade and button press.
    //It is now called only after the friendList is updated to fix an artifact we found (self photo and texture wasn't showing up) 
    //Known cause is the leaderboard is being populated before friends are updated.
    public void FriendListUpdated()
    {
        Refresh();
    }

    public LeaderboardItem GetLeaderboardItem(int index)
    {
        if(index >= 0 && index < m_items.Count)
        {
            return m_items[index];
        }

        return null;
    }

    /// <summary>
    /// Returns the index in sorted order, or -1 if not found. An item with a null identifier
    /// throws.
    /// </summary>
    public int GetPlacement(string identifier)
    {
        for (int i = 0; i < m_items.Count; i++)
        {
            if(m_items[i].identifier.Equals( identifier, StringComparison.Ordinal))
            {
                return i;
            }
        }

        return -1;
    }

    public int GetLeaderboardItemsCount()
    {
        return m_items.Count;
    }
}
