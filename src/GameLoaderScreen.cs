/*
 * Holds the loading screen until the game loader reports ready, then counts down a short timer
 * and, once the game manager exists and online setup has reached a settled state, chooses the
 * first scene. In the editor it first copies the debug settings onto the game manager. The start
 * scene is checked in order: popup test, a named debug scene, campaign screen when splash screens
 * are skipped, otherwise the landing screen.
 */
using UnityEngine;
using SocialWrapper;

public class GameLoaderScreen : MonoBehaviour
{
    public GameLoader m_gameLoader;

    public GameObject m_connectingIndicator;
    /// <summary>
    /// Seconds to wait after the loader is ready; at 60 fps the default 2 lasts about 120 frames.
    /// </summary>
    public float m_screenTransitionTimer = 2f;

    public string m_debugSceneDef = string.Empty;

    public DebugSettings m_debugSettings = new DebugSettings();

    public void Update() {
        // Wait until game loader indicates loading is complete
        while (!m_gameLoader.Ready)
        {
            return;
        }

        // Now that the game loader has finished we can run this screen
        m_screenTransitionTimer -= Time.deltaTime;
        // Once the timer reaches zero it stays there, so this check repeats every frame until the
        // game manager exists.
        if (m_screenTransitionTimer <= 0 && Singleton<GameManager>.Exists)
        {
            // Any other online state keeps the screen waiting.
            if (Singleton<OnlineManager>.Instance.State == OnlineState.MISSING_NETWORKS ||
                Singleton<OnlineManager>.Instance.State == OnlineState.NEW_USER ||
                Singleton<OnlineManager>.Instance.State == OnlineState.OFFLINE ||
                Singleton<OnlineManager>.Instance.State == OnlineState.ONLINE)
            {
                GameManager gm = Singleton<GameManager>.Instance;

                // set any debug settings
                if (Application.isEditor) {
                    gm.m_debug = m_debugSettings;
                    Application.runInBackground = m_debugSettings.debugRunInBackground;
                }

                // Where should the game flow start?
                if (m_debugSettings.debugTestPopups) {
                    gm.TransitionScene("test_popups", true);
                } else if (!string.IsNullOrEmpty(m_debugSceneDef)) {
                    gm.SessionData.sceneDefinitionName = m_debugSceneDef;

                    // special case for levels
                    if (m_debugSceneDef.Contains("Level")) {
                        // setup test character. In normal game flow this would be set after a character is selected
                        if (!gm.SessionData.characterData.ContainsKey("main_player")) {
                            gm.SessionData.characterData.Add("main_player", "userCharacter");
                            gm.SessionData.characterData.Add("ghost", "ghostCharacter");
                        }
                        gm.TransitionWipe.GetComponent<TransitionMonitor>().TransitionsEnabled = true;
                        gm.TransitionScene("prototype_level", true);
                    } else {
                        gm.TransitionScene(m_debugSceneDef, true);
                    }
                } else if (m_debugSettings.debugSkipSplashScreens) {
                    gm.TransitionScene("campaign_screen", true);
                } else {
                    Singleton<GameManager>.Instance.TransitionScene("LandingScreen", true);
                }
            }
        }
    }
}
