/*
 * Runs the settings popup: it gathers the SettingsItemModule children by ID, and for music, sound
 * effects and quality, when present, registers a toggle callback and shows the current value.
 * Music and sound changes take effect at once by writing PlayerPrefs, firing an on or off rules
 * event on the audio manager and setting category volumes to 1 or 0. A quality change is only
 * written to PlayerPrefs and flagged, and ClosePopup applies it to Unity's quality level and then
 * saves every preference to disk.
 */
using System.Collections.Generic;
using TalviNia;
using Audio;
using Rules;
using SocialWrapper;
using UnityEngine;
using Utilities;

public class SettingsController : MonoBehaviour 
{
	/// <summary>
	/// MUSIC and QUALITY serve both as module IDs and as PlayerPrefs keys; SFX is only a module ID,
	/// since the sound preference is stored under the literal key Sfx.
	/// </summary>
	private const string MUSIC = "Music";
	private const string SFX = "SFX";
	private const string LANGUAGE = "Language";
	private const string QUALITY = "Quality";
	
	// in this case 0 = on and 1 = off
	private const int ON = 0;
	/// <summary>
	/// These double as the option index in a module and the value stored in PlayerPrefs, so the
	/// music and sound LocIDs must list the on label first.
	/// </summary>
	private const int OFF = 1;
	
	// indices in the Quality item module for our two quality values
	private const int QUALITY_FASTEST_INDEX = 0;
	private const int QUALITY_BEAUTIFUL_INDEX = 1;
	
	// quality levels used for the two quality values
	private const int QUALITY_FASTEST_LEVEL = 0;
	/// <summary>
	/// Module index 0 maps to Unity quality level 0 and index 1 to level 4; other levels have no
	/// option.
	/// </summary>
	private const int QUALITY_BEAUTIFUL_LEVEL = 4;
	
	/// <summary>
	/// Filled once in Awake; Dictionary.Add throws if two child modules share an ID.
	/// </summary>
	Dictionary<string, SettingsItemModule> settings = new Dictionary<string, SettingsItemModule>(); 
	
	public PopupUIManager m_popupManager;

	/// <summary>
	/// Set by the quality callback and read by ClosePopup, so a new level is applied only when the
	/// popup closes.
	/// </summary>
	private bool qualitySettingChanged;
	
	public delegate void QualitySettingsChangedHandler();
	
	/// <summary>
	/// The empty default lets ClosePopup invoke it without a null check.
	/// </summary>
	public QualitySettingsChangedHandler OnQualitySettingsChanged = delegate {};
	
	public void Awake()
	{
		qualitySettingChanged = false;
		
		// get all the setting modules
		foreach(SettingsItemModule itemModule in gameObject.GetComponentsInChildren<SettingsItemModule>())
		{
			settings.Add(itemModule.ID, itemModule);
		}

		// Each setting is initialized only if a module with its ID exists under this object.
		if(settings.ContainsKey(MUSIC))
		{
			InitMusicSetting();
		}

		if(settings.ContainsKey(SFX))
		{
			InitSFXSetting();
		}

		if(settings.ContainsKey(QUALITY))
		{
			InitQualitySetting();
		}

		// The Popup component is assumed present; only its Close button is optional.
		TalviNia.Popup popup = gameObject.GetComponent<TalviNia.Popup>() as TalviNia.Popup;
		if(popup.Close != null)
		{
			UIEventListener.Get(popup.Close.gameObject).onClick += ClosePopup;
		}
	}
	
	void Update()
	{

	}
	
	private void OnEnable()
	{
		// Cleared on each showing so a quality choice from an earlier opening is not reapplied.
		qualitySettingChanged = false;
		
		if(settings.ContainsKey(QUALITY))
		{
			// Re-read every time the popup is shown, since Awake runs only once and closing may
			// have changed the level.
			InitQualitySetting();
		}

		TalviNia.Popup popup = gameObject.GetComponent<TalviNia.Popup>() as TalviNia.Popup;
		if(popup.Close != null)
		{
			UIEventListener.Get(popup.Close.gameObject).onClick += ClosePopup;
		}
	}
	
	private void ClosePopup(GameObject go)
	{
		// Order on close: unhook this handler, apply a pending quality change, then
		// PlayerPrefs.Save writes to disk every SetInt the callbacks made.
		TalviNia.Popup popup = gameObject.GetComponent<TalviNia.Popup>() as TalviNia.Popup;
		if(popup.Close != null)
		{
			// avoid double-register
			UIEventListener.Get(popup.Close.gameObject).onClick -= ClosePopup;
		}
		
		//! Update quality settings if quality option was just informed to change
		if(qualitySettingChanged && PlayerPrefs.GetInt(QUALITY)!= QualitySettings.GetQualityLevel())
		{
			// Skips when the stored level equals the active one: starting at level 0, choosing
			// Beautiful then Fastest stores 0 again, so nothing is applied or announced.
			Debug.Log("Changing quality settings to : " + PlayerPrefs.GetInt(QUALITY));
			// Passing false asks Unity not to apply expensive changes such as anti-aliasing.
			QualitySettings.SetQualityLevel(PlayerPrefs.GetInt(QUALITY), false);
			OnQualitySettingsChanged();
		}
		
		// Save all settings changed in this menu
		PlayerPrefs.Save();
	}
	
