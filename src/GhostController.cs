/*
 * Replays a recorded run as a ghost. While Active, each Update consumes recorded level events
 * whose distance the ghost has reached. These restart the ghost at recorded start times or re-fire
 * the recorded tap and release handlers, and the ghost's speed is nudged to keep pace with the
 * recorded clock. The main player's stat tracker supplies the time, the ghost's own
 * LevelEventTracker logs what is replayed, and the material alpha follows the ghost's distance and
 * speed relative to the main player. SetLevelEvents must be called before Start, which trims the
 * list and caches the components and the two controller delegates.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

public class GhostController : MonoBehaviour
{

	public float PASSING_SPEED_DIFF = 1.5f;
	public float MIN_DIST_GHOST_VISIBLE = 0.5f;
	public float MIN_DIST_GHOST_VISIBLE_BEHIND = 10.0f;
	public float MIN_GHOST_ALPHA = 0.1f; 
	public float MAX_GHOST_ALPHA = 0.75f;
	public float MAX_DIST_GHOST_OPAQUE = 5.0f;
	public float GHOST_TRANSITION_TIME = 0.25f;
	
	/// <summary>
	/// Alpha starts at 0, so the ghost stays invisible until ProcessGhostTransparency raises it.
	/// </summary>
	Color m_ghostColor = new Color( 1.0f, 1.0f, 1.0f, 0.0f );

	List<LevelEvent> m_inputEvents;
	MovementController m_movementController;
	EntityController m_entityController;
	GameplayStatTracker m_mainPlayerStatTracker;
	/// <summary>
	/// The main-player time at which a stopped ghost resumes. It defaults to 0, so a disabled
	/// movement controller is re-enabled on the next active Update unless a later time was set.
	/// </summary>
	float m_renableMovementTime;
	MovementController m_mainPlayerMovementController;
	SpeedModel m_speedModel;
	Rules.RulesMixin m_rulesMixin;
	LevelEventTracker m_levelEventTracker;
	
	SkinnedMeshRenderer m_ghostRenderer;

	/// <summary>
	/// Maps the recorded action codes OTFA and ORFA to the controller's delegates. It is filled
	/// once in Start.
	/// </summary>
	Dictionary<string, EntityController.EntityEventHandler> m_eventMappings = new Dictionary<string, EntityController.EntityEventHandler>();

	public void SetLevelEvents( List<LevelEvent> events )
	{
		m_inputEvents = events;
	}
	
	public bool Active { get; set; }

	public void Start()
	{
		Active = false;
		m_movementController = gameObject.GetComponent<MovementController>();
		m_entityController = gameObject.GetComponent<EntityController>();
		
		// trim events just in case of bad ghost data
		for ( int it = 0; it < m_inputEvents.Count; it++ )
		{
			if ( m_inputEvents[it].Progress == 0.0f && m_inputEvents[it].MetaData.ContainsKey( "IE" ) )
			{
				m_inputEvents.RemoveAt(it);
				it--;
			}
		}
		
		m_mainPlayerMovementController = Singleton<LevelManager>.Instance.MainPlayer.GetComponent<MovementController>();
		m_mainPlayerStatTracker = Singleton<LevelManager>.Instance.MainPlayer.GetComponent<GameplayStatTracker>();
		m_speedModel = gameObject.GetComponent<SpeedModel>();
		m_rulesMixin = gameObject.GetComponent<RulesHandle>().RulesMixin;
		m_levelEventTracker = gameObject.GetComponent<LevelEventTracker>();

		// Fades to transparent almost at once, so the ghost starts hidden.
		iTween.FadeUpdate(gameObject, 0.0f, 0.01f);

		// Reads the event fields by reflection and stores their delegate values as they are now.
		// Handlers subscribed after this point are not part of the stored delegates.
		System.Type controllerType = m_entityController.GetType();
		FieldInfo eventFI = controllerType.GetField("OnTapForAction");
		m_eventMappings.Add( "OTFA", (EntityController.EntityEventHandler)eventFI.GetValue( m_entityController ) );
		eventFI = controllerType.GetField("OnReleaseForAction");
		m_eventMappings.Add( "ORFA", (EntityController.EntityEventHandler)eventFI.GetValue( m_entityController ) );

		m_ghostRenderer = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
		// The materials property returns this renderer's own copies, so the shader and color
		// changes affect only this ghost.
		foreach(Material mat in m_ghostRenderer.materials)
		{
			mat.shader = Shader.Find( "GARLETOR/Ghost" );
			mat.SetColor( "_Color", m_ghostColor );
		}
		m_ghostRenderer.castShadows = false;
		m_ghostRenderer.receiveShadows = false;

	}

	public void OnDisable()
	{
	}

	public void OnDestroy()
	{
	}

	public void Update()
	{
		if ( !Active )
		{
			return;
		}

		// Consumes events in list order while their progress is at or below the ghost's distance.
		// A start event that is not yet due stops the loop and is retried next frame.
		while ( m_inputEvents.Count > 0 && m_inputEvents[0].Progress <= m_movementController.TotalDistanceTravelled )
		{
			if ( m_inputEvents[0].MetaData.ContainsKey( "SET" ) )
			{
				if ( ProcessStartEvent( m_inputEvents[0] ) )
				{
					m_inputEvents.RemoveAt(0);
				}
				else
				{
					break;
				}
			}
			else
			{
				LevelEvent next = null;
				// Passes the following event as look-ahead, or null for the last one.
				if ( m_inputEvents.Count > 1 )
				{
					next = m_inputEvents[1];
				}
				ProcessInputEvent( m_inputEvents[0], next );
				m_inputEvents.RemoveAt(0);
			}
		}

		// Resumes movement once main-player time reaches the scheduled time, sets the time score
		// to that time, and clears the schedule.
		if ( !m_movementController.enabled && m_renableMovementTime <= m_mainPlayerStatTracker.GetTimeScore() )
		{
			m_movementController.EnableMovementController();
			m_mainPlayerStatTracker.ResetTimeScore( m_renableMovementTime );
			m_renableMovementTime = float.MaxValue;
		}

		ProcessGhostTransparency();
	}

	/// <summary>
	/// Returns true when the recorded start time (SET) falls within this frame or is overdue.
	/// Example: time 3.98 with deltaTime 0.033 gives 4.013, which is at least SET 4.0, so the clock
	/// resets to 4.0 and tap-start fires; with SET 4.1 it waits.
	/// </summary>
	private bool ProcessStartEvent( LevelEvent le )
	{
		GameplayStatTracker mainPlayerStatTracker = Singleton<LevelManager>.Instance.MainPlayer.GetComponent<GameplayStatTracker>();

		float currentTime = mainPlayerStatTracker.GetTimeScore();
		float eventTime = System.Convert.ToSingle( le.MetaData["SET"] );

		// start event is to be processed this frame or is overdue (i.e. will be the closest we can get)
		if ( currentTime + Time.deltaTime >= eventTime )
		{
			m_mainPlayerStatTracker.ResetTimeScore( eventTime );
			m_entityController.OnEvent( m_entityController.OnTapForStart, null );

			System.Collections.Generic.Dictionary<string, System.Object> md = 
				new System.Collections.Generic.Dictionary<string, System.Object>();
			// Logs the time from before the reset at the ghost's current distance, under an ID
			// built from the frame count.
			md.Add("SET", currentTime);
			m_levelEventTracker.AddLevelEvent( "ghost_start_" + Time.frameCount, m_movementController.TotalDistanceTravelled, md);

			return true;
		}
		else
		{
			return false;
		}
	}

	private void ProcessInputEvent( LevelEvent le, LevelEvent nextEvent )
	{
		float speed = System.Convert.ToSingle( le.MetaData[ "CSP" ] );

		m_movementController.SetProgress( le.Progress, speed );

		// Slip is main-player time minus the recorded time CT, so a positive slip means the ghost
		// is late. Example: 5.10 against CT 5.00 with deltaTime 0.016 gives 0.10, and speed rises
		// 10%; CT 5.20 gives -0.10, and speed drops 10%; a slip between 0 and deltaTime leaves it
		// unchanged.
		float slipMs = m_mainPlayerStatTracker.GetTimeScore() - System.Convert.ToSingle( le.MetaData[ "CT" ] );

		float instantSpeed = System.Convert.ToSingle( le.MetaData[ "SMCS" ] );

		if (slipMs > Time.deltaTime)
		{
			instantSpeed *= 1.1f;
		}
		else if ( slipMs < 0.0f )
		{
			instantSpeed *= 0.9f;
		}

		m_speedModel.ForceImmediateExplicitSpeed( instantSpeed );

		m_speedModel.UpdateCurveTime( slipMs );

		if (nextEvent != null)
		{
			float nextCt = System.Convert.ToSingle( nextEvent.MetaData[ "CT" ] );

			float distToDo = nextEvent.Progress - m_movementController.TotalDistanceTravelled;
			float timeLeft = nextCt - m_mainPlayerStatTracker.GetTimeScore();
			
        }

		string action = System.Convert.ToString( le.MetaData[ "IE" ] );
		// The dictionary indexer throws if the recorded IE code is not one of the two mapped
		// actions.
		EntityController.EntityEventHandler triggeredEvent = m_eventMappings[ action ];

		triggeredEvent( null );

		System.Collections.Generic.Dictionary<string, System.Object> md = 
			new System.Collections.Generic.Dictionary<string, System.Object>();
		md.Add("IE", le.MetaData["IE"]);
		md.Add("SMCS", m_speedModel.GetCurrentSpeed());
		md.Add("CT", m_mainPlayerStatTracker.GetTimeScore());
		// Logs the replayed action with the ghost's speed and the time after it fired.
		m_levelEventTracker.AddLevelEvent( le.ID + "_" + Time.frameCount, m_movementController.TotalDistanceTravelled, md);
	}


	/// <summary>
	/// Shows the ghost when it is more than MIN_DIST_GHOST_VISIBLE ahead or more than
	/// MIN_DIST_GHOST_VISIBLE_BEHIND behind, when the speeds differ by more than
	/// PASSING_SPEED_DIFF, or while finishingRace is set. Otherwise alpha is 0.
	/// </summary>
	private void ProcessGhostTransparency()
	{
		float mainDist = m_mainPlayerMovementController.TotalDistanceTravelled;
		float ghostDist = m_movementController.TotalDistanceTravelled;
		float distDiff = ghostDist - mainDist;
		float speedDiff = m_mainPlayerMovementController.SpeedModel.GetCurrentSpeed() - m_movementController.SpeedModel.GetCurrentSpeed();

		bool wasVisible = m_rulesMixin.HasStatusWithTag( "finishingRace" ); // if we cross finish line always make visible

		bool isVisible = wasVisible;
		if ( distDiff > MIN_DIST_GHOST_VISIBLE )
		{
			isVisible = true;
		}
		else if ( distDiff < -MIN_DIST_GHOST_VISIBLE_BEHIND )
		{
			isVisible = true;
		}
		else if ( Mathf.Abs( speedDiff ) > PASSING_SPEED_DIFF )
		{
			isVisible = true;
		}

		float alpha = 0.0f;
		if ( isVisible )
		{
			if ( wasVisible )
			{
				// A ghost with the finishingRace status is drawn at MAX_GHOST_ALPHA whatever its
				// distance.
				alpha = MAX_GHOST_ALPHA;
			}
			else
			{
				// Alpha grows with the gap between MIN_DIST_GHOST_VISIBLE and
				// MAX_DIST_GHOST_OPAQUE. Example with the defaults: 2.75 apart gives
				// (2.75-0.5)/4.5 = 0.5, while 0.6 apart gives 0.022, which the clamp raises to
				// 0.1.
				alpha = Mathf.Clamp( 
					( Mathf.Abs( distDiff ) - MIN_DIST_GHOST_VISIBLE ) / ( MAX_DIST_GHOST_OPAQUE - MIN_DIST_GHOST_VISIBLE ),
				                       MIN_GHOST_ALPHA,
				                       MAX_GHOST_ALPHA );
			}

			m_ghostColor.a = alpha;
			foreach(Material mat in m_ghostRenderer.materials)
				mat.SetColor( "_Color", m_ghostColor );
		}
		else
		{
			m_ghostColor.a = 0.0f;
			foreach(Material mat in m_ghostRenderer.materials)
				mat.SetColor( "_Color", m_ghostColor );
		}
	}

	public void DisableGhostMovement()
	{
		m_movementController.DisableMovementController();
	}

	/// <summary>
	/// A time at or before the current main-player time is logged as an error and leaves the
	/// pending time unchanged.
	/// </summary>
	public void ReneableGhostMovementAtTime( float time )
	{
		if ( time <= m_mainPlayerStatTracker.GetTimeScore() )
		{
			Debug.LogError( "No point in setting behavior on ghost at a time in the past" );
		}
		else
		{
			m_renableMovementTime = time;
		}
	}
}
