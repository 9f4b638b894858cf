using UnityEngine;

public class CampaignUICamera : MonoBehaviour
{
    public float m_desiredWidth;
    public UIRoot m_uiRoot;

    /// <summary>
    /// Height is scaled by the screen aspect so the visible width stays fixed; with a width of 1024
    /// on a 1080x1920 screen, the height is 568.
    /// </summary>
    public void Start()
    {
        // set the UI height so that we maintain a consistent available size to work with
        if (m_uiRoot != null)
            m_uiRoot.manualHeight = (int)(((float)Screen.height / (float)Screen.width) * m_desiredWidth);
    }
}
