/*
 * Connects a button click, or either of two keyboard shortcuts, to scene logic. When a rule event
 * name is set, it fires that event on whichever of a RulesHandle and a ScreenContext the scene
 * controller carries. When a callback name is set, it then sends it as a message to the
 * controller. Both components are cached in Start.
 */
using Rules;
using UnityEngine;

public class GenericButtonCallback : MonoBehaviour
{
    public string m_callbackName;
    public KeyCode m_keyboardShortcut;
    public KeyCode m_keyboardShortcutAlternate;
    public GameObject m_sceneController;
    private RulesHandle m_sceneRulesHandle;
    private ScreenContext m_screenContext;
    public string m_ruleEventToTrigger;

    public void ButtonPress(GameObject go)
    {
        if (this.enabled)
        {
            if (!string.IsNullOrEmpty(this.m_ruleEventToTrigger))
            {
                GameObject mainPlayer = null;
                if (Singleton<LevelManager>.Exists)
                {
                    mainPlayer = Singleton<LevelManager>.Instance.MainPlayer;
                }
                // Both receivers get the event if both exist. The main player is null when no
                // LevelManager exists.
                if (this.m_sceneRulesHandle != null)
                {
                    this.m_sceneRulesHandle.FireEvent(this.m_ruleEventToTrigger, mainPlayer, this.m_sceneRulesHandle.gameObject);
                }
                if (this.m_screenContext != null)
                {
                    this.m_screenContext.FireScreenEvent(this.m_ruleEventToTrigger, base.gameObject);
                }
            }
            if (!string.IsNullOrEmpty(this.m_callbackName))
            {
                // DontRequireReceiver means a callback name with no matching method is ignored.
                this.m_sceneController.SendMessage(this.m_callbackName, base.gameObject, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    private void Start()
    {
        UIEventListener.Get(base.gameObject).onClick += new UIEventListener.VoidDelegate(this.ButtonPress);
        if (this.m_sceneController != null)
        {
            this.m_sceneRulesHandle = this.m_sceneController.GetComponent<RulesHandle>();
            this.m_screenContext = this.m_sceneController.GetComponent<ScreenContext>();
        }
    }

    private void Update()
    {
        // Shortcut presses pass a null sender, unlike clicks, which pass the button.
        if (Input.GetKeyDown(this.m_keyboardShortcut) || Input.GetKeyDown(this.m_keyboardShortcutAlternate))
        {
            this.ButtonPress(null);
        }
    }
}
