/*
 * Tracks the last awoken icon in a static field and hides it at once. Static Show and Hide then
 * toggle it, and both do nothing before any Awake.
 */
using UnityEngine;

public class LoadingIcon : MonoBehaviour
{
	private static GameObject instance;

	private void Awake()
	{
		instance = gameObject;
		Hide();
	}

	public static void Show()
	{
		if(instance != null)
		{
			instance.SetActive(true);
		}
	}

	public static void Hide()
	{
		if(instance != null)
		{
			instance.SetActive(false);
		}
	}
}
