/*
 * Forwards EasyTouch gesture events to gameplay code through a table of callbacks indexed by
 * ControlEvents. OnEnable subscribes handlers to EasyTouch's static events. Each handler picks a
 * control event (and, for taps and touch starts, a screen half) and passes it to
 * ProcessControlEvent, which calls the matching slot only while input is enabled. Input can be
 * switched off or on at once or after a number of frames, and the latest delayed request wins.
 * Initialize hooks scene transitions so every slot is cleared before a new scene, and
 * EnableEasyTouch builds the EasyTouch object once.
 */
using System.Collections;
using UnityEngine;

public class EasyTouchInputReceiver : Singleton<EasyTouchInputReceiver>
{
	public enum InputType
	{
		NORMAL,
	}

	public delegate void GameplayAction(object data, Gesture gesture);
	/// <summary>
	/// Sized by ControlEvents.NUM so each control event value indexes its own slot; a null slot
	/// means that event is ignored.
	/// </summary>
	public GameplayAction[] GameplayActions = new GameplayAction[(int)ControlEvents.NUM];
	GameObject m_easyTouch; // a reference to a real scene object so we can delete the whole shebang manually (when destroyed)
	private bool enabled = true;
	/// <summary>
	/// Counts the delayed changes: each counts down its own frames, and only the latest request
	/// applies its state.
	/// </summary>
	int m_requestId = 0;

	/// <summary>
	/// A frameDelay of 0 applies at once; any other value starts a coroutine that applies it later.
	/// An immediate change does not advance m_requestId, so a delayed request that is still pending
	/// will still set its state when it finishes.
	/// </summary>
	public void DisableInput(int frameDelay = 0) {
		if (frameDelay == 0) {
			enabled = false;
		} else {
			StartCoroutine(DelayedChangeInputStatus(frameDelay, false));
		}
	}
	
	/// <summary>
	/// The inputType argument is not read; this behaves the same as DisableInput(0).
	/// </summary>
	public void DisableInput(InputType inputType) {
		DisableInput();
	}

	/// <summary>
	/// The inputType argument is not read; this behaves the same as EnableInput(0).
	/// </summary>
	public void EnableInput(InputType inputType) {
		EnableInput();
	}

	public void EnableInput(int frameDelay = 0) {
		if (frameDelay == 0) {
			enabled = true;
		} else {
			StartCoroutine(DelayedChangeInputStatus(frameDelay, true));
		}
	}

	/// <summary>
	/// Example: DisableInput(2) takes request 1, then EnableInput(5) takes request 2; after two
	/// frames request 1 sees m_requestId is 2 and changes nothing, and after five frames input is
	/// enabled.
	/// </summary>
	public IEnumerator DelayedChangeInputStatus(int frameDelay, bool status) {
		int request = ++m_requestId;
		while (frameDelay > 0) {
			frameDelay--;
			// Each loop pass waits for one end of frame, so a frameDelay of 3 applies after three
			// frames.
			yield return new WaitForEndOfFrame();
		}
		if (request == m_requestId) {
			enabled = status;
		}
		yield return null;
	}

	public void Initialize()
	{
		Singleton<GameManager>.Instance.OnPreTransitionScene += new GameManager.TransitionSceneEventHandler(transitionSceneEvent_OnPreTransitionScene);
	}

	void transitionSceneEvent_OnPreTransitionScene() {
		// Replacing the array drops every handler registered during the previous scene, so
		// gameplay code has to register its actions again.
		GameplayActions = null;
		GameplayActions = new GameplayAction[(int)ControlEvents.NUM];
	}

	void OnEnable()
	{
		EasyTouch.On_SimpleTap += On_SimpleTap;
		EasyTouch.On_Swipe += On_Swipe;
		EasyTouch.On_SwipeEnd += On_SwipeEnd;
		EasyTouch.On_TouchDown += On_TouchDown;
		EasyTouch.On_TouchUp += On_TouchUp;
		EasyTouch.On_TouchStart += On_TouchStart;
		EasyTouch.On_LongTapEnd += On_LongTouchUp;
		EasyTouch.On_Drag += On_Drag;
		EasyTouch.On_DragEnd += On_DragEnd;
		EasyTouch.On_PinchIn += On_PinchIn;
		EasyTouch.On_PinchOut += On_PinchOut;
		EasyTouch.On_PinchEnd += On_PinchEnd;
		EasyTouch.On_Twist += On_Twist;
		EasyTouch.On_TwistEnd += On_TwistEnd;
		
		// Two-finger events go to the same handlers, so callbacks receive the same control events
		// and must use the gesture to tell them apart.
		EasyTouch.On_TouchDown2Fingers += On_TouchDown;
		EasyTouch.On_TouchUp2Fingers += On_TouchUp;
		EasyTouch.On_Swipe2Fingers += On_Swipe;
		EasyTouch.On_SwipeEnd2Fingers += On_SwipeEnd;
		EasyTouch.On_SimpleTap2Fingers += On_SimpleTap;
	}

