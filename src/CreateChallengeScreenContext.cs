/*
 * Fills two lists from one row prefab: the online manager's friends and the tracks of the
 * "friendChallenges" rules. Each row's click stores its item in a shared selection field and calls
 * Select, which builds the challenge once both fields are set.
 */
using UnityEngine;

/// <summary>
/// A new friend challenge: the player's friends and the challenge tracks, one row each. Choosing a
/// friend and a track opens last_chance_screen to race it.
/// </summary>
public class CreateChallengeScreenContext : ScreenContext
{
	public ScrollViewModule m_friendsScrollView;
	public ScrollViewModule m_tracksScrollView;
	public GameObject m_itemPrefab;

	private BRADALINOnlineUser m_selectedFriend;
	private Rules.ChallengeTracks.TrackData m_selectedTrack;

	public override void Start()
	{
		base.Start();

		foreach (OnlineUser friend in BRADALINOnlineManager.BRADALINInstance.Friends.Values)
		{
			GameObject item = m_friendsScrollView.AddItem( m_itemPrefab );
			item.GetComponent<ModuleContext>().GetElement<UILabel>( "NAME" ).text = friend.username;

			// Copied into a local on each pass so that each row's click handler keeps its own
			// friend, not the loop variable.
			BRADALINOnlineUser chosen = (BRADALINOnlineUser)friend;
			UIEventListener.Get( item ).onClick += delegate( GameObject go ) { m_selectedFriend = chosen; Select( m_friendsScrollView, go ); };
		}
		m_friendsScrollView.Reposition();

		Rules.ChallengeData challengeData = Rules.RulesManager.Instance().GetByName<Rules.ChallengeData>( "friendChallenges" );
		foreach (Rules.ChallengeTracks.TrackData track in challengeData.challengeTracks.tracks)
		{
			GameObject item = m_tracksScrollView.AddItem( m_itemPrefab );
			NGUIHelperFunctions.SetLabelLocID( item.GetComponent<ModuleContext>().GetElement<UILabel>( "NAME" ), track.locNameID, NGUIHelper.TextCaseFormat.Normal, string.Empty );

			Rules.ChallengeTracks.TrackData chosen = track;
			UIEventListener.Get( item ).onClick += delegate( GameObject go ) { m_selectedTrack = chosen; Select( m_tracksScrollView, go ); };
		}
		m_tracksScrollView.Reposition();
	}

	/// <summary>
	/// Marks the chosen row of its list; once a friend and a track are chosen the challenge is made.
	/// </summary>
	private void Select( ScrollViewModule scrollView, GameObject chosenItem )
	{
		// Only this list's grid is walked, so a click leaves the other list's highlight as it was.
		foreach (Transform item in scrollView.grid.transform)
		{
			item.GetComponent<ModuleContext>().SetElementActive( "SELECTED", item.gameObject == chosenItem );
		}

		// The first pick only highlights its row. For example, after a friend click and then a
		// track click, the track click builds the challenge.
		if (m_selectedFriend == null || m_selectedTrack == null)
		{
			return;
		}

		SessionData.FriendChallengeData data = new SessionData.FriendChallengeData();
		data.user1.user = (BRADALINOnlineUser)BRADALINOnlineManager.BRADALINInstance.User;
		data.user1.rating = data.user1.user.Rating;
		data.user2.user = m_selectedFriend;
		data.user2.rating = m_selectedFriend.Rating;
		data.trackSelected = m_selectedTrack;
		data.matchGear = false;
		data.screenContext = LastChanceScreenContext.Context.Created;
		m_gameManager.SessionData.friendChallengeData = data;

		// Passing false means the load is not immediate, so it waits for the wipe's signal while
		// signalled loads are on.
		m_gameManager.TransitionScene( "last_chance_screen", false );
	}
}
