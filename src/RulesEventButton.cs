/*
 * Start registers with NGUI's UIEventListener, so a click fires m_eventName on the target
 * RulesHandle, passing this object and the handle's object.
 */
using UnityEngine;
using Rules;

public class RulesEventButton : MonoBehaviour
{
	public RulesHandle m_targetRulesHandle = null;
			
	public string m_eventName = string.Empty;


	public virtual void Start() {
		UIEventListener.Get(this.gameObject).onClick += ButtonPress;
	}

	
	public void ButtonPress(GameObject go) {
		if (m_targetRulesHandle != null && !string.IsNullOrEmpty(m_eventName)) {
			m_targetRulesHandle.FireEvent(m_eventName, gameObject, m_targetRulesHandle.gameObject);
		}
	}

}
