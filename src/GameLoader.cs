/*
 * Bootstraps the game over several frames. Awake sets up localization with English selected, then
 * Update waits ten frames and drives a three-phase state machine. StartSetup creates the manager
 * singletons and starts an asynchronous load of the data file list through the loading screen.
 * When that finishes, LoadingDone reads a second rules file and advances the phase, so the next
 * Update runs CompleteSetup. CompleteSetup initializes the managers, starts analytics, keeps the
 * managers alive across scene loads, applies stored player settings and sets Ready, after which
 * Update returns immediately.
 */
using UnityEngine;
using TalviNia;
using Tutorial;
using PelreTor;
using Achievement;

public class GameLoader : MonoBehaviour
{
	/// <summary>
	/// Feeds only PrintTime's log, and is started in StartSetup only when printTime is true.
	/// </summary>
	System.Diagnostics.Stopwatch EventTimer = new System.Diagnostics.Stopwatch();
	bool printTime = false;
	double lastTime;

	/// <summary>
	/// Update decrements this on every call. Starting from 10, the first ten calls return early and
	/// setup begins on the eleventh, when the test sees 0.
	/// </summary>
	int framesTillInit = 10;
	/// <summary>
	/// Set at the very end of CompleteSetup. Once it is true, Update skips the phase switch
	/// entirely.
	/// </summary>
	public bool Ready = false;

	public GameObject m_connectingToNetworkIndicator;
	
	public LanguageFontInfo languageFontInfo = null;

	public LoadingScreen loadingScreen = null;

	/// <summary>
	/// Logs seconds since the previous call and seconds since the timer started. Example: with a
	/// frequency of 10,000,000 ticks per second and 25,000,000 ticks elapsed, time is 2.5; with
	/// lastTime at 2.0 the log reads 0.5000 of 2.5000.
	/// </summary>
	void PrintTime( string id )
	{
		if ( !printTime )
		{
			return;
		}

		double frequency = System.Diagnostics.Stopwatch.Frequency;
		double time = (double)EventTimer.ElapsedTicks / frequency;
		double since = time - lastTime;
		lastTime = time;

		string message = string.Format("TIMING: {0}: {1:0.0000} of {2:0.0000}", id, since, time);
		Debug.Log(message);
	}
	
	/// <summary>
	/// Runs in Awake, ahead of the delayed setup in Update, so localization exists before any
	/// manager is created. English is the initial selection.
	/// </summary>
	void Awake()
	{
		LocManager.Create();
		LocManager.Instance.Initialize();
		LocManager.Instance.SelectLanguage( LanguageCode.EN );
	}
	
	/// <summary>
	/// PRE_RULES runs StartSetup once. PROCESSING_RULES idles until LoadingDone advances the phase.
	/// POST_RULES runs CompleteSetup, whose Ready flag stops any further phase handling.
	/// </summary>
	enum SetupPhase
	{
		PRE_RULES,
		PROCESSING_RULES,
		POST_RULES,
	}
	SetupPhase m_setupPhase = SetupPhase.PRE_RULES;

	public void Update()
	{
		if ( framesTillInit-- > 0 || Ready )
		{
			return;
		}
	
		switch( m_setupPhase )
		{
		case SetupPhase.PRE_RULES:
			StartSetup();
			break;
		case SetupPhase.PROCESSING_RULES:
			break;
		case SetupPhase.POST_RULES:
			CompleteSetup();
			break;
		}
	}


	void StartSetup()
	{
		if ( printTime )
		{
			lastTime = 0.0f;
			EventTimer.Reset();
			EventTimer.Start();
		}
		PrintTime( "Start" );
		// This pass only creates the singletons. Their Initialize calls wait for CompleteSetup,
		// after the rules data has been read.
		AssetHistory.Create();
		AssetManager.Create();
		AssetManager.Instance.languageFontInfo = languageFontInfo;

		VFXManager.Create();
		Audio.AudioManager.Create();
		GameManager.Create();
		OnlineManager.Create();
		BRADALINOnlineManager.HijackCreate();
		PopupManager.Create();
		ChartboostRoadhouseManager.AttemptCreatePrefab();

		PrintTime("After first creates");
		
		UserPictureDownloader.Create();
		PersistenceManager.Create();
		EntityObjectManager.Create();
		GameplayTuningManager.Create();
		RulesEventsTracker.Create();
		AchievementManager.Create();
		StoreManager.Create();
		NotificationManager.Create();

		PrintTime("After second creates");

		TutorialManager.Create();

		PrintTime("Before Rules");

		
			RulesSystemCallbacks.Init();

		// The loading screen reads the XML file list as an asynchronous job and calls LoadingDone
		// when it finishes.
		loadingScreen.StartLoading( new AsyncLoadingJob( AsyncLoadingJobType.XMLReader, "Data/files.xml", 1.0f ), LoadingDone );
		
		PrintTime("After Rules");

		// Set after StartLoading returns. Update then idles until LoadingDone moves the phase to
		// POST_RULES.
		m_setupPhase = SetupPhase.PROCESSING_RULES;
	}

