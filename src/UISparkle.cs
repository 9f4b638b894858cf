using UnityEngine;

[AddComponentMenu("Zalbenia/NGUI Helper/Sparkle")]
public class UISparkle : MonoBehaviour
{
	public delegate void OnUISparkleDelegate(bool show);

		
	//Manages the lifecycle for the UI element.
	public GameObject mUIElement;

	public void Start() {
		var sparkleManager = (ISparkleManager)Singleton<GameManager>.Instance.FindInterface("ISparkleManager");
		//Trigger state for sparkle
		if (sparkleManager.SparkleTest(name)) {
			Sparkle(true);
		}

		sparkleManager.RegisterUISparkleDelegate(name, Sparkle);
	}

	public void OnDestroy() {
		var sparkleManager = (ISparkleManager)Singleton<GameManager>.Instance.FindInterface("ISparkleManager");
		if (sparkleManager != null) {
			// Must use the same name and method as the registration for the manager to drop it.
			sparkleManager.DeregisterUISparkleDelegate(name, Sparkle);
		}
	}
	

	//UISparkle has 2 states either on, or off.
	public void Sparkle(bool show) {
		if (mUIElement) {
			mUIElement.SetActive(show);
		} else {
			// Without an element, only logs.
			Debug.Log("Sparkle " + (show?"show ":"hide ") + name);
		}
	}
}
