/*
 * Sets up and drives an entity's movement according to the movement type in its object definition:
 * on initialize it finds or adds either a Rigidbody or a CharacterController and builds a pool
 * holding one instance of each movement behaviour type, and on each reuse it reloads speed,
 * gravity, distance and rotation-lock values and resets per-use state. Move sends a velocity to
 * whichever of the two physics components was chosen, and SetMovementBehaviour switches the active
 * pooled behaviour, running exit on the old one before enter on the new one. The static
 * GetForwardSpeed combines an override, the SpeedModel found on the same object or the constant
 * speed, and rules modifiers into one speed. The ground and ceiling hooks run from Update only
 * when their flags are set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

public class CommonMovementController : EntityComponent
{
    public int m_currentLaneID;

    public CommonSceneNode m_sceneNode;
    /// <summary>
    /// Node recorded by the last SceneNodeSet call; only its m_index is compared, so a different
    /// node object with the same index raises no change event.
    /// </summary>
    protected CommonSceneNode m_lastUpdateSceneNode;
    /// <summary>
    /// Copied from the definition in OnInitialize; it decides which of m_rigidbody or
    /// m_characterController gets set there and which one Move uses, leaving the other null.
    /// </summary>
    protected Rules.MovementType m_movementType;
    protected Rigidbody m_rigidbody;
    protected CharacterController m_characterController;
    protected bool m_isGrounded;
    protected bool m_hitCeiling;
    protected float m_totalDistanceTravelled;
    protected MovementBehaviour m_currentMovementBehaviour;

    // -- Parameters

    public float m_gravity = 0.9f;
    public float m_constantForwardSpeed = 1.0f;
    public float m_accelerationFactor = 1.0f;
    protected Vector3 m_originPosition = Vector3.zero;
    protected Vector3 m_lastPosition = Vector3.zero;
    protected Vector3 m_initialPosition = Vector3.zero;
    /// <summary>
    /// Loaded from the definition on reuse, where -1 or infinity both mean no distance limit.
    /// </summary>
    protected float m_maxDistance = float.PositiveInfinity;
    protected float m_maxDistanceSqr = float.PositiveInfinity;

    protected string m_currentMovementBehaviourName = string.Empty;
    /// <summary>
    /// Holds one behaviour instance per type, created once in OnInitialize and handed out again by
    /// GetMovementBehaviour; it is emptied in OnDestory.
    /// </summary>
    protected Dictionary<Type, MovementBehaviour> m_movementBehavioursByType = new Dictionary<Type, MovementBehaviour>();
    protected bool m_lockXRotation = false;
    protected bool m_lockYRotation = false;
    protected bool m_lockZRotation = false;
    private SpeedModel m_speedModel;
    /// <summary>
    /// Any nonzero value makes GetForwardSpeed return it directly, skipping the model, the
    /// modifiers and the acceleration factor; reuse resets it to zero.
    /// </summary>
    public float OverrideSpeed;
    public Vector3 m_desiredPosition = Vector3.zero;
    public Vector3 m_jumpTrajectory = Vector3.zero;

    protected float m_turningThreshold = 5.0f;
    public Vector3 m_gravityDirection = -Vector3.up;

    public void DisableMovementController() { this.enabled = false; }

    public void EnableMovementController() { this.enabled = true; }

    protected bool m_groundRaycastEnabled = false;
    protected bool m_ceilingRaycastEnabled = false;
    protected int m_groundRaycastIntervalCounter = 0;
    protected int m_ceilingRaycastIntervalCounter = 0;
    protected int m_raycastIntervals = 3;

    protected float m_groundDetectionThreshold = 0.5f;
    protected float m_ceilingDetectionThreshold = 0.2f;
    protected Vector3? m_groundCast;
    protected Vector3? m_ceilingCast;
    protected Collider m_groundCollider;

    protected PlatformCollider m_platformCollider;
    
    public SpeedModel SpeedModel { get { return m_speedModel; } }

    public float TotalDistanceTravelled { get { return m_totalDistanceTravelled; } set { m_totalDistanceTravelled = value; } }
    public bool IsGrounded { get { return m_isGrounded; } }

    public Dictionary<Type, MovementBehaviour> MovementBehavioursByType { get { return m_movementBehavioursByType; } }

    protected override void entityEvent_OnInitialize(Hashtable data)
    {
        base.entityEvent_OnInitialize(data);
        m_movementType = m_objectDefinition.movementType;

        switch (m_movementType)
        {
            case Rules.MovementType.RIGIDBODY:
                m_rigidbody = gameObject.GetComponent<Rigidbody>();
                if (m_rigidbody == null)
                {
                    m_rigidbody = gameObject.AddComponent<Rigidbody>();
                }
                
                // With Unity gravity off and the body non-kinematic, only the velocity that Move
                // assigns drives the body, and interpolation smooths its rendered position between
                // physics steps.
                m_rigidbody.useGravity = false;
                m_rigidbody.isKinematic = false;
                m_rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
                break;
            case Rules.MovementType.CHARACTER_CONTROLLER:
                m_characterController = gameObject.GetComponent<CharacterController>();
                if (m_characterController == null)
                {
                    m_characterController = gameObject.AddComponent<CharacterController>();
                }

                // Zeroed first, so a definition without a CharacterControllerCollider leaves a
                // zero-size controller instead of Unity's default shape.
                m_characterController.center = Vector3.zero;
                m_characterController.radius = 0.0f;
                m_characterController.height = 0.0f;

                Rules.CharacterControllerCollider characterControllerCollider = m_objectDefinition.collider as Rules.CharacterControllerCollider;
                if (characterControllerCollider != null)
                {
                    m_characterController.isTrigger = characterControllerCollider.isTrigger;
                    // The center is stored in the definition as a string and parsed into a Vector3
                    // here.
                    m_characterController.center = Utilities.StringParseHelper.ParseVector3(characterControllerCollider.center);
                    m_characterController.radius = characterControllerCollider.radius;
                    m_characterController.height = characterControllerCollider.height;
                }

                break;
        }

        // Can be null; GetForwardSpeed then falls back to m_constantForwardSpeed.
        m_speedModel = GetComponent<SpeedModel>();

        //Build movement behaviour pool
        Dictionary<Type, ConstructorInfo> movementBehaviourTypeConstructors = MovementBehaviour.MovementBehaviourTypes.GetConstructorByTypes();
        foreach (var pair in movementBehaviourTypeConstructors)
        {
            // Each constructor is invoked with no arguments; Dictionary.Add throws on a key that
            // is already present, so this pool can be built only once per component.
            m_movementBehavioursByType.Add(pair.Key, pair.Value.Invoke(new object[] { }) as MovementBehaviour);
        }
    }

    protected override void entityEvent_OnReuse(Hashtable data)
    {
        base.entityEvent_OnReuse(data);
        m_groundRaycastEnabled = m_objectDefinition.groundCheck;

        // The definition's weight becomes m_gravity.
        m_gravity = m_objectDefinition.weight;
        m_constantForwardSpeed = m_objectDefinition.speed;
        m_maxDistance = m_objectDefinition.distance;
        // For -1 or infinity, m_maxDistanceSqr is infinity. Otherwise a
        // distance of 20 gives 400.
        m_maxDistanceSqr = float.PositiveInfinity;
        if (m_maxDistance != -1.0f && m_maxDistance != float.PositiveInfinity)
        {
            m_maxDistanceSqr = m_maxDistance * m_maxDistance;
        }

        m_lockXRotation = m_objectDefinition.lockXRotation;
        m_lockYRotation = m_objectDefinition.lockYRotation;
        m_lockZRotation = m_objectDefinition.lockZRotation;

        //Reset state and parameters
        m_lastPosition = Vector3.zero;
        // Captures wherever the object stands at the moment the reuse event runs.
        m_initialPosition = gameObject.transform.position;
        m_originPosition = Vector3.zero;
        m_isGrounded = false;
        OverrideSpeed = 0.0f;
    }

    /// <summary>
    /// Update is called once per frame.
    /// </summary>
    public virtual void Update()
    {
        if (m_groundRaycastEnabled)
        {
            GroundRaycastUpdate();
        }

        if (m_ceilingRaycastEnabled)
        {
            CeilingRaycastUpdate();
        }
    }

    /// <summary>
    /// Handle the ground raycast update.
    /// </summary>
    protected virtual void GroundRaycastUpdate()
    {
    }

    protected virtual void CeilingRaycastUpdate()
    {
        
    }

    /// <summary>
    /// Handle moving the character.
    /// </summary>
    protected virtual void Move(Vector3 velocity)
    {
        // A CharacterController takes a displacement, so the velocity is scaled by the frame time,
        // while a Rigidbody takes the velocity itself and the physics step integrates it; any
        // other movement type does nothing.
        switch (m_movementType)
        {
            case Rules.MovementType.CHARACTER_CONTROLLER:
                m_characterController.Move(velocity * Time.deltaTime);
                break;
            case Rules.MovementType.RIGIDBODY:
                m_rigidbody.velocity = velocity;
                break;
        }
    }

    /// <summary>
    /// Scene node has been set.  Handle updating game state if needed.
    /// </summary>
    public virtual void SceneNodeSet()
    {
        if (m_sceneNode != null)
        {
            // Fires OnChangeSceneNode the first time a node is set and whenever the index differs
            // from the last one seen.
            if (m_lastUpdateSceneNode == null || m_sceneNode.m_index != m_lastUpdateSceneNode.m_index)
            {
                Hashtable data = new Hashtable();
                data.Add("sceneNode", m_sceneNode);

                m_entityController.OnChangeSceneNode(data);
            }

            m_lastUpdateSceneNode = m_sceneNode;
        }    
    }

    public virtual void SetMovementBehaviour<T>() where T : MovementBehaviour
    {
        // If T has no entry in the pool, the lookup gives null and the setter returns, leaving the
        // current behaviour active.
        SetMovementBehaviour(GetMovementBehaviour<T>() as MovementBehaviour);
    }

    public virtual void SetMovementBehaviour(MovementBehaviour newBehaviour)
    {
        if (newBehaviour == null)
        {
            return;
        }
        
        // The comparison is by reference, so setting the behaviour that is already active does not
        // rerun its exit and enter calls.
        if (m_currentMovementBehaviour != newBehaviour)
        {
            if (m_currentMovementBehaviour != null)
            {
                // The old behaviour exits before the fields change, and the new one enters only
                // after it is stored as current and its type name is recorded.
                m_currentMovementBehaviour.OnExitBehaviour();
            }

            m_currentMovementBehaviour = newBehaviour;
            m_currentMovementBehaviourName = newBehaviour.GetType().ToString();

            m_currentMovementBehaviour.OnEnterBehaviour(this);
        }
    }

    public virtual T GetMovementBehaviour<T>() where T : MovementBehaviour
    {
        MovementBehaviour movementBehaviour = null;
        // The lookup uses the exact type as the key, so asking for a base type of a pooled
        // behaviour finds nothing, and a miss leaves null.
        m_movementBehavioursByType.TryGetValue(typeof(T), out movementBehaviour);

        return movementBehaviour as T;
    }

    public virtual bool IsCurrentMovementBehaviour<T>()
    {
        // The check compares exact types, so a behaviour derived from T gives false.
        return m_currentMovementBehaviour.GetType() == typeof(T);
    }

    /// <summary>
    /// Handle cleanup of the component.
    /// </summary>
    public virtual void OnDestory()
    {
        foreach (MovementBehaviour behaviour in m_movementBehavioursByType.Values)
        {
            behaviour.CleanUp();
        }

        m_movementBehavioursByType.Clear();
    }

    /// <summary>
    /// Get forward speed from the movement controller.
    /// </summary>
    /// <param name="controller"></param>
    /// <returns></returns>
    public static float GetForwardSpeed(CommonMovementController controller)
    {
        // A negative override is also returned unchanged, because only zero falls through to the
        // computed speed.
        if (controller.OverrideSpeed != 0.0f)
        {
            return controller.OverrideSpeed;
        }

        float speed = controller.m_constantForwardSpeed;
        if (controller.SpeedModel != null)
        {
            speed = controller.SpeedModel.GetCurrentSpeed();
        }

        // Flat and percentage speed modifiers come from the rules mixin attached to this entity's
        // game object.
        Rules.RulesMixin rulesMixin = RulesSystemCallbacks.Instance.GetRulesMixin(controller.gameObject);
        float flatSpeed = rulesMixin.GetModifier(Rules.ModifierType.Speed);
        float percentSpeed = rulesMixin.GetModifier(Rules.ModifierType.SpeedPercent);

        // Example: a base speed of 10, a flat modifier of 2 and a percentage of 50 give 12 + 6 =
        // 18; a percentage of -200 gives 12 - 24 = -12, which is clamped to 0.
        float appliedSpeed = speed + flatSpeed;
        appliedSpeed = appliedSpeed + appliedSpeed * (percentSpeed * 0.01f);

        if (appliedSpeed < 0)
        {
            appliedSpeed = 0.0f;
        }

        // The acceleration factor is applied after the clamp, so with a factor of 1.5 the 18 above
        // becomes 27.
        appliedSpeed *= controller.m_accelerationFactor;
        return appliedSpeed;
    }

    /// <summary>
    /// Override the forward speed of the entity.
    /// </summary>
    /// <param name="controller"></param>
    /// <param name="overrideValue"></param>
    public static void SetOverrideSpeed(CommonMovementController controller, float overrideValue)
    {
        controller.OverrideSpeed = overrideValue;
    }
}
