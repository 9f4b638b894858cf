using Rules;
using UnityEngine;

//! RulesEventButton that manages the type of event to FireRule to attach to the
//! ScreenContext object that is present in the scene
public class RulesEventScreenContextButton : RulesEventButton 
{ 
    /// <summary>
    /// Relies on exactly one ScreenContext in the scene; with none, the cast yields null and the
    /// next line throws.
    /// </summary>
    public void OnEnable()
	{ 
		ScreenContext screenContext = (ScreenContext)FindObjectOfType(typeof(ScreenContext));
		m_targetRulesHandle = screenContext.GetComponent<RulesHandle>();
    }
}
