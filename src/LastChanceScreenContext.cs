/*
 * Drives the friend-challenge screen shown around a one-on-one race. Start reads the shared
 * friend-challenge session data, installs a fresh Challenge race setup and fills both player
 * panels. It then runs the track's loot rule to show the prize, hides every context group and
 * shows only the group matching screenContext (Sent, Accepted, Created or Results). Each state
 * also does its own work, such as equipping the ghost's gear or claiming a won reward. The button
 * handlers later read the same screenContext and race setup to fill session data and change scene,
 * while Update polls a shared error flag to raise a popup.
 */
using UnityEngine;
using System.Collections.Generic;

using GameConst.Enums;
using TalviNia;
using Rules;

public class LastChanceScreenContext : ScreenContext
{
	public enum Context
	{
		None,
		Sent,
		Accepted,
		Created,
		Results
	}

	public PrizeModule m_prizeModule;
	public GameObject m_winnerGameObject;
	public UILabel m_winnerLabel;
	public UILabel m_titleScreenLabel;
	public LastChancePlayerProfileModule m_player1Profile;
	public LastChancePlayerProfileModule m_player2Profile;
	public LocaliseLabel m_trackTitleLabel;
	public LastChanceRatingsModule m_ratingsModule;
	/// <summary>
	/// Each context array holds the objects visible only in that screen state. They start empty, so
	/// the loops in Start just skip when nothing is assigned.
	/// </summary>
	public GameObject[] m_sentContext = new GameObject[0];
	public GameObject[] m_acceptedContext = new GameObject[0];
	public GameObject[] m_createdContext = new GameObject[0];
	public GameObject[] m_resultsContext = new GameObject[0];

	/// <summary>
	/// Taken from the session in Start; screenContext, trackSelected, matchGear and the user
	/// entries are read from it by Start and the action handlers.
	/// </summary>
	private SessionData.FriendChallengeData m_cachedData;
	/// <summary>
	/// Created in Start and stored in the session; the race handlers fill it in before loading the
	/// track scene.
	/// </summary>
	private SessionData.RaceSetupData m_raceSetupData;
	private GameObject m_user1Model;
	private GameObject m_user2Model;

    public ModuleContext m_rematchButton;

    public UIToggleButton m_waxButton;

	public LastChanceScreenContext ()
	{
	}

