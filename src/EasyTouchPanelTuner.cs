using UnityEngine;

/// <summary>
/// No behaviour: both Unity callbacks are empty.
/// </summary>
public class EasyTouchPanelTuner : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
