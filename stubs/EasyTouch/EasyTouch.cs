// Stands in for EasyTouch 3.x (Hedgehog Team): raises its gesture events for the touches and swipes it is given.
using System;
using System.Collections.Generic;
using UnityEngine;

public class EasyTouch : MonoBehaviour
{
	public enum SwipeType
	{
		None,
		Left,
		Right,
		Up,
		Down,
		Other,
	}

	public static event Action<Gesture> On_TouchStart;
	public static event Action<Gesture> On_TouchDown;
	public static event Action<Gesture> On_TouchUp;
	public static event Action<Gesture> On_SimpleTap;
	public static event Action<Gesture> On_LongTapEnd;
	public static event Action<Gesture> On_Swipe;
	public static event Action<Gesture> On_SwipeEnd;
	public static event Action<Gesture> On_Drag;
	public static event Action<Gesture> On_DragEnd;
	public static event Action<Gesture> On_PinchIn;
	public static event Action<Gesture> On_PinchOut;
	public static event Action<Gesture> On_PinchEnd;
	public static event Action<Gesture> On_Twist;
	public static event Action<Gesture> On_TwistEnd;
	public static event Action<Gesture> On_TouchDown2Fingers;
	public static event Action<Gesture> On_TouchUp2Fingers;
	public static event Action<Gesture> On_Swipe2Fingers;
	public static event Action<Gesture> On_SwipeEnd2Fingers;
	public static event Action<Gesture> On_SimpleTap2Fingers;

	public bool autoSelect;
	public LayerMask pickableLayers;
	public float longTapTime = 1f;
	public bool enabledNGuiMode;
	public List<Camera> nGUICameras = new List<Camera>();
	public Camera easyTouchCamera;
	public LayerMask nGUILayers;

	static EasyTouch s_instance;
	// The frames of the touch being played, one step a frame.
	static Queue<Action> s_steps = new Queue<Action>();

	void Awake()
	{
		s_instance = this;
	}

	void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
			s_steps.Clear();
		}
	}

	void Update()
	{
		if (s_steps.Count > 0)
		{
			s_steps.Dequeue()();
		}
	}

	public static Camera GetCamera()
	{
		if (s_instance != null && s_instance.easyTouchCamera != null)
		{
			return s_instance.easyTouchCamera;
		}
		return Camera.main;
	}

	// A quick tap at the screen's centre: down on one frame, lifted on the next.
	public static void Touch()
	{
		if (s_instance == null)
		{
			return;
		}
		Gesture g = new Gesture();
		g.position = new Vector2(Screen.width / 2, Screen.height / 2);
		s_steps.Enqueue(delegate
		{
			Raise(On_TouchStart, g);
			Raise(On_TouchDown, g);
		});
		s_steps.Enqueue(delegate
		{
			Raise(On_TouchUp, g);
			Raise(On_SimpleTap, g);
		});
	}

	// A finger put down at the screen's centre, moved a quarter of the screen's height in the direction, and lifted.
	public static void Swipe(SwipeType direction)
	{
		if (s_instance == null)
		{
			return;
		}
		Vector2 move = Vector2.zero;
		switch (direction)
		{
		case SwipeType.Left: move = new Vector2(-1f, 0f); break;
		case SwipeType.Right: move = new Vector2(1f, 0f); break;
		case SwipeType.Up: move = new Vector2(0f, 1f); break;
		case SwipeType.Down: move = new Vector2(0f, -1f); break;
		}
		move *= Screen.height * 0.25f;
		Gesture g = new Gesture();
		g.position = new Vector2(Screen.width / 2, Screen.height / 2);
		s_steps.Enqueue(delegate
		{
			Raise(On_TouchStart, g);
		});
		s_steps.Enqueue(delegate
		{
			g.deltaPosition = move;
			g.position += move;
			g.swipe = direction;
			Raise(On_Swipe, g);
		});
		s_steps.Enqueue(delegate
		{
			g.deltaPosition = Vector2.zero;
			Raise(On_SwipeEnd, g);
			Raise(On_TouchUp, g);
		});
	}

	static void Raise(Action<Gesture> handler, Gesture g)
	{
		g.deltaTime = Time.deltaTime;
		if (handler != null)
		{
			handler(g);
		}
	}
}