	public override void Start ()
	{
		base.Start ();

		m_cachedData = m_gameManager.SessionData.friendChallengeData;

		// A new Challenge-type setup replaces the session's current one, so this screen's handlers
		// work on their own setup object.
		m_raceSetupData = new SessionData.RaceSetupData();
		m_raceSetupData.type = SessionData.RaceSetupData.RaceType.Challenge;
		GameManager.Instance.SessionData.raceSetupData = m_raceSetupData;

		// Both panels take their WINS figure from user2's record: Wins for player 1's panel,
		// Losses for player 2's.
		BaseUserModuleSetup( m_player1Profile, m_gameManager.SessionData.friendChallengeData.user1.rating,
		                     m_gameManager.SessionData.friendChallengeData.user2.user.Wins, 
		                     m_gameManager.SessionData.friendChallengeData.user1, m_user1Model );

		BaseUserModuleSetup( m_player2Profile, m_gameManager.SessionData.friendChallengeData.user2.rating,
		                     m_gameManager.SessionData.friendChallengeData.user2.user.Losses, 
		                     m_gameManager.SessionData.friendChallengeData.user2, m_user2Model );


        // Rematch stays available only while user2 has not reached the invite limit; otherwise the
        // button is rewired to the max-invites popup.
        EnableRematchButton( !GameLogicFunctions.HasReachedMaxInvites( m_gameManager.SessionData.friendChallengeData.user2.user ) );

		m_trackTitleLabel.locID = m_cachedData.trackSelected.locNameID;
		m_trackTitleLabel.DoLocaliseLabel();

		m_winnerGameObject.SetActive( false );

		// The selected track's loot rule is run once here. The first reward of its first drop sets
		// the prize icon and amount, and the same rewards are granted in the Results state.
		Rules.Loot lootRule = Rules.RulesManager.Instance().GetByName<Rules.Loot>( m_cachedData.trackSelected.lootID , true);
		List<string> illegalDrops;
		List<Rules.ComplexLootResult> diceDrops;

		lootRule.Execute(0, null, out illegalDrops, out diceDrops, null);

		// Needs at least one drop holding at least one reward; otherwise the indexing throws.
		Rules.KeyValue currency = diceDrops[0].rewards[0];
		m_prizeModule.ChangeSprite( currency.key );
		m_prizeModule.SetValue( System.Convert.ToInt32( currency.value ) );

		// The stored matchGear is applied while the toggle is still unlocked, because a set is
		// ignored once locked; only the Created state unlocks it again.
		m_ratingsModule.SetMatchRatings( m_cachedData.matchGear );
		m_ratingsModule.EnableToggle(false);

		// Manage states
		foreach (GameObject obj in m_acceptedContext)
		{
			obj.SetActive( false );
		}

		foreach (GameObject obj in m_createdContext)
		{
			obj.SetActive( false );
		}

		foreach (GameObject obj in m_resultsContext)
		{
			obj.SetActive( false );
		}

		foreach (GameObject obj in m_sentContext)
		{
			obj.SetActive( false );
		}

		// Context Logic
		switch( m_cachedData.screenContext )
		{
		case LastChanceScreenContext.Context.Sent:
            FireScreenEvent("challenged_friend");

			// When user2's wins and losses add to zero (for example 0 + 0), the extra event fires
			// along with challenged_friend.
			if ( m_cachedData.user2.user.Wins + m_cachedData.user2.user.Losses == 0 )
			{
				FireScreenEvent("challenged_unique_friend");
			}

			NGUIHelperFunctions.SetLabelLocID( m_titleScreenLabel, "challenge_sent_id", NGUIHelper.TextCaseFormat.Normal, string.Empty );

			foreach (GameObject obj in m_sentContext)
			{
				obj.SetActive( true );
			}

			break;

		case LastChanceScreenContext.Context.Accepted:
			NGUIHelperFunctions.SetLabelLocID( m_titleScreenLabel, "challenge_accepted_id", NGUIHelper.TextCaseFormat.Normal, string.Empty );

			foreach (GameObject obj in m_acceptedContext)
			{
				obj.SetActive( true );
			}

			// With matchGear on, the inventory player object is re-equipped with the gear list
			// stored under saveObject → GhostGear in the ghost JSON.
			if (m_cachedData.matchGear == true)
			{
				try 
				{
					string json = m_cachedData.ghostData;
					JsonFx.Json.JsonReader reader = new JsonFx.Json.JsonReader( new System.IO.StringReader( json ) );
                    Dictionary<string, object> jsonObject = reader.Deserialize() as Dictionary<string, object>;

                    if ( jsonObject != null )
                    {
                        // Expects saveObject to be an object holding a GhostGear string array. A
                        // missing key or another shape throws, and the catch below only logs it.
                        string [] otherPlayerGear = ( ( ( jsonObject["saveObject"] as Dictionary<string, object> )[ "GhostGear" ] ) as string[] );
				        
				        WargearManager wManager = GameManager.Instance.SessionData.InventoryPlayerObject.GetComponent<WargearManager>();
				        // Cleared first so nothing equipped earlier stays alongside the ghost's
				        // items.
				        wManager.ClearEquipment();
				        wManager.EquipWargear( otherPlayerGear );
                    }
				}
				catch( System.Exception e )
				{
					Debug.LogError( "There was a problem deserializing ghost " + e.ToString() );
				}
			}

			break;

		case LastChanceScreenContext.Context.Created:
			NGUIHelperFunctions.SetLabelLocID( m_titleScreenLabel, "challenge_created_id", NGUIHelper.TextCaseFormat.Normal, string.Empty );

			foreach (GameObject obj in m_createdContext)
			{
				obj.SetActive( true );
			}

			m_ratingsModule.TurnOffMatchRatings();
			// Created is the only state that unlocks the ratings toggle for the player.
			m_ratingsModule.EnableToggle(true);

			break;

		case LastChanceScreenContext.Context.Results:
			NGUIHelperFunctions.SetLabelLocID( m_titleScreenLabel, "challenge_results_id", NGUIHelper.TextCaseFormat.Normal, string.Empty );

			foreach (GameObject obj in m_resultsContext)
			{
				obj.SetActive( true );
			}

			BRADALINOnlineUser winner = m_cachedData.winnerResults;

			// With no winner, the winner banner stays hidden and nothing is claimed.
			if (winner != null)
			{
				m_winnerGameObject.SetActive( true );
				m_winnerLabel.text = winner.username;

				// The reward goes only to the local online user, and only when that user is the
				// winner. claimReward is set before the server call, so a later Start with the
				// same data does not claim again.
				if ( ( m_gameManager.SessionData.friendChallengeData.claimReward == false ) && 
				     ( Singleton<OnlineManager>.Instance.User == winner ) )
				{
					GameManager.Instance.SessionData.friendChallengeData.claimReward = true;

					BRADALINOnlineManager.BRADALINInstance.ClaimReward( m_gameManager.SessionData.friendChallengeData.challengeID,
					                                          new WWWCallHelper.CallResponse(ClaimRewardResponseCallback) );
					
					// Currency is granted locally from the same rewards shown as the prize,
					// without waiting for the server callback. The player bar is then refreshed so
					// the new totals show.
					GameLogicFunctions.GiveCurrency( diceDrops[0].rewards, true );
					ModuleContext.GetModule<PlayerBarModule>("PlayerBar").RefreshPlayerStats();

					FireScreenEvent("won_challenge");
				}
			}

			// The winner and ghost data are cleared after display so a later visit does not reuse
			// them.
			m_cachedData.winnerResults = null;

			GameManager.Instance.SessionData.friendChallengeData.ghostData = string.Empty;

			break;

		default:
			// Reached for None or any unhandled value; all context groups then stay hidden and the
			// title is left unchanged.
			Debug.LogError( "<!> Context for this screen was not set!" );
			break;
		}


        // Runs for every context after the state-specific work.
        ModuleContext.GetModule<BoostButtonModule>("BoostButton").RefreshButton();

        // The wax toggle is disabled when the "w" boost count is zero or less. SetWaxOnCallback
        // repeats this check each time the button raises OnEnable.
        if (m_waxButton.gameObject.activeInHierarchy && m_gameManager.SavedData.PersistentPlayerData.boosts["w"].Num <= 0)
        {
            m_waxButton.SetEnabled(false);
        }

        m_waxButton.OnEnable += SetWaxOnCallback;
	}

