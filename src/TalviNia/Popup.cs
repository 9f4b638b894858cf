using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalviNia
{
	/// <summary>
	/// The dialog part of a popup: PopupUIManager fills it from a PopupInfo and shows it. It closes
	/// through its Close button, when its lifetime runs out, or through ClosePopupNow, and then
	/// runs the info's PopupClosed actions. The OK and CANCEL buttons are children of those names.
	/// </summary>
	public class Popup : MonoBehaviour
	{
		public enum PopupButtonTypes
		{
			OK,
			CANCEL,
			CLOSE
		}

		public PopupManager.PopupInfo popupInfo;

		public UILabel Title;
		public UILabel Description;
		public UILabel ExtraInfo;
		public UILabel ExtraInfo2;
		public UILabel ExtraInfo3;
		public UISprite Icon;
		public UIButton Close;

		public string locTitleId = string.Empty;
		public string sfxName = string.Empty;

		/// <summary>
		/// Seconds until the popup closes itself; -1 keeps it open.
		/// </summary>
		public float overrideLifetime = -1f;

		public void Awake()
		{
			if (Close != null)
			{
				UIEventListener.Get(Close.gameObject).onClick += OnCloseClicked;
			}
			LocManager.Instance.RegisterOnUpdateDelegate(OnLanguageChanged);
		}

		public void OnDestroy()
		{
			LocManager.Instance.DeregisterOnUpdateDelegate(OnLanguageChanged);
		}

		/// <summary>
		/// A rules popup's title follows a change of language.
		/// </summary>
		private void OnLanguageChanged()
		{
			if (Title != null && locTitleId.Length > 0)
			{
				Title.text = new LocString(locTitleId, Title.text).text;
			}
		}

		public void Update()
		{
			if (overrideLifetime > 0f)
			{
				overrideLifetime -= Time.deltaTime;
				if (overrideLifetime <= 0f)
				{
					ClosePopupNow();
				}
			}
		}

		public void SetDescription(string description, int width, int pageLength, bool typeText)
		{
			if (Description != null)
			{
				Description.text = description;
			}
		}

		public void EnableButton(PopupButtonTypes buttonType, bool enable)
		{
			GameObject button = null;
			if (buttonType == PopupButtonTypes.CLOSE && Close != null)
			{
				button = Close.gameObject;
			}
			else
			{
				Transform child = transform.Find(buttonType.ToString());
				if (child != null)
				{
					button = child.gameObject;
				}
			}
			if (button != null)
			{
				button.SetActive(enable);
			}
		}

		/// <summary>
		/// The rules of the popup's definition hear the event.
		/// </summary>
		public void RunRuleEvent(string eventName)
		{
			if (popupInfo == null || popupInfo.popupDefinition == null)
			{
				return;
			}
			RulesHandle rulesHandle = GetComponent<RulesHandle>();
			if (rulesHandle == null)
			{
				rulesHandle = gameObject.AddComponent<RulesHandle>();
			}
			rulesHandle.FireEventOnRuleList(eventName, popupInfo.popupDefinition.ruleList);
		}

		public void SetActive(bool active)
		{
			gameObject.SetActive(active);
		}

		public bool IsActive()
		{
			return gameObject.activeInHierarchy;
		}

		public void ClosePopupNow()
		{
			overrideLifetime = -1f;
			SetActive(false);
			if (popupInfo != null)
			{
				// An action may queue the next popup, which can reuse this info.
				List<Action> closed = new List<Action>(popupInfo.PopupClosed);
				foreach (Action action in closed)
				{
					if (action != null)
					{
						action();
					}
				}
			}
		}

		private void OnCloseClicked(GameObject go)
		{
			ClosePopupNow();
		}
	}
}