	void OnDisable()
	{
		UnsubscribeEvent();
	}

	void OnDestroy()
	{
		// Removing a handler that is not subscribed leaves a C# event unchanged, so running this
		// from both OnDisable and OnDestroy does no harm.
		UnsubscribeEvent();
	}

	void UnsubscribeEvent()
	{  
		// Removes every handler subscribed in OnEnable.
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_SwipeEnd -= On_SwipeEnd;
		EasyTouch.On_Swipe -= On_Swipe;
		EasyTouch.On_SimpleTap -= On_SimpleTap;
		EasyTouch.On_TouchDown -= On_TouchDown;
		EasyTouch.On_TouchUp -= On_TouchUp;
		EasyTouch.On_LongTapEnd -= On_LongTouchUp;
		EasyTouch.On_Drag -= On_Drag;
		EasyTouch.On_DragEnd -= On_DragEnd;
		EasyTouch.On_PinchIn -= On_PinchIn;
		EasyTouch.On_PinchOut -= On_PinchOut;
		EasyTouch.On_PinchEnd -= On_PinchEnd;
		EasyTouch.On_Twist -= On_Twist;
		EasyTouch.On_TwistEnd -= On_TwistEnd;
		
		EasyTouch.On_TouchDown2Fingers -= On_TouchDown;
		EasyTouch.On_TouchUp2Fingers -= On_TouchUp;
		EasyTouch.On_Swipe2Fingers -= On_Swipe;
		EasyTouch.On_SwipeEnd2Fingers -= On_SwipeEnd;
		EasyTouch.On_SimpleTap2Fingers -= On_SimpleTap;
	}

	void Start()
	{
	}

	/// <summary>
	/// Returns the new EasyTouch only when m_easyTouch is null; any later call returns null. Once
	/// that object is destroyed, Unity's null comparison makes m_easyTouch compare as null, so it
	/// is built again.
	/// </summary>
	public EasyTouch EnableEasyTouch(Camera nguiCam = null, Camera autoSelectCam = null)
	{
		// if the EasyTouch singleton is null, we need to instantiate it
		if (m_easyTouch == null) {
			// create a new EasyTouch game object
			GameObject EasyTouchObj = new GameObject("EasyTouch");
			
			// add an instance of the EasyTouch script to it
			EasyTouch EasyTouch = EasyTouchObj.AddComponent<EasyTouch>();
			
			// set up the easy Touch controls
			EasyTouch.autoSelect = true;
			// Mask with only the EasyTouch layer bit set, so picking considers only objects on
			// that layer.
			EasyTouch.pickableLayers = 1 << LayerMask.NameToLayer("EasyTouch");
			EasyTouch.longTapTime = 0.5f;
			EasyTouch.enabledNGuiMode = true;
			if (nguiCam == null) {
				// With no camera passed in, the Camera on the first UICamera found is used; if
				// none is found, an error is logged and no NGUI camera is added.
				UICamera nguiUICam = (UICamera)FindObjectOfType(typeof(UICamera));
				if(nguiUICam != null) {
					Camera nguiCamera = nguiUICam.gameObject.GetComponent<Camera>();
					if (nguiCamera) {
						EasyTouch.nGUICameras.Add(nguiCamera);
					} else {
						Debug.LogError("nguiCamera is null!!");			
					}
				} else {
					Debug.LogError("nguiUICamera is null!!");
				}
			} else {
				EasyTouch.nGUICameras.Add(nguiCam);
			}
			if (autoSelectCam != null ) {
				EasyTouch.easyTouchCamera = autoSelectCam;
			}
			EasyTouch.nGUILayers = 1 << LayerMask.NameToLayer("Default");
			m_easyTouch = EasyTouchObj;

			// return the EasyTouch class to the scene, so it can add controls
			return EasyTouch;
		} else {
			return null;
		}

	}	
	
