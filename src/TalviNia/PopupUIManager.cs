/*
 * Shows popup dialogs from a fixed set of scene objects, keyed by GameObject name, as PopupManager
 * hands out PopupInfo entries. On each Update while PopupManager exists, a queued popup is fetched
 * only when no non-overlay dialog is active. It is held for its delay, then written into the
 * dialog's Popup component and shown. The active dialog is dropped once its Popup reports
 * inactive, which unblocks the queue. Overlay entries are fetched every frame and shown at once
 * without becoming the active dialog. Each instance stays listed in GlobalUIPopupManagers from
 * Awake until OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using P31RestKit;

using Rules;

namespace TalviNia
{
	[AddComponentMenu("Zalbenia/NGUI Helper/PopupUIManager")]
	public class PopupUIManager : MonoBehaviour {

		public static List<PopupUIManager> GlobalUIPopupManagers = new List<PopupUIManager>();

		/** Other popup prefabs */
		public GameObject[] popupDialogs;

		/// <summary>
		/// Filled in Awake from popupDialogs, with each dialog's GameObject name as its key.
		/// </summary>
		private Dictionary<string, GameObject> popupDialogByName = new Dictionary<string, GameObject>();

		/** Active dialogs for input tacking */
		private GameObject activePopupDialog;

		/* Popup History support */
		public UIButton ShowHistory;

		private bool activatePopupHistory = false;
		/// <summary>
		/// -1 means no history entry is selected. ActivatePopupHistory steps this value and
		/// GetPopup reads it.
		/// </summary>
		private int historyIndex = -1;

		/// <summary>
		/// A popup that has been fetched but is still waiting for delayPopupTimer, in seconds, to
		/// run out.
		/// </summary>
		private PopupManager.PopupInfo nextPopupInfo = null;
		private float delayPopupTimer = 0;


		/** Return the popup prefab by name */
		public GameObject GetPopupByName(string name) {
			GameObject retPopup = null;
			popupDialogByName.TryGetValue(name, out retPopup);
			return retPopup;
		}

		/** See if the popup is active. Passing in a empty or NULL string will check any popup */
		public bool IsPopupActive(string name) {
			// With no name, the result is true if a non-overlay dialog is active, or else if any
			// dialog's Popup reports active, overlays included. GetComponentsInChildren skips
			// inactive objects, so a deactivated dialog counts as inactive.
			bool isActive = false;
			
			if (string.IsNullOrEmpty(name)) {
				if (activePopupDialog != null) {
					isActive = true;
				} else {
					// Check children
					foreach (KeyValuePair<string, GameObject> pair in popupDialogByName) {
						GameObject checkPopup = pair.Value;

						if (checkPopup != null) {
							Popup popupInfo = checkPopup.GetComponentsInChildren<Popup>().FirstOrDefault();
							if (popupInfo != null && popupInfo.IsActive()) {
								isActive = true;
								break;
							}
						}
					}
				}
			} else {
				GameObject checkPopup = null;
				popupDialogByName.TryGetValue(name, out checkPopup);

				if (checkPopup != null) {
					if (checkPopup == activePopupDialog) {
						isActive = true;
					} else {
						Popup popupInfo = checkPopup.GetComponentsInChildren<Popup>().FirstOrDefault();
						if (popupInfo != null && popupInfo.IsActive()) {
							isActive = true;
						}
					}
				}
			}
			
			return isActive;
		}

		/// <summary>
		/// Toggles a history request. From -1, the first call selects entry 0, and a second call
		/// before GetPopup consumes the request cancels it and resets to -1. After GetPopup
		/// consumes a request, the next call steps to the following index.
		/// </summary>
		public void ActivatePopupHistory() {
			if (activatePopupHistory) {
				historyIndex = -1;
				activatePopupHistory = false;
			} else {
				historyIndex++;
				activatePopupHistory = true;
			}
		}

		public void Awake() {
			GlobalUIPopupManagers.Add(this);

			foreach (GameObject checkPopupDialog in popupDialogs) {
				// Dictionary.Add throws on a repeated key, so dialog names must be unique.
				popupDialogByName.Add(checkPopupDialog.name, checkPopupDialog);

				// Turn off all popups by default
				checkPopupDialog.SetActive(false);
			}

			activatePopupHistory = false;
		}

		public void OnDestroy() {
			GlobalUIPopupManagers.Remove(this);
		}
		
		public void Start() {}

		
		private PopupManager.PopupInfo GetPopup() {
			PopupManager.PopupInfo popup = null;
			
			if (activatePopupHistory) {
				popup = PopupManager.Instance.GetPopupHistory(historyIndex);
				// Past the end of history, this falls back to entry 0 with no delay and resets the
				// index, so the next request starts over at 0.
				if (popup == null) {
					historyIndex = -1;
					popup = PopupManager.Instance.GetPopupHistory(0);
					if (popup != null) {
						popup.delaytime = 0;
					}
				}
				// Cleared in every case, so each request yields at most one history popup before
				// normal queue fetching resumes.
				activatePopupHistory = false;
			} else {
				popup = PopupManager.Instance.GetPopup();
			}
			
			return popup;
		}


		private void PlaySoundEffect(PopupManager.PopupInfo popupInfo) {
			if (!string.IsNullOrEmpty(popupInfo.sfxName) && !AudioController.IsPlaying(popupInfo.sfxName)) {
				AudioController.Play(popupInfo.sfxName);
			}
		}


		private void UpdateHistoryDialog() {
			if (ShowHistory != null) {
				if (PopupManager.Instance.HasHistory()) {
					ShowHistory.gameObject.SetActive(true);
				} else {
					ShowHistory.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// A dialog whose Popup is inactive, or has no Popup among its active children, stops
		/// blocking ActivatePopupDialog.
		/// </summary>
		private void UpdateActivePopupDialog() {
			// Check if activeDialog is still active
			if (activePopupDialog != null) {
				Popup popupInfo = activePopupDialog.GetComponentsInChildren<Popup>().FirstOrDefault();
				if (popupInfo) {
					if (popupInfo.IsActive() == false) {
						activePopupDialog = null;
					}
				} else {
					activePopupDialog = null;
				}
			}
		}

		/** Hides the Press to Continue label */
		private void HidePopupLabel() {
			// Looked up by name across the scene. This is only called for OK_CANCEL popups.
			GameObject pressContinue = GameObject.Find("PressToContinue");
			if (pressContinue != null) {
				UILabel label = pressContinue.GetComponent<UILabel>();
				if (label != null) {
					label.text = string.Empty;
				}
			}
		}

		
		private void ActivateDialog(PopupManager.PopupInfo popupInfo) {
			// This local shadows the field, which is assigned only at the end of the method.
			GameObject activePopupDialog = null;
			popupDialogByName.TryGetValue(popupInfo.name, out activePopupDialog);

			if (activePopupDialog != null ) {
				activePopupDialog.SetActive(true);

				// Get the title
				Popup popupDialog = activePopupDialog.GetComponentsInChildren<Popup>(true).FirstOrDefault();

				if (popupDialog != null) {
					popupDialog.popupInfo = popupInfo;

					// Fired before any of the info fields below are written.
					popupDialog.RunRuleEvent("popup_activated");

					// Setup the popup
					if (popupDialog.Title != null) {
						// An empty title keeps the dialog's existing title text.
						if (!string.IsNullOrEmpty(popupInfo.title)) {
							popupDialog.Title.text = StringVariableDecoder.Substitute(popupInfo.title);
						}
						popupDialog.locTitleId = popupInfo.locTitleId;
					}

					if (popupDialog.ExtraInfo != null) {
						popupDialog.ExtraInfo.text = popupInfo.extraInfo;
					}

					if (popupDialog.ExtraInfo2 != null) {
						popupDialog.ExtraInfo2.text = popupInfo.extraInfo2;
					}

					if (popupDialog.ExtraInfo3 != null) {
						popupDialog.ExtraInfo3.text = popupInfo.extraInfo3;
					}

					popupDialog.sfxName = popupInfo.sfxName;

					popupDialog.SetDescription(popupInfo.description, popupInfo.width, popupInfo.pageLength, popupInfo.typeText);

					// Any other value falls to the NONE case, which hides all three buttons.
					switch (popupInfo.enabledButtons) {
					case PopupManager.ButtonsEnabled.OK_CANCEL:
						HidePopupLabel();
						popupDialog.EnableButton(Popup.PopupButtonTypes.OK, true);	
						popupDialog.EnableButton(Popup.PopupButtonTypes.CANCEL, true);
						popupDialog.EnableButton(Popup.PopupButtonTypes.CLOSE, false);
						break;
					case PopupManager.ButtonsEnabled.CLOSE:
						popupDialog.EnableButton(Popup.PopupButtonTypes.CLOSE, true);	
						popupDialog.EnableButton(Popup.PopupButtonTypes.OK, false);
						popupDialog.EnableButton(Popup.PopupButtonTypes.CANCEL, false);
						break;
					case PopupManager.ButtonsEnabled.NONE:
					default:
						popupDialog.EnableButton(Popup.PopupButtonTypes.OK, false);
						popupDialog.EnableButton(Popup.PopupButtonTypes.CANCEL, false);
						popupDialog.EnableButton(Popup.PopupButtonTypes.CLOSE, false);
						break;
					}

					// A lifetime of zero or less becomes -1.
					if (popupInfo.lifetime > 0) {
						popupDialog.overrideLifetime = popupInfo.lifetime;
					} else {
						popupDialog.overrideLifetime = -1f;
					}

					if (popupDialog.Icon != null) {
						if (!string.IsNullOrEmpty(popupInfo.icon)) {
							popupDialog.Icon.enabled = true;
							popupDialog.Icon.spriteName = popupInfo.icon;
						} else {
							popupDialog.Icon.enabled = false;
						}
					}



					popupDialog.SetActive(true);

					// Fire any events on this popup
					for (int i = 0, imax = popupInfo.PopupRequested.Count; i < imax; i++) {
						if (popupInfo.PopupRequested[i] != null) {
							popupInfo.PopupRequested[i]();
						}
					}

					PlaySoundEffect(popupInfo);
				} else {
					Debug.LogError("Could not find popup: " + popupInfo.name);
				}
			} else {
				Debug.LogError("Could not find popup dialog: " + popupInfo.name);
			}

			// Overlays and unresolved dialogs are not recorded, so neither blocks the queue.
			if (activePopupDialog != null && !popupInfo.isOverlay) {
				this.activePopupDialog = activePopupDialog;
			}
		}


		/// <summary>
		/// Works in two phases across frames. With nothing pending and no active dialog, it fetches
		/// the next popup and starts its timer at delaytime, or at 0 if that is not positive. On
		/// later frames it counts down by deltaTime and shows the popup once the timer is no longer
		/// positive. For example, a 0.5 s delay at 60 fps takes about 30 frames, and a zero delay
		/// shows on the next Update.
		/// </summary>
		private void ActivatePopupDialog() {
			if (nextPopupInfo != null) {
				if (delayPopupTimer > 0f) {
					delayPopupTimer -= Time.deltaTime;
				} else {
					ActivateDialog(nextPopupInfo);
					nextPopupInfo = null;
				}
			} else {
				if (this.activePopupDialog == null ) { 
					PopupManager.PopupInfo popupInfo = GetPopup();
					
					if (popupInfo != null) {
						nextPopupInfo = popupInfo;

						if (nextPopupInfo.delaytime > 0) {
							delayPopupTimer = nextPopupInfo.delaytime;
						} else {
							delayPopupTimer = 0f;
						}
					}
				}
			}
		}

			
		/// <summary>
		/// Overlays are polled every frame and shown immediately, with no delay.
		/// </summary>
		private void ActivateOverlayDialog() {
			PopupManager.PopupInfo popupInfo = PopupManager.Instance.GetOverlay();

			if (popupInfo != null) {
				ActivateDialog(popupInfo);
			}
		}

		/* Close all popup dialogs */
		public void CloseAllPopupDialog() {
			// Iterates the prefab array rather than the dictionary. GetComponentInChildren only
			// searches active objects.
			foreach (GameObject popupDialog in popupDialogs) {
				Popup popup = popupDialog.GetComponentInChildren<Popup>();
				if (popup != null) {
					popup.ClosePopupNow();
				}
			}
		}

		/* A call to close a popup outside of popup's close routine */
		public void ClosePopupDialog(string name) {
			GameObject checkPopupDialog = null;
			popupDialogByName.TryGetValue(name, out checkPopupDialog);

			if (checkPopupDialog != null) {
				Popup popup = checkPopupDialog.GetComponentsInChildren<Popup>().FirstOrDefault();
				if (popup != null) {
					popup.ClosePopupNow();
				}
			}

			// Also drops a pending popup with this name, so it is not shown after its timer runs
			// out.
			if (nextPopupInfo != null && nextPopupInfo.name.Equals(name)) {
				nextPopupInfo = null;
			}
		}

		public void CloseActivePopupDialog() {
			if (activePopupDialog != null) {
				// Works because the dictionary keys are the dialogs' GameObject names.
				ClosePopupDialog(activePopupDialog.name);
			}
		}



		public void Update() {
			if (PopupManager.Exists) {
				// Runs before UpdateActivePopupDialog, so a dialog that closed this frame unblocks
				// the queue only on the next Update.
				ActivatePopupDialog();

				//Show and check if Popup history button should be shown;
				UpdateActivePopupDialog();
				UpdateHistoryDialog();

				ActivateOverlayDialog();
			}
		}
	}
}
