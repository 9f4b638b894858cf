// Stands in for NGUI 2.x UICamera: the UI's input dispatch; a touch on an object sends it OnPress and OnClick.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	// A finger put down on the object and lifted again: what the UI camera sends the collider it hit.
	public static void Tap(GameObject go)
	{
		if (go == null || !go.activeInHierarchy || !AnyEnabled())
		{
			return;
		}
		Collider col = go.GetComponent<Collider>();
		UIButton button = go.GetComponent<UIButton>();
		if ((col != null && !col.enabled) || (button != null && !button.isEnabled))
		{
			return;
		}
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	static bool AnyEnabled()
	{
		foreach (UICamera cam in FindObjectsOfType(typeof(UICamera)))
		{
			if (cam.enabled)
			{
				return true;
			}
		}
		return false;
	}
}