	private void ClaimRewardResponseCallback(object response, int error )
	{
		// Only an error code of 1 is reported; the response object is not read.
		if (error == 1)
		{
			Debug.Log( "There was an error while claiming reward" );
		}

	}

	public override void Update ()
	{
		base.Update ();
		
		if (m_gameManager.SessionData.friendChallengeData.errorSending == true)
		{
			// Reset before the popup runs, so each raised flag produces one popup rather than one
			// per frame.
			m_gameManager.SessionData.friendChallengeData.errorSending = false;
			
			Debug.Log( "There was an error sending challenge" );
			
			Rules.Popup popup = RulesManager.Instance().GetByName<Rules.Popup>( "challengeSentFailed" );
			popup.Execute();
		}
	}

	private void ChallengeResponseCallback( object response, int error )
	{
		if (error == 1)
		{
			Debug.Log( "There was an error while challenging friend" );
		}
	}

	/// <summary>
	/// Fills one profile panel with wins, formatted race time, avatar, name and wax marker. It can
	/// also place a character model at the panel's MODEL_TRANSFORM anchor and equip it.
	/// </summary>
	private void BaseUserModuleSetup( LastChancePlayerProfileModule module, int rating, int wins, SessionData.FriendChallengeData.UserData userData, GameObject characterModel )
	{
		module.GetElement<UILabel>( "WINS" ).text = wins.ToString();
		
		// "???" stays when no time is recorded. A time of exactly 999.999f shows the localised
		// dnf_id text, and any other value is turned into formattedTime by TimeHelper.
		string formattedTime = "???";
		if( userData.time != null )
		{
			if( Equals( userData.time.Value, 999.999f ) )
			{
				formattedTime = TalviNia.LocManager.Instance.GetLocString("dnf_id");
			}
			else
			{
				int hours, minutes, seconds, milliseconds;
				Utilities.TimeHelper.GetTimeFormat( (double)userData.time.Value, out hours, out minutes, out seconds, out milliseconds, out formattedTime );
			}
		}
		
		module.GetElement<UILabel>( "TIME" ).text = formattedTime;

		userData.user.GetPicture( module.GetElement<UITexture>( "AVATAR" ) );

		module.GetElement<UILabel>( "USER_NAME" ).text = userData.user.username;

		module.GetElement( "WAX" ).SetActive( userData.usedWax );

		// The model is hidden and moved onto the anchor's position and rotation. It is shown and
		// equipped again only when gear data exists, so a user without gear shows no model.
		if ( characterModel != null )
		{
			GameObject characterObject = module.GetElement( "MODEL_TRANSFORM" );
			characterModel.SetActive( false );
			
			characterModel.transform.position = characterObject.transform.position;
			characterModel.transform.rotation = characterObject.transform.rotation;

			if ( userData.gear != null )
			{
				characterModel.SetActive( true );
				GameLogicFunctions.EquipPlayerObject( characterModel, userData.gear );
			}
		}
	}

