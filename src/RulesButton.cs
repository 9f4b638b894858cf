/*
 * Fires a rules event on a named rules object's rule list when the chosen pointer interaction
 * happens on this object. Awake looks up the rules object by name and takes the RulesHandle from
 * this GameObject.
 */
using UnityEngine;

using TalviNia;

using Rules;

[RequireComponent(typeof(RulesHandle))]
public class RulesButton : MonoBehaviour  {

	public enum Trigger { 
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
	}


	public Trigger trigger = Trigger.OnClick;

	public string rulesObjectName;

	private Rules.ObjectDesc rulesObject;
	
	private RulesHandle rulesHandle;

	
	public void Awake() {		
		SetRulesObjectName(rulesObjectName);

		if (rulesHandle == null) {
			rulesHandle = gameObject.GetComponent<RulesHandle>();
		}
	}

	/// <summary>
	/// Can be called later to point at another rules object, but it leaves rulesObjectName
	/// unchanged.
	/// </summary>
	public void SetRulesObjectName(string rulesObjectName) {
		rulesObject = Rules.RulesManager.instance.GetByName<Rules.ObjectDesc>(rulesObjectName);
	}
	
	private void OnHover(bool isOver) {
		if (enabled) {
			// Both hover directions fire the same "button_hover" event, and trigger picks which
			// direction counts.
			if ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut)) {
				rulesHandle.FireEventOnRuleList("button_hover", rulesObject.ruleList);
			}
		}
	}

	private void OnPress(bool isPressed) {
		if (enabled) {
			if ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)) {
				rulesHandle.FireEventOnRuleList("button_pressed", rulesObject.ruleList);
			}
		}
	}

	void OnClick() {
		if (enabled && trigger == Trigger.OnClick) {
			rulesHandle.FireEventOnRuleList("button_clicked", rulesObject.ruleList);
		}
	}

}
