using UnityEngine;

/// <summary>
/// The main player's touch input: registers the race's touch actions with the
/// EasyTouchInputReceiver and turns them into the player's EntityController events, which its
/// statuses' rules answer. A swipe steers into a turn: its finger stays in the turn, so its lift
/// is no release; the next touch's is. Disabled (on pause) it ignores input.
/// </summary>
public class GameplayInputHandler : MonoBehaviour
{
	private EntityController m_entityController;
	private bool m_steering = false;

	void Start()
	{
		m_entityController = GetComponent<EntityController>();

		EasyTouchInputReceiver receiver = EasyTouchInputReceiver.Instance;
		receiver.Initialize();
		receiver.EnableEasyTouch();
		receiver.GameplayActions[(int)ControlEvents.TOUCH_START] = delegate(object data, Gesture gesture) { OnAction(GameplayAction.TapForStart); OnAction(GameplayAction.TapForAction); };
		receiver.GameplayActions[(int)ControlEvents.TOUCH_LEFT] = delegate(object data, Gesture gesture) { OnAction(GameplayAction.TapForActionLeft); };
		receiver.GameplayActions[(int)ControlEvents.TOUCH_RIGHT] = delegate(object data, Gesture gesture) { OnAction(GameplayAction.TapForActionRight); };
		receiver.GameplayActions[(int)ControlEvents.SWIPE_LEFT] = delegate(object data, Gesture gesture) { m_steering = true; OnAction(GameplayAction.TapForActionLeft); };
		receiver.GameplayActions[(int)ControlEvents.SWIPE_RIGHT] = delegate(object data, Gesture gesture) { m_steering = true; OnAction(GameplayAction.TapForActionRight); };
		receiver.GameplayActions[(int)ControlEvents.TOUCH_UP] = delegate(object data, Gesture gesture)
		{
			if (!m_steering)
			{
				OnAction(GameplayAction.ReleaseForAction);
			}
			m_steering = false;
		};
	}

	private void OnAction(GameplayAction action)
	{
		if (!enabled || m_entityController == null)
			return;

		switch (action)
		{
			case GameplayAction.TapForStart:
				m_entityController.OnEvent(m_entityController.OnTapForStart, null);
				break;
			case GameplayAction.TapForAction:
				m_entityController.OnEvent(m_entityController.OnTapForAction, null);
				break;
			case GameplayAction.TapForActionLeft:
				m_entityController.OnEvent(m_entityController.OnTapForActionLeft, null);
				break;
			case GameplayAction.TapForActionRight:
				m_entityController.OnEvent(m_entityController.OnTapForActionRight, null);
				break;
			case GameplayAction.ReleaseForAction:
				m_entityController.OnEvent(m_entityController.OnReleaseForAction, null);
				break;
		}
	}
}