	public void RematchButtonPressed()
	{
		// With an empty friends list only a log line is written and the scene stays.
		if ( BRADALINOnlineManager.BRADALINInstance.Friends.Count == 0 )
		{
			Debug.Log("<!> YOU HAVE NO FRIENDS");
		}
		else
		{
			m_gameManager.TransitionScene( "create_challenge_screen", false );
		}
	}

	public void ActionButtonPressed()
	{
		// The effect depends on the same screenContext that Start used to pick the visible group.
		switch ( m_cachedData.screenContext )
		{
		case LastChanceScreenContext.Context.Accepted:
            // Accepted races against the opponent's ghost: ghost enabled with no ghostID, ghost
            // character data registered, and the track's scene chosen before the fresh race
            // session data.
            m_raceSetupData.targetGoal.mission = null;
			m_raceSetupData.enableGhost = true;
			m_raceSetupData.ghostID = null;
			
            m_gameManager.SessionData.SetCharacterData( "main_player", "userCharacter" );
			GameManager.Instance.SessionData.SetCharacterData( "ghost", "ghostCharacter" );
			
			m_gameManager.SessionData.sceneDefinitionName = m_gameManager.SessionData.friendChallengeData.trackSelected.scene;
			
			m_gameManager.TransitionWipe.GetComponent<TransitionMonitor>().UseManualStartEnterTrigger();
			
			// Sesstion data needed to start the race in the new scene
			m_gameManager.SessionData.raceSessionData = new SessionData.RaceSessionData();

		    m_gameManager.TransitionScene("prototype_level", false);

			break;

		case LastChanceScreenContext.Context.Created:
			// Created races without a ghost: the ghost character entry is removed and
			// sendChallenge is set before loading the track scene.
			m_raceSetupData.targetGoal.mission = null;
			m_raceSetupData.enableGhost = false;
			m_raceSetupData.ghostID = null;

			m_gameManager.SessionData.SetCharacterData( "main_player", "userCharacter" );
			m_gameManager.SessionData.characterData.Remove( "ghost" );

			m_gameManager.SessionData.friendChallengeData.sendChallenge = true;

			m_gameManager.SessionData.sceneDefinitionName = m_gameManager.SessionData.friendChallengeData.trackSelected.scene;

			m_gameManager.TransitionWipe.GetComponent<TransitionMonitor>().UseManualStartEnterTrigger();
			
			// Sesstion data needed to start the race in the new scene
			m_gameManager.SessionData.raceSessionData = new SessionData.RaceSessionData();

			m_gameManager.TransitionScene( "prototype_level", false );
			break;

		// Results and Sent both just return to the challenge list.
		case LastChanceScreenContext.Context.Results:
			m_gameManager.TransitionScene( "friend_challenges" );
			break;

		case LastChanceScreenContext.Context.Sent:
			m_gameManager.TransitionScene( "friend_challenges" );
			break;

		default:
			break;
		}
	}

