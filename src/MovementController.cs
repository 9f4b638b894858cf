/*
 * Moves a path-following character along spline paths each frame by running its current movement
 * behaviour, and keeps a running distance across successive scene splines. It also places the
 * visible model apart from the root: a lateral curve offset toward an outer lane, a side push near
 * the finish, snapping to the Ground layer and a rate-limited tilt to the ground normal. Named
 * contexts drive the curve offsets. CurveDeviationController eases each context and blends between
 * them. Initialization hooks the player-spawn event, and the spawn handler places the character
 * and fetches the rules mixin that the model update depends on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rules;
using Utilities;

public class MovementController : CommonMovementController
{
	#region Data Structures / nested classes

	/// <summary>
	/// Maps context names onto a fixed pool of 16 EaseHelpers. Each new context takes the next
	/// unused pool entry and keeps it for the controller's lifetime. Reset restarts helper state
	/// but never unbinds a context.
	/// </summary>
	public class CurveDeviationController
	{
		private int m_OffsetIndex;
		private static int NUM_EASE_HELPERS = 16;

		/// <summary>
		/// BlendTo reads this context's helper directly. If BlendTo is called with t below 1, this
		/// context must already have been registered through GetOffset.
		/// </summary>
		public string currentMovementContext = "miss";
		private Dictionary<string, EaseHelper> offsetTable = new Dictionary<string, EaseHelper>();
		private List<EaseHelper> m_offsets = new List<EaseHelper>(NUM_EASE_HELPERS);

		public CurveDeviationController()
		{
			for (int i=0; i< NUM_EASE_HELPERS; i++)
			{
				m_offsets.Add(new EaseHelper());
			}
		}

		public void Reset()
		{
			foreach (EaseHelper item in offsetTable.Values)
			{
				item.Reset();
			}
		}

		public void Update()
		{
			foreach (EaseHelper item in offsetTable.Values)
			{
				item.Update(Time.deltaTime);
			}
		}

		/// <summary>
		/// Binds a context to a pool helper the first time it is asked for. Later calls return the
		/// same helper.
		/// </summary>
		public EaseHelper GetOffset(string context)
		{
			if(!offsetTable.ContainsKey(context))
			{
				offsetTable.Add(context, m_offsets[m_OffsetIndex++]);
			}
			return offsetTable[context];
		}

		/// <summary>
		/// Returns 0 if either context is unknown. Once t reaches 1, context2 becomes the current
		/// context, so later BlendTo calls start from it.
		/// </summary>
		public float Blend(string context1, string context2, float t)
		{
			float blendValue = 0;
			if (!offsetTable.ContainsKey(context1) || !offsetTable.ContainsKey(context2))
				return 0;

			if(t >=1)
				currentMovementContext = context2;
				
			blendValue = BlendFormula( offsetTable[context1].Value, offsetTable[context2].Value , t);

			return blendValue;
		}

		public float BlendTo(string context , float t)
		{
			float blendValue = 0;
			if (!offsetTable.ContainsKey(context))
				return 0;
			
			if(t >=1)
				currentMovementContext = context;
			
			blendValue = BlendFormula( offsetTable[currentMovementContext].Value, offsetTable[context].Value , t);
			
			return blendValue;
		}
		
		/// <summary>
		/// Linear interpolation with t clamped to 0..1. For example, from 2 to -1 at t 0.5 gives
		/// 0.5, and t 3 clamps to 1 and gives -1.
		/// </summary>
		private float BlendFormula(float from, float to, float t)
		{
			t = Mathf.Clamp(t, 0, 1);
			return from + ( t*(to-from) );
		}
	}

	#endregion


	#region Members & Properties

	public Spline SplinePath
	{
		get { return m_splinePath; }
	}

	/// <summary>
	/// Shared by all instances and counted in Awake. The speed variable's name embeds the count
	/// reached when initialization runs.
	/// </summary>
	private static int numMovementComponents = 0;

	private Spline m_splinePath;
	private int m_splinePathIndex;
	/// <summary>
	/// Summed path length of earlier scene splines, added to progress along the current spline to
	/// give the total distance.
	/// </summary>
	private float m_totalPreviousScenesDist;

	private CharacterManager m_characterManager;
	private AnimationController m_animationController;
	private RulesMixin m_rulesMixin;
	private CurveDeviationController m_curveDeviationController = new CurveDeviationController();
	
	private float m_curveBlendTimer;
	/// <summary>
	/// Seconds taken for a curve context change to blend fully in.
	/// </summary>
	private float m_curveBlendTime = 0.5f;
	private string m_desiredMovementContext = string.Empty;

	private AnimationVar m_speedVar = new AnimationVar();

	#endregion

	#region Methods

	// Use this for initialization
	public override void Awake()
	{
		base.Awake();
		numMovementComponents++;
	}


	protected override void entityEvent_OnInitialize(Hashtable data)
	{
		base.entityEvent_OnInitialize(data);
		m_characterManager = gameObject.GetComponent<CharacterManager>();
		m_animationController = gameObject.GetComponent<AnimationController>();
		m_speedVar.name = ("RawSpeedValue_" + numMovementComponents.ToString());
		m_speedVar.varName = "RawSpeed";
		m_speedVar.type = "float";

		// The spawn handler places the character and sets m_rulesMixin, which the per-frame model
		// update needs.
		m_entityController.OnPlayerSpawned += levelEvent_OnPlayerSpawned;
	}

	/// <summary>
	/// Pooled reuse starts distance tracking from zero again.
	/// </summary>
	protected override void entityEvent_OnReuse(Hashtable data)
	{
		base.entityEvent_OnReuse(data);
		m_totalDistanceTravelled = 0f;
		m_totalPreviousScenesDist = 0f;
	}

	#region EventHandlers
	/// <summary>
	/// Relies on m_splinePath holding at least two control points by now. The character stands on
	/// point 0 and looks toward point 1.
	/// </summary>
	protected void levelEvent_OnPlayerSpawned(Hashtable data)
	{
		SetMovementBehaviour<MovementSetup>();
		m_sceneNode.AttachCharacter(this.gameObject);
		this.gameObject.transform.position = m_splinePath.m_controlPoints[0].transform.position;
		Vector3 aimTarget = (m_splinePath.m_controlPoints[1].transform.position - m_splinePath.m_controlPoints[0].transform.position).normalized;
		aimTarget += this.gameObject.transform.position;
		this.gameObject.transform.LookAt(aimTarget);

		m_rulesMixin = GetComponent<RulesHandle>().RulesMixin;
	}
	#endregion

	// Update is called once per frame
	public override void Update()
	{
		// Skips the whole frame, including the animator update, when no level is loaded.
		if(!Singleton<LevelManager>.Exists)
		{
			return;
		}
		base.Update();

		// A zero vector is treated as unset, so the first frame's position becomes the origin.
		if (m_originPosition == Vector3.zero)
		{
			m_originPosition = transform.position;
		}

		if (m_splinePath != null)
		{
			m_currentMovementBehaviour.UpdateBehaviour();

			Vector3 velocity = Vector3.zero;
			Vector3 heading = transform.forward;

			if (m_currentMovementBehaviour != null)
			{
				m_currentMovementBehaviour.CalculateVelocityAndHeading(ref velocity, ref heading);

				Move(velocity);

				// Flattening keeps the root's rotation to yaw only; slope tilt is applied to the
				// model in UpdateModelPosition.
				heading.y = 0; 
				transform.rotation = Quaternion.LookRotation(heading, Vector3.up);
			}

			Vector3 ignorePosition;
			float percentageAlongSpline;
			// The search is seeded with the previous index, and the found index is stored for the
			// next frame.
			m_splinePathIndex = m_splinePath.GetClosestPointOnPath(gameObject.transform.position, m_splinePathIndex, out ignorePosition, out percentageAlongSpline);

			if (m_lastPosition == Vector3.zero)
			{
				m_lastPosition = ignorePosition;
			}

			// For example, with 300 from earlier scenes, 0.25 along and a path length of 200, the
			// total is 350.
			m_totalDistanceTravelled = m_totalPreviousScenesDist + (percentageAlongSpline * m_splinePath.PathLength);

			m_lastPosition = ignorePosition;

			UpdateModelPosition(percentageAlongSpline);
		}

		// The animator input is string-valued, so the scaled forward speed is converted to text.
		m_speedVar.value = ( GetForwardSpeed(this) * 3.6f).ToString();
		m_animationController.UpdateAnimatorInputs(m_speedVar);
	}

	/// <summary>
	/// Back-computes the earlier-scene total so that the next Update reproduces dist. For example,
	/// dist 500 at 0.4 along a 200-long path stores 420, and 420 + 0.4 × 200 = 500.
	/// </summary>
	public void SetProgress(float dist, float percentageAlongCurrentSpline)
	{
		m_totalPreviousScenesDist = dist - percentageAlongCurrentSpline * m_splinePath.PathLength;
		m_totalDistanceTravelled = dist;
	}
	
	public void ResetModelPosition()
	{
		m_characterManager.Model.transform.localPosition = Vector3.zero;
		m_characterManager.Model.transform.localRotation = Quaternion.identity;
	}
	
	private const float GROUND_OFFSET = 0.05f;

	/// <summary>
	/// The root follows the path. This positions and orients only the model: curve offset or finish
	/// push first, then ground snap and tilt, then the landing check.
	/// </summary>
	private void UpdateModelPosition(float currentPathPercentage)
	{
		// adjust blend if needed and get result
		m_curveDeviationController.Update();
		
		// rotate to orientation
		Transform modelTransform = m_characterManager.Model.transform;
		
		Vector3 position = transform.position;
		Spline currentSpline, mostRightLane, mostLeftLane;
		// The argument order maps early to mostLeftLane and late to mostRightLane. Both must exist
		// for the curve offset to apply.
		GetSplineData(out currentSpline, out mostLeftLane, out mostRightLane);

		// if going curvy
		if(mostLeftLane != null && mostRightLane != null)
		{
			//----rotate across path...
			Vector3 origin = transform.position;
			Vector3 curvedOrigin = origin;
			
			m_curveBlendTimer += Time.deltaTime;

			// The timer over 0.5 s sets the blend progress, for example 0.25 s gives 0.5. The
			// returned t is the blended offset value, and its sign picks the lane.
			float t = m_curveDeviationController.BlendTo(m_desiredMovementContext, m_curveBlendTimer/m_curveBlendTime);
			
			//point to check on spline;
			Spline checkPointSpline = null;
			// A positive offset aims at the left-most lane and a negative one at the right-most
			// lane. At zero the origin is kept and no offset results.
			if(t > 0)
				checkPointSpline = mostLeftLane;
			else if(t < 0)
				checkPointSpline = mostRightLane;
			
			if(checkPointSpline != null)
			{
				//check for line plane intersection
				Vector3? contactPoint = SplinePlaneContactPoint(transform.position, transform.forward, 0, checkPointSpline);
	
				if(contactPoint.HasValue)
				{
					curvedOrigin = contactPoint.Value;
				}
			}
			
			
			// The offset is scaled by |t|. For example, a contact point 4 units to the side with t
			// -0.5 moves the model 2 units toward it.
			Vector3 difference =  (curvedOrigin - origin) * Mathf.Abs(t);
			position += difference;
			
			Debug.DrawLine(transform.position, position, Color.cyan);
		}
		else if(Singleton<LevelManager>.Instance.Players.Count > 1 
		        && m_rulesMixin.HasStatusWithTag("finishingRace"))
		{
			Vector3 pushVec;
			//I am the main player
			if(gameObject == Singleton<LevelManager>.Instance.MainPlayer)
			pushVec = gameObject.transform.right * 1f;
			else
			pushVec = -gameObject.transform.right * 1f;

			position += pushVec;
		}
		
		
		
		//---adjust we're on the ground...
		
		
		Vector3 rayOriginA, rayOriginB;
		
		// Samples the ground ahead of and behind the model, 0.85 forward and 0.6 back, so the tilt
		// follows the slope under its length.
		rayOriginA = modelTransform.position + modelTransform.forward * 0.85f;
		rayOriginB = modelTransform.position - modelTransform.forward * 0.6f;
		
		int layerMask = ( 1 << LayerMask.NameToLayer("Ground") );
		float rayDistance = 10f;
		
		RaycastHit hitA, hitB;
		Vector3 down = -Vector3.up;
		float groundDistance = 100f;
		
		//send straight for down raycast toward ground where plane would be
		Physics.Raycast(rayOriginA + (-down * (rayDistance * 0.5f)), down, out hitA, rayDistance * 1.5f, layerMask);
		Physics.Raycast(rayOriginB + (-down * (rayDistance * 0.5f)), down, out hitB, rayDistance * 1.5f, layerMask);
		
		Vector3 averageNormal = Vector3.Slerp(hitA.normal, hitB.normal, 0.5f).normalized;
		// Height is measured from the rear sample only.
		groundDistance = rayOriginB.y - (hitB.point.y + GROUND_OFFSET);
		
		// some debug info
		Debug.DrawRay(hitA.point, hitA.normal * 5, Color.blue);
		Debug.DrawRay(hitB.point, hitB.normal * 5, Color.white);
		Debug.DrawRay(position, averageNormal * 5, Color.cyan);
		
		// In takeoff, in the air or during the start sequence, the model faces along the path and
		// is neither snapped to the ground nor tilted.
		if(m_rulesMixin.HasStatusWithTag("inTakeoff") || m_rulesMixin.HasStatusWithTag("inAir") || m_rulesMixin.HasStatusWithTag("inStartSequence"))
		{
			//orient rotation towards path heading
			Vector3 ignorePosition;
			float percentageAlongSpline;
			m_splinePathIndex = m_splinePath.GetClosestPointOnPath(gameObject.transform.position, m_splinePathIndex, out ignorePosition, out percentageAlongSpline);
			
			// Looks 1% further along the path to get the heading direction.
			Vector3 nextPathPosition = iTween.PointOnPath(m_splinePath.m_controlPoints, (percentageAlongSpline + 0.01f));
			Vector3 directionToNextPoint = nextPathPosition - ignorePosition;
			
			Debug.DrawLine(nextPathPosition, ignorePosition, Color.black);
			modelTransform.rotation = Quaternion.LookRotation(directionToNextPoint);
		}
		else
		{
			RaycastHit hit;
			// Casts back along the ground normal from 5 units above the offset position and places
			// the model GROUND_OFFSET above the hit.
			if (Physics.Raycast(position + (averageNormal * (rayDistance * 0.5f)), -averageNormal, out hit, rayDistance * 1.5f, layerMask))
			{
				position = hit.point + averageNormal * GROUND_OFFSET;
			}
			else
			{
				Debug.LogError("Why have we lost the ground?");
			}
			averageNormal = averageNormal.normalized;
			
			// we are doing this funky maths so we can linearise the rotation speed vs the angle difference.
			// the idea is move slowly for small differences and increasing speed for large differences. The range for speed is from one to a max 
			// value of 5 degrees per update. 4th power of a number lower than one decreases its values disproportionately nice when used as a percentage
			
			var differenceAngle = Vector3.Angle(modelTransform.up, averageNormal);
			// The turn rate grows with the angle and is capped at 5 degrees per update. For
			// example, 3° gives 0.6^4 + 1 ≈ 1.13, 5° gives 2, and 10° gives 17, capped to 5.
			var maxSpeed = Mathf.Min(5f, Mathf.Pow(differenceAngle*0.2f,4)+1);
			
			var updatedUpVector = Vector3.RotateTowards(modelTransform.up, averageNormal, maxSpeed * Mathf.Deg2Rad * 1, 0.0f);
			// Forward is rebuilt from the new up and the root's right axis, so the model keeps the
			// root's heading while pitching with the ground.
			var updatedForwardRotationVector = Vector3.Cross(updatedUpVector, -transform.right);
			
			differenceAngle = Vector3.Angle(modelTransform.forward, updatedForwardRotationVector);
			maxSpeed = Mathf.Min(5f, Mathf.Pow(differenceAngle*0.2f,4)+1);
			
			var updatedForwardVector = Vector3.RotateTowards(modelTransform.forward, updatedForwardRotationVector, maxSpeed * Mathf.Deg2Rad * 1, 0.0f);
			
			modelTransform.rotation = Quaternion.LookRotation(updatedForwardVector, updatedUpVector);
		}

		Debug.DrawRay(position, modelTransform.up * 5, Color.yellow);
		Debug.DrawRay(position, modelTransform.forward * 5, Color.yellow);
		
		// Grounded means the rear sample is within 0.15 of the hit point, once both offsets are
		// counted. Landing fires only on the change to grounded while moving forward.
		bool isGrounded = (groundDistance - GROUND_OFFSET < 0.1f)? true : false;
		if(isGrounded != m_isGrounded)
		{
			m_isGrounded = isGrounded;
			if(m_isGrounded && GetForwardSpeed(this) > 0)
			{
				m_entityController.OnLanding(null);
			}
		}

		modelTransform.position = position;

	}


	/// <summary>
	/// Intersects the plane with each segment of the spline's cached distance points. Of the hits
	/// recorded, it returns the one nearest the character.
	/// </summary>
	private Vector3? SplinePlaneContactPoint(Vector3 planePoint, Vector3 planeNormal, float distance, Spline spline)
	{
		// we need to offset the plane as plane instersection is infinite in scope and can catch hits on other parts of the spline 
		//  by offsetting the plane this loops back around to the start
		planePoint += (planeNormal * distance);
		
		Vector3? lineplaneintersectionresult = null;
		
		List<Vector3> potentialIntersections  = new List<Vector3>();
		
		List<Vector3> spineDistPoints = spline.GetCachedDistancePoints();
		for(int i=1; i<spineDistPoints.Count; i++)
		{
			Vector3 point1 = spineDistPoints[i-1];
			Vector3 point2 = spineDistPoints[i];
			Vector3 lineDir = point2 - point1;
			
			Debug.DrawLine(point1, point2);
			
			if(MathHelper.LinePlaneIntersection(out lineplaneintersectionresult, point1,lineDir, planeNormal, planePoint))
			{
				potentialIntersections.Add(lineplaneintersectionresult.Value);
			}
		}
		
		//pick closest
		if(potentialIntersections.Count > 0)
		{
			lineplaneintersectionresult = potentialIntersections[0];
			// Squared distances are enough for ranking. On ties the earlier hit stays.
			float lastDist = (potentialIntersections[0] - transform.position).sqrMagnitude;
			foreach (Vector3 item in potentialIntersections)
			{
				float thisDist = (item - transform.position).sqrMagnitude;
				if(thisDist < lastDist)
				{
					lastDist = thisDist;
					lineplaneintersectionresult = item;
				}
			}
		}

		return lineplaneintersectionresult;
    }

	/// <summary>
	/// On a change of spline, the old spline's full length is banked as travelled and the
	/// closest-point search restarts at index 0. Path following is then re-pointed at the new
	/// spline.
	/// </summary>
	public virtual void SetSplinePath(Spline spline)
	{
		if (m_splinePath != spline)
		{
			if (m_splinePath != null)
			{
				m_totalPreviousScenesDist += m_splinePath.PathLength;
			}
			m_splinePath = spline;
			m_splinePathIndex = 0;
			
			// No next node means the final scene. Characters other than the main player get a
			// speed set to finish on the ghost's time.
			if (m_sceneNode.m_next == null && Singleton<LevelManager>.Instance.MainPlayer != gameObject)
			{
				SetGhostFinishSpeed();
			}

			SetMovementBehaviour<MovementFollowPath>();
			GetMovementBehaviour<MovementFollowPath>().SetPathControlPoints(spline);
		}
	}

	/// <summary>
	/// For example, with the end at 1000, 800 travelled, a ghost score of 60 and a current time of
	/// 50, the result is 200 / 10 = 20. If the ghost time is within one frame or already past, the
	/// speed is left unchanged.
	/// </summary>
	private void SetGhostFinishSpeed()
	{
		//Ghost does not have any new scene to go - so we need to calculate the speed to reach target
		SceneNode node = m_sceneNode as SceneNode;
		if (node.m_next != null)
		{
			return;
		}
		
		EventNode endNode = node.GetGameplayEventByName("evnt_endMissionNode");
		float remainingDistance = endNode.dist - TotalDistanceTravelled;
		float curTime = Singleton<LevelManager>.Instance.MainPlayer.GetComponent<GameplayStatTracker>().GetTimeScore();
		float ghostTime = Singleton<GameManager>.Instance.SessionData.raceSetupData.ghostScore;
		float incomingTime = ghostTime - curTime;
		
		if (incomingTime > Time.deltaTime)
		{
			float newGhostFinishSpeed = remainingDistance / incomingTime;
			SetOverrideSpeed(this, newGhostFinishSpeed);
		}
	}

	/// <summary>
	/// On the last scene the character stops; otherwise it is attached to the next scene node.
	/// </summary>
	public virtual void ReachedEndOfPath()
	{
		if (m_sceneNode == null)
		{
			Debug.LogError ("Why is there not a valid scene node?");
		}

		if (m_sceneNode.m_next == null)
		{
			SetMovementBehaviour<MovementStop>();
		}
		else
		{
			m_sceneNode.m_next.AttachCharacter(this.gameObject);
		}
	}
	
	/// <summary>
	/// Lane 0 is the current lane. Positive and negative indices are walked outward until
	/// GetLaneData returns null, keeping the outermost lane of each side. For example, with lanes
	/// -2 to 2, early is lane 2 and late is lane -2.
	/// </summary>
	private void GetSplineData(out Spline current, out Spline early, out Spline late)
	{
		int index;
		current = early = late = null;
		
		// get our veryfirst curve
		index = 0;
		current = m_sceneNode.GetLaneData(index).splinePath;
		
		// get closest curve and most right curve,
		index = 1;
		while (m_sceneNode.GetLaneData(index) != null)
		{
			early = m_sceneNode.GetLaneData(index).splinePath;
			index ++;
		}
		
		// get most left curve
		index = -1;
		while(m_sceneNode.GetLaneData(index) != null)
		{
			late = m_sceneNode.GetLaneData(index).splinePath;
			index --;
		}
	}
	
	public void Jump(string context)
	{
		SetCurveMovementContext(context);
	}
	
	public void Turn(string context, float score)
	{
		SetCurveMovementContext(context);
	}

	/// <summary>
	/// Zeroing the timer restarts the blend from the current context toward the new one.
	/// </summary>
	public void SetCurveMovementContext(string context)
	{
		//make sure we restart easehelper
		m_curveBlendTimer = 0;
		m_curveBlendTimer = 0;
		m_desiredMovementContext = context;
	}

	/// <summary>
	/// For each context in the named list, builds an ease sequence timed to the moment the
	/// character reaches the calling event at its current speed. For example, 40 units at a speed
	/// of 20 gives 2 s.
	/// </summary>
	public void StartCurveMovementBehaviours(string curveBehaviourName, EventNode caller)
	{
		m_curveBlendTimer = 0;
		
		//--- determine where going to process...
		float causeEventDistanceFromNode = (m_sceneNode as SceneNode).GetGameplayEventNodeDistance(caller);
		
		CurveBehaviourList behaviorList = RulesManager.Instance().GetByName<CurveBehaviourList>(curveBehaviourName, true);
		List<string> contexts = behaviorList.GetContextList();
		
		for(int i=0;i<contexts.Count; i++)
		{
			string context = contexts[i];
			CurveBehaviour behaviour = null;
			List<CurveData> curveData = null;
			
			behaviorList.Execute(context, out behaviour, out curveData);
			
			float currentSpeed = GetForwardSpeed(this);
			float time = causeEventDistanceFromNode / currentSpeed;
			
			EaseHelper easeHelper = m_curveDeviationController.GetOffset(context);
		
			CreateEaseSequence(easeHelper, curveData, time);
		}
	}
	
	/// <summary>
	/// Spans are chained: each one runs from the previous magnitude to the new one over its share
	/// of the time. For example, entries (0.5, 0.25) and (0, 0.75) with time 2 give 0→0.5 over 0.5
	/// s, then 0.5→0 over 1.5 s.
	/// </summary>
	private void CreateEaseSequence(EaseHelper easeHelper, List<CurveData> curveDataList, float time)
	{
		easeHelper.Reset();
		float prev = 0;
		foreach(CurveData data in curveDataList)
		{
			easeHelper.AddSpan(prev, data.magnitudePercentage, data.timePercentage * time, data.easeType);
			prev = data.magnitudePercentage;
		}
	}
	
	/// <summary>
	/// Restarts every bound helper while keeping the context bindings.
	/// </summary>
	public void ResetCurveMovementBehaviour()
	{
		m_curveDeviationController.Reset();
	}
	#endregion
}
