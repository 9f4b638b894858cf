/*
 * Shows a randomly chosen localized message in a popup after the player has gone without input for
 * a set time. Start reads message ids from a child UILabel's text. GetRandomText takes ids one at
 * a time from a shuffled queue and reshuffles the full set when the queue runs out. Update counts
 * down the idle time and requests the popup through PopupManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalviNia
{
	public class IdleMessageManager : MonoBehaviour {
		public PopupManager.ButtonsEnabled buttons;

		public float idleDelay = 30.0f;
		public string popupType = string.Empty;
		public string title = string.Empty;
		public bool typeText = false;
		public string audioFX = string.Empty;
		public float lifetime = 10.0f;
		public int pageLength = -1;
		public int width = -1;
		
		
		/// <summary>
		/// Seconds left before the next idle message; input sets it back to idleDelay.
		/// </summary>
		private float time;
		private List<string> activeIdleMessageList;
		private List<string> idleMessageList;
		private UILabel idleMessageLocStrings;
		
		public void Start ()
		{
			time = idleDelay;
			activeIdleMessageList = new List<string>();
			idleMessageList = new List<string>();
			idleMessageLocStrings = GetComponentInChildren(typeof(UILabel)) as UILabel;
			if (idleMessageLocStrings != null) {
				// The label text is a list of ids separated by line breaks or commas; "\r\n"
				// yields empty entries, which the length check drops.
				string[] stringArray = idleMessageLocStrings.text.Split(new char[] { '\n', '\r', ',' });
				foreach (string id in stringArray) {
					if (id.Length > 0) {
						idleMessageList.Add(id);
					}
				}
			}
		}
		
		public void Awake() {
		}
		
		private void RandomizeActiveIdleMessageList() {
			if (idleMessageList.Count > 0) {
				string[] idleMessageArray = idleMessageList.ToArray();
				int[] idleMessageIndexArray = new int[idleMessageArray.Length];
				for (int i = 0; i < idleMessageIndexArray.Length; i++) {
					idleMessageIndexArray[i] = i;
				}
				for (int i = 0; i < idleMessageIndexArray.Length; i++) {
					int rnd = UnityEngine.Random.Range(0, idleMessageIndexArray.Length);
					// Skipping the self-swap matters because an XOR swap of a slot with itself
					// would set it to zero.
					if (i != rnd) {
						idleMessageIndexArray[i] ^= idleMessageIndexArray[rnd];
						idleMessageIndexArray[rnd] ^= idleMessageIndexArray[i];
						idleMessageIndexArray[i] ^= idleMessageIndexArray[rnd];
					}
				}
				// Each id lands once in the queue, so every message shows once before any repeats.
				for (int i = 0; i < idleMessageIndexArray.Length; i++) {
					activeIdleMessageList.Add(idleMessageArray[idleMessageIndexArray[i]]);
				}
			}
		}
		
		private string GetRandomText() {
			// With no ids loaded the queue stays empty and the method returns null.
			if (activeIdleMessageList.Count <= 0) {
				RandomizeActiveIdleMessageList();
			}
			
			string result = null;
			if (activeIdleMessageList.Count > 0) {
				string rndIM = activeIdleMessageList[0];
				activeIdleMessageList.RemoveAt(0);
				
				Debug.Log("Searching for message: " + rndIM);
				// An unregistered id is still removed from the queue, so that turn shows no popup.
				if (LocManager.Instance.IsRegistered(rndIM)) {
					result = LocManager.Instance.GetLocString(rndIM);
				}
				else {
					Debug.LogError("Unable to find message: " + rndIM);
				}
			}
			
			return result;
		}
		
		public void Update ()
		{
			// The list is null until Start runs, which keeps Update idle before then.
			if (activeIdleMessageList != null && PopupManager.Exists) {
				if (Input.touchCount > 0 || Input.anyKey || Input.GetMouseButtonDown(0)) {
					time = idleDelay;
				}
				else if (!PopupManager.Instance.WasPopupRequested(null)) {
					time -= Time.deltaTime;
					if (time <= 0.0f) {
						// The timer resets even when no text is found; with 30 and 10, the next
						// attempt comes after 40 idle seconds.
						time = idleDelay + lifetime;
						string rndText = GetRandomText();
						if (rndText != null) {
							PopupManager.PopupInfo popInfo = new PopupManager.PopupInfo(popupType,
																						title,
																						rndText,
																						string.Empty, string.Empty, string.Empty,
																						width,
																						pageLength,
																						typeText,
																						false, 
																						true,
																						lifetime,
																						0.0f,
																						audioFX,
																						string.Empty,
																						buttons,
																						null,
																						null);
							PopupManager.Instance.RequestPopup(popInfo);
						}
					}
				}
			}
		}
	}
}