	/// <summary>
	/// Works like the Accepted branch of ActionButtonPressed, but also sets the goal from user2 and
	/// the wax flag. The opponent is user2, and the goal value is user2's time, or 0 when no time
	/// is stored.
	/// </summary>
	private void AcceptRace()
	{
		// Setup screen to finish race stuff here
		m_raceSetupData.targetGoal.missionType = GameConst.Enums.MissionTypes.Other;
		m_raceSetupData.targetGoal.opponent = m_gameManager.SessionData.friendChallengeData.user2.user;
		m_raceSetupData.targetGoal.goalValue = m_gameManager.SessionData.friendChallengeData.user2.time.GetValueOrDefault();
        m_raceSetupData.usingWax = m_waxButton.IsEnabled();
		m_raceSetupData.enableGhost = true;
		m_raceSetupData.ghostID = null;

		m_gameManager.SessionData.SetCharacterData( "main_player", "userCharacter" );
		GameManager.Instance.SessionData.SetCharacterData( "ghost", "ghostCharacter" );

		m_gameManager.SessionData.sceneDefinitionName = m_gameManager.SessionData.friendChallengeData.trackSelected.scene;

		Dictionary<string,string> gaDimensions = new Dictionary<string, string>();
		gaDimensions.Add( "matchGear", m_gameManager.SessionData.friendChallengeData.matchGear.ToString() );

		// Sesstion data needed to start the race in the new scene
		m_gameManager.SessionData.raceSessionData = new SessionData.RaceSessionData();

		m_gameManager.TransitionScene( "prototype_level", false );
	}

	/// <summary>
	/// Works like the Created branch of ActionButtonPressed, plus the wax flag read from the wax
	/// button.
	/// </summary>
	private void CreateRace ()
	{
		m_raceSetupData.targetGoal.mission = null;
        m_raceSetupData.usingWax = m_waxButton.IsEnabled();
		m_raceSetupData.enableGhost = false;
		m_raceSetupData.ghostID = null;
		
		m_gameManager.SessionData.SetCharacterData( "main_player", "userCharacter" );
		m_gameManager.SessionData.characterData.Remove( "ghost" );

		m_gameManager.SessionData.friendChallengeData.sendChallenge = true;

		m_gameManager.SessionData.sceneDefinitionName = m_gameManager.SessionData.friendChallengeData.trackSelected.scene;

		Dictionary<string,string> gaDimensions = new Dictionary<string, string>();
		gaDimensions.Add( "matchGear", m_gameManager.SessionData.friendChallengeData.matchGear.ToString() );

		// Sesstion data needed to start the race in the new scene
		m_gameManager.SessionData.raceSessionData = new SessionData.RaceSessionData();

		m_gameManager.TransitionScene( "prototype_level", false );
	}

	private void Next()
	{
		m_gameManager.TransitionScene( "friend_challenges", false );
	}

	private void ToggleMatchRating( GameObject sender )
	{
		m_ratingsModule.ToggleMatchRatings();
	}

    /// <summary>
    /// The images are swapped only while the button is active in the hierarchy, but the
    /// UIButtonMessage target is always rewired. A locked button therefore calls
    /// ShowMaxInvitesPopup instead of RematchButtonPressed.
    /// </summary>
    private void EnableRematchButton( bool enable )
    {
        if (m_rematchButton.gameObject.activeInHierarchy)
        {
            m_rematchButton.GetElement( "IMAGE" ).SetActive( enable );
            m_rematchButton.GetElement( "LOCKED_IMAGE" ).SetActive( !enable );
        }

        m_rematchButton.gameObject.GetComponent<UIButtonMessage>().functionName= ( enable ) ?
            "RematchButtonPressed" : "ShowMaxInvitesPopup";
    }

    private void ShowMaxInvitesPopup()
    {
        // Requests the maxed_challenges popup with only a close button.
        PopupManager.PopupInfo popupInfo = new PopupManager.PopupInfo( "maxed_challenges", string.Empty, 
		                                                              string.Empty, string.Empty, 
		                                                              string.Empty, string.Empty, 
		                                                              100, 100, false, false, false,
		                                                              -1, -1, string.Empty, "loc_id", PopupManager.ButtonsEnabled.CLOSE, null, null );
		
		PopupManager.Instance.RequestPopup( popupInfo );
    }

    /// <summary>
    /// Hooked to the wax button's OnEnable in Start; disables the button again when no "w" boosts
    /// remain.
    /// </summary>
    private void SetWaxOnCallback(UIToggleButton button)
    {
        if (m_gameManager.SavedData.PersistentPlayerData.boosts["w"].Num <= 0)
        {
            m_waxButton.SetEnabled(false);
        }
    }
}
