// Stands in for NGUI 2.x UIButton, UIButtonMessage, UIDragCamera and UIDragObject.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public GameObject tweenTarget;

	bool m_isEnabled = true;

	// A disabled button takes no touches: its collider is switched off with it.
	public bool isEnabled
	{
		get { return m_isEnabled; }
		set
		{
			m_isEnabled = value;
			Collider col = GetComponent<Collider>();
			if (col != null)
			{
				col.enabled = value;
			}
		}
	}

	void Awake()
	{
		if (tweenTarget == null)
		{
			tweenTarget = gameObject;
		}
	}
}

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName))
		{
			return;
		}
		GameObject receiver = (target != null) ? target : gameObject;
		receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIDragCamera : MonoBehaviour
{
}

public class UIDragObject : MonoBehaviour
{
}
