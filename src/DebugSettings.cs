using System;

/// <summary>
/// Developer switches. The loader screen hands its own copy to GameManager in the editor; a device
/// build keeps these defaults, with sound and music on.
/// </summary>
[Serializable]
public class DebugSettings
{
	public bool debugTestPopups = false;
	public bool debugRunInBackground = false;
	public bool debugSkipSplashScreens = false;
	public bool debugPlaySFX = true;
	public bool debugPlayMusic = true;
	public bool debugOnline = false;
	public bool debugSkipTutorial = false;
	public bool debugOneButtonMode = false;
	public bool debugRulesLogging = false;
	public bool debugAllBoostsUnocked = false;
	public bool debuGlobalRaceIsFinalHour = false;
	public bool debugEditorStorePurchaseFail = false;
	public bool debugTestGlobalRace = false;
	public string debugEventsOfCharacter = string.Empty;
	public string debugTutorialStep = string.Empty;
}