	//! intializes the music setting
	private void InitMusicSetting()
	{
		settings[MUSIC].SetOnToggleCallback(MusicSettingsCallback);
		
		AudioManager audioManager = Singleton<Audio.AudioManager>.Instance;
		// Three cases: stored on, stored off, or no key, which defaults to on and stores it. A
		// stored value other than 0 or 1 matches neither branch and leaves the label and volume
		// untouched.
		if(PlayerPrefs.HasKey(MUSIC))
		{
			if(PlayerPrefs.GetInt(MUSIC) == ON)
			{
				settings[MUSIC].SetCurrentSetting(ON);
				audioManager.RulesHandle.FireEvent("music_on", audioManager.gameObject, audioManager.gameObject);
				// Volume 1 plays the category at full level and 0 mutes it; a missing category is
				// skipped.
				AudioCategory ac = SingletonMonoBehaviour<AudioController>.Instance._GetCategory(MUSIC);
				if (ac != null)
				{
					ac.Volume = 1.0f;
				}
			}
			else if(PlayerPrefs.GetInt(MUSIC) == OFF)
			{
				settings[MUSIC].SetCurrentSetting(OFF);
				audioManager.RulesHandle.FireEvent("music_off", audioManager.gameObject, audioManager.gameObject);
				AudioCategory ac = SingletonMonoBehaviour<AudioController>.Instance._GetCategory(MUSIC);
				if (ac != null)
				{
					ac.Volume = 0.0f;
				}
			}
		}
		else
		{
			// if not explicitly turned off
			settings[MUSIC].SetCurrentSetting(ON);
			// Persisting the default means later runs take the stored-value branch.
			PlayerPrefs.SetInt(MUSIC, ON);
			audioManager.RulesHandle.FireEvent("music_on", audioManager.gameObject, audioManager.gameObject);
			AudioCategory ac = SingletonMonoBehaviour<AudioController>.Instance._GetCategory(MUSIC);
			if (ac != null)
			{
				ac.Volume = 1.0f;
			}
		}
	}
	
	//! when settings menus changes its state, we actually change the 
	//! music category on audio controller
	private void MusicSettingsCallback(int setting)
	{
		AudioManager audioManager = Singleton<Audio.AudioManager>.Instance;
		// Any index other than ON counts as off.
		if(setting == ON)
		{
			PlayerPrefs.SetInt(MUSIC, ON);
			audioManager.RulesHandle.FireEvent("music_on", audioManager.gameObject, audioManager.gameObject);
			AudioCategory ac = SingletonMonoBehaviour<AudioController>.Instance._GetCategory(MUSIC);
			if (ac != null)
			{
				ac.Volume = 1.0f;
			}
		}
		else
		{
			PlayerPrefs.SetInt(MUSIC, OFF);
			audioManager.RulesHandle.FireEvent("music_off", audioManager.gameObject, audioManager.gameObject);
			AudioCategory ac = SingletonMonoBehaviour<AudioController>.Instance._GetCategory(MUSIC);
			if (ac != null)
			{
				ac.Volume = 0.0f;
			}
		}
	}
	
	//! intializes the SFX setting
	private void InitSFXSetting()
	{
		settings[SFX].SetOnToggleCallback(SFXSettingsCallback);
		
		AudioManager audioManager = Singleton<Audio.AudioManager>.Instance;
		// The sound preference uses the key Sfx, not the SFX module ID.
		if(PlayerPrefs.HasKey("Sfx"))
		{
			if(PlayerPrefs.GetInt("Sfx") == ON)
			{
				settings[SFX].SetCurrentSetting(ON);
				audioManager.RulesHandle.FireEvent("sfx_on", audioManager.gameObject, audioManager.gameObject);
				AudioCategory ac = null;
				// Sound effects cover two categories, Ski and Environment, and both get the same
				// volume.
				ac = SingletonMonoBehaviour<AudioController>.Instance._GetCategory("Ski");
				if (ac != null)
				{
					ac.Volume = 1.0f;
				}
				ac = SingletonMonoBehaviour<AudioController>.Instance._GetCategory("Environment");
				if (ac != null)
				{
					ac.Volume = 1.0f;
				}
			}
			else if(PlayerPrefs.GetInt("Sfx") == OFF)
			{
				settings[SFX].SetCurrentSetting(OFF);
				audioManager.RulesHandle.FireEvent("sfx_off", audioManager.gameObject, audioManager.gameObject);
				AudioCategory ac = null;
				ac = SingletonMonoBehaviour<AudioController>.Instance._GetCategory("Ski");
				if (ac != null)
				{
					ac.Volume = 0.0f;
				}
				ac = SingletonMonoBehaviour<AudioController>.Instance._GetCategory("Environment");
				if (ac != null)
				{
					ac.Volume = 0.0f;
				}
			}
		}
		else
		{
			// if not explicitly turned off
			settings[SFX].SetCurrentSetting(ON);
			PlayerPrefs.SetInt("Sfx", ON);
			audioManager.RulesHandle.FireEvent("sfx_on", audioManager.gameObject, audioManager.gameObject);
			AudioCategory ac = null;
			ac = SingletonMonoBehaviour<AudioController>.Instance._GetCategory("Ski");
			if (ac != null)
			{
				ac.Volume = 1.0f;
			}
			ac = SingletonMonoBehaviour<AudioController>.Instance._GetCategory("Environment");
			if (ac != null)
			{
				ac.Volume = 1.0f;
			}
		}
	}
	
