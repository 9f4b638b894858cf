using UnityEngine;

/// <summary>
/// A start gate; opens when the race starts.
/// </summary>
public class GateOpenHelper : MonoBehaviour
{
	public string m_openAnimation = "gate_open";

	public void TriggerGate()
	{
		Animation gateAnimation = GetComponent<Animation>();
		if (gateAnimation != null)
		{
			gateAnimation.Play(m_openAnimation);
		}
	}
}
