/*
 * Writes bronze, silver and gold medal counts into three labels. With m_autoPopulate set, Start
 * fills them from the completed medal counts reported by GameLogicFunctions.
 */
using UnityEngine;

public class MedalCountModule : ModuleContext {
	public bool m_autoPopulate = false;
	public void Start() {
		if(m_autoPopulate) {
			AutoPopulate();
		}
	}
	public void AutoPopulate() {
		int bronzed, silvered, golded;
		GameLogicFunctions.GetCompletedMedalCounts(out bronzed, out silvered, out golded);
		SetBronzeCount(bronzed);
		SetSilverCount(silvered);
		SetGoldCount(golded);
	}
	public void SetBronzeCount(int count) {
    	// Each setter expects its counter label to exist. For example, SetGoldCount(3) sets
    	// GOLD_COUNTER to "3".
    	var ms = GetElement<UILabel>("BRONZE_COUNTER");
		ms.text = count.ToString();
	}
	
	public void SetSilverCount(int count) {
    	var ms = GetElement<UILabel>("SILVER_COUNTER");
		ms.text = count.ToString();
	}
	
	public void SetGoldCount(int count) {
    	var ms = GetElement<UILabel>("GOLD_COUNTER");
		ms.text = count.ToString();
	}
}
