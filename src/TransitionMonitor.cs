/*
 * Plays a screen wipe around scene transitions using the Camera and Animation found among this
 * object's children. When TransitionsEnabled is set, GameManager's pre-transition event moves the
 * state to ExitScreen. Update then plays the exit animation, and when it ends, holds and calls
 * SignalBeginLevelLoad. The post-transition event sets readyForEnter, which moves Hold on to the
 * enter animation and then back to Off. UseManualStartEnterTrigger detaches StartEnter, so another
 * caller must invoke it to end the hold.
 */
using UnityEngine;
using Rules;

public class TransitionMonitor : MonoBehaviour {
	
	enum WipeState {
		Off,
		ExitScreen,
		Exiting,
		Hold,
		EnterScreen,
		Entering
	}
	
	private Camera m_transitionWipeCamera;
	private Animation m_transitionWipeAnimation;
	
	private WipeState m_wipeState = WipeState.Off;
	
	public bool TransitionsEnabled = false;

	private Rules.SFXTrigger m_audioTrigger;

	private bool readyForEnter = false;

	void Start()
	{
		m_transitionWipeCamera = gameObject.GetComponentInChildren<Camera>();
		m_transitionWipeAnimation = gameObject.GetComponentInChildren<Animation>();
		
		m_transitionWipeCamera.enabled = false;
		
		this.RestoreAutomaticWipeTriggers();

		m_audioTrigger = Rules.RulesManager.Instance().GetByName<Rules.SFXTrigger>("screenTransition");
	}
	
	public void UseManualStartEnterTrigger() {

		Singleton<GameManager>.Instance.OnPostTransitionScene -= StartEnter;
	}
	
	public void RestoreAutomaticWipeTriggers() {

		Singleton<GameManager>.Instance.OnPostTransitionScene += StartEnter;
		Singleton<GameManager>.Instance.OnPreTransitionScene += StartExit;
	}

	public void StartEnter() {
		readyForEnter = true;
	}
	
	void StartExit() {

		if (TransitionsEnabled) {
			
			m_wipeState = WipeState.ExitScreen;
		}
	}
	
	public void OnDisable() {
		
		// Disabling cancels any wipe, and the next Update turns the camera off.
		m_wipeState = WipeState.Off;
	}
	
	void Update() {
		
		// If Start found no child camera, the wipe never runs.
		if (m_transitionWipeCamera == null) {
			return;
		}
		
		switch (m_wipeState) {
			
		case WipeState.Off:
			m_transitionWipeCamera.enabled = false;
			// The flag is cleared while idle, so a StartEnter that arrives before an exit wipe
			// begins is discarded.
			readyForEnter = false;
			break;
			
		case WipeState.EnterScreen:
			m_transitionWipeCamera.enabled = true;
			m_transitionWipeAnimation.Play("wipe_transition_enter");
			m_wipeState = WipeState.Entering;
			Singleton<Audio.AudioManager>.Instance.PlaySFX(m_audioTrigger, Singleton<GameManager>.Instance.transform );
			break;
			
		case WipeState.Entering:
			if (!m_transitionWipeAnimation.IsPlaying("wipe_transition_enter")) {
				m_wipeState = WipeState.Off;
			}
			break;
			
		case WipeState.ExitScreen:
			m_transitionWipeCamera.enabled = true;
			m_transitionWipeAnimation.Play("wipe_transition_exit");
			m_wipeState = WipeState.Exiting;
			Singleton<Audio.AudioManager>.Instance.PlaySFX(m_audioTrigger, Singleton<GameManager>.Instance.transform );
			break;
			
		case WipeState.Exiting:
			if (!m_transitionWipeAnimation.IsPlaying("wipe_transition_exit")) {
				m_wipeState = WipeState.Hold;
				Singleton<GameManager>.Instance.SignalBeginLevelLoad();
			}
			break;
		
		case WipeState.Hold:
			if (readyForEnter) {
				m_wipeState = WipeState.EnterScreen;
			}
			break;
		}
	}
}