	void CompleteSetup()
	{
		// Runs on the first Update after LoadingDone, so every Initialize below comes after both
		// rules files have been read.
		AssetHistory.Instance.Initialize();
		AssetManager.Instance.Initialize();
		VFXManager.Instance.Initialize();
		Audio.AudioManager.Instance.Initialize( true, 4 );
		GameManager.Instance.Initialize();
		GameplayTuningManager.Instance.Initialize();
		PopupManager.Instance.Initialize();
		OnlineManager.Instance.Initialize();
		OnlineManager.Instance.AnalyzeSocialNetworks();
		m_connectingToNetworkIndicator.SetActive( true );

		PersistenceManager.Instance.Initialize();
		// Encryption is switched on right after the persistence manager initializes and before the
		// saved and session data initialize below.
		PersistenceManager.UseEncryption( true, false, "ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER" );			
		
		EntityObjectManager.Instance.Initialize();
		
				GameManager.Instance.SavedData.Initialize();
				GameManager.Instance.SessionData.Initialize();

		RulesEventsTracker.Instance.Initialize();
		AchievementManager.Instance.Initialize( new AchievementCallbacks() );
		NotificationManager.Instance.Initialize();
		TutorialManager.Instance.Intitialize( new TutorialCallbacks(), new UnlockCallbacks() );

		GameManager.Instance.UseTransitionWipe( "Transition_wipe", "Misc/" );
		GameManager.Instance.EnableSignalledLevelLoads();

		BRADALINInAppPurchaseUtility.Create();

		// Only production builds load the analytics wrapper prefab from Resources. A missing
		// prefab or a failed instantiate is logged as an error and setup continues.
		if ( BRADALINOnlineManager.BRADALINInstance.isProduction == true )
		{
			Debug.Log("Loading Game Analytics");
			UnityEngine.Object obj = Resources.Load( "GameAnalyticsWrapper" );
			if ( obj != null )
			{
				GameObject ga_wrapperGO = (GameObject) Instantiate(obj);
				if ( ga_wrapperGO == null )
				{
					Debug.LogError( "ga_wrapperGO is null!" );
				}
			}
			else
			{
				Debug.LogError( "ga_wrapper is null!" );
			}
		}

		PrintTime("After other inits");


		Analytics.Instance.Initialize( new User(), new EngineSettings[] { AnalyticsSettings.MakeTapstreamEngine() } );
		Analytics.Instance.SessionStart();

		// Saved data was initialized above, so its purchase count is available for the second
		// analytics user.
		PlayerData pd = GameManager.Instance.SavedData.PersistentPlayerData;

		Localytics.Instance.Initialize( new User( pd.numPurchases ), new EngineSettings[] { AnalyticsSettings.MakeLocalyticsEngine() } );
		BRADALINAnalytics.AppLaunch( Localytics.Instance );
		Localytics.Instance.Context.AddComponent<BRADALINAnalyticsEvents>();

		// Marks these managers to survive scene loads, so the singletons created here outlive this
		// loader scene.
		DontDestroyOnLoad( AssetHistory.Instance );				
		DontDestroyOnLoad( AssetManager.Instance );				
		DontDestroyOnLoad( VFXManager.Instance );				
		DontDestroyOnLoad( Audio.AudioManager.Instance );				
		DontDestroyOnLoad( GameManager.Instance );				
		DontDestroyOnLoad( OnlineManager.Instance );				
		DontDestroyOnLoad( ChartboostRoadhouseManager.Instance );				
		DontDestroyOnLoad( UserPictureDownloader.Instance );				
		DontDestroyOnLoad( EntityObjectManager.Instance );				
		DontDestroyOnLoad( GameplayTuningManager.Instance );
		DontDestroyOnLoad( RulesEventsTracker.Instance );
		DontDestroyOnLoad( AchievementManager.Instance );
		DontDestroyOnLoad( StoreManager.Instance );
		DontDestroyOnLoad( BRADALINInAppPurchaseUtility.Instance );
		DontDestroyOnLoad( NotificationManager.Instance );
		DontDestroyOnLoad( TutorialManager.Instance );

				GameManager.Instance.SessionData.InitializeGameSideNotifications();
		// Stored quality, audio and language preferences are applied only after all the managers
		// above exist.
		SetupGameSettings();

		PrintTime("End setup");	
		Ready = true;
	}

