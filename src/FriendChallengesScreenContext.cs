/*
 * Lists the player's friend challenges in a scroll view once the server returns them. It labels
 * each row with the friend's name and the challenge state. Rows that are not Open get a tap
 * handler. The handler accepts a Pending challenge on the server, stores the challenge in the
 * session as friendChallengeData and moves to last_chance_screen.
 */
using UnityEngine;
using SocialWrapper;

/// <summary>
/// The player's friend challenges, one row each, fetched from the server. A received challenge is
/// taken up by tapping its row, which opens last_chance_screen to race it; a sent one only shows.
/// </summary>
public class FriendChallengesScreenContext : ScreenContext
{
	public ScrollViewModule m_challengesScrollView;
	public GameObject m_challengeItemPrefab;

	public override void Start()
	{
		base.Start();

		BRADALINOnlineManager.BRADALINInstance.GetChallenges( RetrieveChallengesCallback );
	}

	private void RetrieveChallengesCallback( object r, int error )
	{
		if (error != 0)
		{
			Debug.LogError( "There was an error in the response : RetrieveChallengesCallback" );
		}

		// This runs even when an error was logged, so the list is built from whatever the response
		// holds.
		BRADALINOnlineManager.BRADALINInstance.UpdateChallengeData( r );

		foreach (ChallengeData challenge in BRADALINOnlineManager.BRADALINInstance.FriendChallenges)
		{
			ModuleContext item = m_challengesScrollView.AddItem( m_challengeItemPrefab ).GetComponent<ModuleContext>();

			OnlineUser friend;
			// A sender who is not in the friend list leaves friend null, and the row shows the raw
			// social id instead.
			BRADALINOnlineManager.BRADALINInstance.Friends.TryGetValue( challenge.otherSocialID, out friend );
			item.GetElement<UILabel>( "NAME" ).text = ( friend != null ) ? friend.username : challenge.otherSocialID;

			// Open rows read as sent and Accepted as accepted. Every other status reads as
			// received.
			string stateLocID = "challenge_received_id";
			if (challenge.status == ChallengeStatus.Open)
			{
				stateLocID = "challenge_sent_id";
			}
			else if (challenge.status == ChallengeStatus.Accepted)
			{
				stateLocID = "challenge_accepted_id";
			}
			NGUIHelperFunctions.SetLabelLocID( item.GetElement<UILabel>( "STATUS" ), stateLocID, NGUIHelper.TextCaseFormat.Normal, string.Empty );

			if (challenge.status != ChallengeStatus.Open)
			{
				// Each row's handler captures its own local copy of the challenge.
				ChallengeData received = challenge;
				UIEventListener.Get( item.gameObject ).onClick += delegate( GameObject go ) { TakeUpChallenge( received ); };
			}
		}
		m_challengesScrollView.Reposition();
	}

	/// <summary>
	/// Fills the session's friend challenge as the race reads it back, then opens it to race.
	/// </summary>
	private void TakeUpChallenge( ChallengeData challenge )
	{
		// Only a Pending challenge is accepted. The scene change below does not wait for the
		// server's reply.
		if (challenge.status == ChallengeStatus.Pending)
		{
			BRADALINOnlineManager.BRADALINInstance.AcceptChallenge( challenge.challengeID, AcceptChallengeResponseCallback );
		}

		SessionData.FriendChallengeData data = new SessionData.FriendChallengeData();
		data.ReadChallenge( challenge );
		data.user1.user = (BRADALINOnlineUser)BRADALINOnlineManager.BRADALINInstance.User;
		data.user1.rating = data.user1.user.Rating;
		data.ghostData = challenge.ghostData;
		// last_chance_screen reads this to know it is opening a challenge to race.
		data.screenContext = LastChanceScreenContext.Context.Accepted;
		m_gameManager.SessionData.friendChallengeData = data;

		m_gameManager.TransitionScene( "last_chance_screen", false );
	}

	private void AcceptChallengeResponseCallback( object response, int error )
	{
		// Only error code 1 is logged.
		if (error == 1)
		{
			Debug.Log( "There was an error while accepting challenge" );
		}
	}

	public void CreateChallengeButtonPressed()
	{
		// With an empty friend list the player stays on this screen.
		if ( BRADALINOnlineManager.BRADALINInstance.Friends.Count == 0 )
		{
			Debug.Log("<!> YOU HAVE NO FRIENDS");
		}
		else
		{
			m_gameManager.TransitionScene( "create_challenge_screen", false );
		}
	}
}
