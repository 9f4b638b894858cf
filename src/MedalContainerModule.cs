/*
 * Maps medal indices to child elements for lookup and for marking a medal completed: 0 to 2 map to
 * MEDAL_0 through MEDAL_2, 3 maps to ULLR, and any other index gives null.
 */
using UnityEngine;

public class MedalContainerModule : ModuleContext {	
	public GameObject GetMedal(int index) {
		GameObject ret = null;
		switch(index) {
			case 0:
				ret = GetElement("MEDAL_0");
				break;				
			case 1:
				ret = GetElement("MEDAL_1");
				break;				
			case 2:
				ret = GetElement("MEDAL_2");
				break;
			case 3:
				ret = GetElement("ULLR");
				break;
			default:
				ret = null;
				break;
		}
		return ret;
	}
	
	public void SetMedalCompleted(int index) {
		GameObject medal = null;
		switch(index) {
			case 0:
				medal = GetElement("MEDAL_0");
				break;				
			case 1:
				medal = GetElement("MEDAL_1");
				break;				
			case 2:
				medal = GetElement("MEDAL_2");
				break;
			case 3:
				// ULLR is probed first, so a container without it simply ignores index 3.
				if(TryGetElement("ULLR") != null) {
					medal = GetElement("ULLR");
				}
				break;
			default:
				medal = null;
				break;
		}
		if(medal != null) {
			// Completion activates the medal object only when it carries a UISprite.
			var ms = medal.GetComponent<UISprite>();
			if(ms != null) {
				ms.gameObject.SetActive(true);
			}
		}
	}
}