	/// <summary>
	/// Chooses the large and small font pair for the language's script, while the two reference
	/// fonts stay the same in every case. All the Latin-script languages share one pair. Any value
	/// not listed is logged as unsupported, and nothing happens when languageFontInfo is unset.
	/// </summary>
	void SetLanguageFont( LanguageText currentLanguageText )
	{
		if ( languageFontInfo )
		{
			
			switch(currentLanguageText)
			{
			case LanguageText.English:
			case LanguageText.Français:
			case LanguageText.Italiano:
			case LanguageText.Deutsch:
			case LanguageText.Español:
			case LanguageText.Português:
			case LanguageText.Polski:
			case LanguageText.Türkçe:
		        LanguageSettingsModule.SetReferenceFonts ( languageFontInfo.referenceLatoBlack140,
		                                              	 languageFontInfo.referenceLatoBold64,
		                                              	 languageFontInfo.efigs140,
		                                              	 languageFontInfo.efigs64);
		        break;
	        case LanguageText.Pусский:
		        LanguageSettingsModule.SetReferenceFonts ( languageFontInfo.referenceLatoBlack140,
		                                              	 languageFontInfo.referenceLatoBold64,
		                                              	 languageFontInfo.russian140,
		                                              	 languageFontInfo.russian64);
		        break;
	        case LanguageText.日本人:
		        LanguageSettingsModule.SetReferenceFonts ( languageFontInfo.referenceLatoBlack140,
		                                              	 languageFontInfo.referenceLatoBold64,
		                                              	 languageFontInfo.japanese140,
		                                              	 languageFontInfo.japanese64);
		        break;
	        case LanguageText.한국의:
		        LanguageSettingsModule.SetReferenceFonts ( languageFontInfo.referenceLatoBlack140,
		                                              	 languageFontInfo.referenceLatoBold64,
		                                              	 languageFontInfo.korean140,
		                                              	 languageFontInfo.korean64);
		        break;
	        case LanguageText.中国的:
	        	LanguageSettingsModule.SetReferenceFonts ( languageFontInfo.referenceLatoBlack140,
		                                              	 languageFontInfo.referenceLatoBold64,
		                                              	 languageFontInfo.chinese140,
		                                              	 languageFontInfo.chinese64);
 		        break;
	        default:
	        	Debug.LogError("Unsupported language " + currentLanguageText);
	        	break;
	        }
		}
	}
	
	/// <summary>
	/// Writes ON defaults for missing Music and Sfx keys, applies a stored quality level and
	/// resolves the language. PlayerPrefs.Save runs only when a key was written.
	/// </summary>
	private void SetupGameSettings()
	{
		bool bNeedSave = false;
		
		if( PlayerPrefs.HasKey("Quality") )
		{
			// Passing false means Unity does not apply expensive changes, such as anti-aliasing,
			// when switching the quality level.
			QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("Quality"), false);
		}
		
		if( !PlayerPrefs.HasKey("Music") )
		{
			bNeedSave = true;
			PlayerPrefs.SetInt("Music", GameConst.PlayerPreferences.ON);
		}
		
		if( !PlayerPrefs.HasKey("Sfx") )
		{
			bNeedSave = true;
			PlayerPrefs.SetInt("Sfx", GameConst.PlayerPreferences.ON);
		}
		
		//[INTRO-Language]
		if( PlayerPrefs.HasKey("Language") )
		{
			// The stored value is an index into EnabledLanguages, so it stays valid only while
			// that list keeps its order. An index past the end throws.
			int savedLanguageIndex = PlayerPrefs.GetInt("Language");
			LanguageText savedLanguageText = LanguageSwitcherManager.Instance.EnabledLanguages[savedLanguageIndex];
			// With Automatic saved, the system language is applied again here.
			if(savedLanguageText != LanguageText.Automatic)
			{
				LanguageSwitcherManager.Instance.OnSelectLanguage(savedLanguageText);
				SetLanguageFont( savedLanguageText );
			}
			else
			{
				LanguageText systemLanguageText = LanguageSwitcherManager.Instance.OnSelectLanguage( Application.systemLanguage );
				SetLanguageFont( systemLanguageText );
			}
		}
		else
		{
			// First run: follows the system language and stores its position in EnabledLanguages.
			// Example: for a list English, Français and a result of Français, 1 is stored. A
			// result not in the list leaves index 0.
			LanguageText currentLanguageText = LanguageSwitcherManager.Instance.OnSelectLanguage( Application.systemLanguage );
			SetLanguageFont( currentLanguageText );
			int indexLanguage = 0;
			for(int it = 0; it < LanguageSwitcherManager.Instance.EnabledLanguages.Count; it++)
			{
				if(LanguageSwitcherManager.Instance.EnabledLanguages[it] == currentLanguageText)
				{
					indexLanguage = it;
					break;
				}
			}
			PlayerPrefs.SetInt("Language", indexLanguage);
			bNeedSave = true;
		}
		//[END-Language]
		
		if(bNeedSave)
		{
			PlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// Called by the loading screen when the file-list job finishes. It reads the second rules file
	/// and moves the phase, so the next Update runs CompleteSetup.
	/// </summary>
	public void LoadingDone()
	{
		Rules.RulesManager.Instance().ReadXMLFile( "Data/legacyfiles.xml" );

		m_setupPhase = SetupPhase.POST_RULES;
	}

}