	//! when settings menus changes its state, we actually change the 
	//! sound effect categories on audio controller
	private void SFXSettingsCallback(int setting)
	{
		AudioManager audioManager = Singleton<Audio.AudioManager>.Instance;
		if(setting == ON)
		{
			PlayerPrefs.SetInt("Sfx", ON);
			audioManager.RulesHandle.FireEvent("sfx_on", audioManager.gameObject, audioManager.gameObject);
			AudioCategory ac = null;
			ac = SingletonMonoBehaviour<AudioController>.Instance._GetCategory("Ski");
			if (ac != null)
			{
				ac.Volume = 1.0f;
			}
			ac = SingletonMonoBehaviour<AudioController>.Instance._GetCategory("Environment");
			if (ac != null)
			{
				ac.Volume = 1.0f;
			}
		}
		else
		{
			PlayerPrefs.SetInt("Sfx", OFF);
			audioManager.RulesHandle.FireEvent("sfx_off", audioManager.gameObject, audioManager.gameObject);
			AudioCategory ac = null;
			ac = SingletonMonoBehaviour<AudioController>.Instance._GetCategory("Ski");
			if (ac != null)
			{
				ac.Volume = 0.0f;
			}
			ac = SingletonMonoBehaviour<AudioController>.Instance._GetCategory("Environment");
			if (ac != null)
			{
				ac.Volume = 0.0f;
			}
		}
	}
	
	//! Refreshes the displayed strings of all setting items
	public void OnSetLanguage()
	{
		// Delta 0 re-fetches each module's localized label for its current index without firing
		// callbacks.
		foreach(SettingsItemModule itemModule in settings.Values)
		{
			itemModule.ButtonToggle(0);
		}
	}
	
	private void InitQualitySetting()
	{
		settings[QUALITY].SetOnToggleCallback(QualitySettingsCallback);	
		int qualityLevel = QualitySettings.GetQualityLevel();
		
		// Storing the live level keeps ClosePopup from applying anything unless the user picks
		// another option.
		PlayerPrefs.SetInt(QUALITY, qualityLevel);
		// Levels other than 0 and 4 leave the module on whatever index it already had.
		if(qualityLevel == QUALITY_BEAUTIFUL_LEVEL)
		{
			settings[QUALITY].SetCurrentSetting(QUALITY_BEAUTIFUL_INDEX);
		}
		else if(qualityLevel == QUALITY_FASTEST_LEVEL)
		{
			settings[QUALITY].SetCurrentSetting(QUALITY_FASTEST_INDEX);
		}
			
	}
	
	private void QualitySettingsCallback(int setting)
	{
		// Only records the chosen level; index 0 stores level 0 and any other index stores 4.
		if(setting == QUALITY_FASTEST_INDEX)
		{
			PlayerPrefs.SetInt(QUALITY, QUALITY_FASTEST_LEVEL);
		}
		else
		{
			PlayerPrefs.SetInt(QUALITY, QUALITY_BEAUTIFUL_LEVEL);
		}
		
		// changes are going to be applied when popup is closed
		qualitySettingChanged = true;
	}

	private void ResetProgress()
	{
		// Hides the settings popup, then shows the reset prompt when online or an offline notice
		// otherwise.
		gameObject.SetActive(false);
		
		if( Singleton<OnlineManager>.Instance.State == OnlineState.ONLINE )
		{
			Rules.Popup resetProgress = RulesManager.Instance().GetByName<Rules.Popup>("resetProgress");
			resetProgress.Execute();
		}
		else
		{
			Rules.Popup retryPopup = RulesManager.Instance().GetByName<Rules.Popup>("cantResetOffline");
			retryPopup.Execute();
		}
	}
}