	void On_Swipe(Gesture gesture)
	{
		ProcessControlEvent(ControlEvents.SWIPE, null, gesture);
	}

	void On_SwipeEnd(Gesture gesture)
	{
		if (!enabled) return;
		
		// Any swipe value outside the five listed stays NONE and nothing is sent.
		ControlEvents ceType = ControlEvents.NONE;
		switch (gesture.swipe) {
		case EasyTouch.SwipeType.Up:
			ceType = ControlEvents.SWIPE_UP;
			break;
		case EasyTouch.SwipeType.Down:
			ceType = ControlEvents.SWIPE_DOWN;
			break;
		case EasyTouch.SwipeType.Left:
			ceType = ControlEvents.SWIPE_LEFT;
			break;
		case EasyTouch.SwipeType.Right:
			ceType = ControlEvents.SWIPE_RIGHT;
			break;
		case EasyTouch.SwipeType.Other:
			ceType = ControlEvents.SWIPE_OTHER;
			break;
		default:
			break;			
		}
		
		if (ceType != ControlEvents.NONE) {
			ProcessControlEvent(ceType, null, gesture);
		}
	}


	void On_SimpleTap(Gesture gesture)
	{
		// Example: on a 1080-wide screen, x = 700 sends TAP_RIGHT then TAP_ANYWHERE; x = 540
		// exactly sends only TAP_ANYWHERE.
		if (gesture.position.x > Screen.width * 0.5f) {
			ProcessControlEvent(ControlEvents.TAP_RIGHT, gesture.position, gesture);
		} else if (gesture.position.x < Screen.width * 0.5f) {
			ProcessControlEvent(ControlEvents.TAP_LEFT, gesture.position, gesture);
		}
		ProcessControlEvent(ControlEvents.TAP_ANYWHERE, gesture.position, gesture);
	}

	void On_TouchStart(Gesture gesture)
	{
		if (gesture.position.x > Screen.width * 0.5f) {
			ProcessControlEvent(ControlEvents.TOUCH_RIGHT, gesture.position, gesture);	
		} else if (gesture.position.x < Screen.width * 0.5f) {
			ProcessControlEvent(ControlEvents.TOUCH_LEFT, gesture.position, gesture);	
		}
		ProcessControlEvent(ControlEvents.TOUCH_START, gesture.position, gesture);
	}
	
	void On_TouchDown(Gesture gesture)
	{
		ProcessControlEvent(ControlEvents.TOUCH_DOWN, gesture.position, gesture);
	}
	
	void On_TouchUp(Gesture gesture)
	{
		ProcessControlEvent(ControlEvents.TOUCH_UP, gesture.position, gesture);
	}
	
	void On_LongTouchUp(Gesture gesture)
	{
		ProcessControlEvent(ControlEvents.TOUCH_LONG_UP, gesture.position, gesture);
	}

	void On_Drag(Gesture gesture)
	{
		ProcessControlEvent(ControlEvents.DRAG, gesture.position, gesture);
	}
	
	void On_DragEnd(Gesture gesture)
	{
		ProcessControlEvent(ControlEvents.DRAG_END, null, gesture);
	}

	void On_PinchIn(Gesture gesture)
	{
		ProcessControlEvent(ControlEvents.PINCH_IN, gesture.position, gesture);
	}

	void On_PinchOut(Gesture gesture)
	{
		ProcessControlEvent(ControlEvents.PINCH_OUT, gesture.position, gesture);
	}

	void On_PinchEnd(Gesture gesture)
	{
		ProcessControlEvent(ControlEvents.PINCH_END, null, gesture);
	}
	
	void On_Twist(Gesture gesture)
	{
		ProcessControlEvent(ControlEvents.TWIST, null, gesture);
	}
	
	void On_TwistEnd(Gesture gesture)
	{
		ProcessControlEvent(ControlEvents.TWIST_END, null, gesture);
	}

	void ProcessControlEvent(ControlEvents ce, object data, Gesture gesture)
	{
		// While disabled, events are dropped, not queued.
		if (!enabled) return;
		
		if (GameplayActions[(int)ce] != null) {
			GameplayActions[(int)ce](data, gesture);
		}
	}
}
