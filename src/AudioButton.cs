/*
 * Plays a rules-defined sound effect when an NGUI button event matches the selected trigger. The
 * hover, press and click handlers each check that the component is enabled and that the event fits
 * the trigger, then share PlaySound.
 */
using UnityEngine;
using Rules;
using Audio;

public class AudioButton : MonoBehaviour
{
	public enum Trigger 
	{
		OnClick=0,
		OnMouseOver=1,
		OnMouseOut=2,
		OnPress=3,
		OnRelease=4,
	}
	public string sfxTriggerName;
	public AudioButton.Trigger trigger;
	
	
	void OnHover (bool isOver)
	{
		// OnHover fires on both enter and exit. isOver decides which of the two mouse triggers
		// matches.
		if (this.enabled)
		{
			if ((isOver && trigger == Trigger.OnMouseOver) ||
				(!isOver && trigger == Trigger.OnMouseOut))
			{
				PlaySound();
			}			
		}
	}
	
	void OnPress (bool isPressed)
	{
		if (this.enabled)
		{
			if ((isPressed && trigger == Trigger.OnPress) ||
				(!isPressed && trigger == Trigger.OnRelease))
			{
				PlaySound();
			}			
		}
	}	
	
	void OnClick ()
	{
		if (this.enabled && trigger==Trigger.OnClick)
		{
			PlaySound();
		}
	}

	void PlaySound()
	{
		Debug.LogWarning ("AudioButton.cs has been deprecated, please use RulesButton.cs instead");
		// The SFX trigger is looked up by name on every play, so a changed sfxTriggerName takes
		// effect on the next play. The warning above is also logged on every play.
		Rules.SFXTrigger sfxTrigger = Rules.RulesManager.Instance().GetByName<Rules.SFXTrigger>(sfxTriggerName);
        Singleton<Audio.AudioManager>.Instance.PlaySFX(sfxTrigger, this.transform);
	}

}
