/*
 * Saves and restores the campaign camera's local position through a CampaignScrollPosition object
 * owned by the caller. The caller registers it, StoreScrollPosition copies the camera position in,
 * and RestoreScrollPosition writes it back.
 */
using UnityEngine;
using System;

// Stores garbage, I don't like extra things getting "cleaned up"
public class CampaignScrollPosition
{
    public float? xpos;
    public float? ypos;
    public float? zpos;

    public CampaignScrollPosition() { }
}

[Serializable]
public class CampaignScrollHelper : MonoBehaviour
{
    private CampaignScrollPosition m_scrollPosition;
    public Camera CampaignCamera;

    /// <summary>
    /// Returns true only when x and y are set; z is not checked.
    /// </summary>
    public bool RegisterScrollPositionStorage( CampaignScrollPosition values )
    {
        m_scrollPosition = values;

        return (m_scrollPosition.xpos.HasValue && m_scrollPosition.ypos.HasValue);
    }

    public void SetScrollPosition( float xpos, float ypos, float zpos )
    {
        if ( m_scrollPosition == null )
        {
            Debug.LogError( "Your screen context needs to register a CampaignScrollPosition object" );
            return;
        }

        m_scrollPosition.xpos = xpos;
        m_scrollPosition.ypos = ypos;
        m_scrollPosition.zpos = zpos;

        // Moves the camera right away to the new values.
        RestoreScrollPosition();
    }

    // Must register vars you'd like to save before calling restore
    public void StoreScrollPosition()
    {
        if ( m_scrollPosition == null )
        {
            Debug.LogError( "Your screen context needs to register a CampaignScrollPosition object" );
            return;
        }

        m_scrollPosition.xpos = CampaignCamera.gameObject.transform.localPosition.x;
        m_scrollPosition.ypos = CampaignCamera.gameObject.transform.localPosition.y;
        m_scrollPosition.zpos = CampaignCamera.gameObject.transform.localPosition.z;
    }

    // Must register vars you'd like to save before calling restore
    public void RestoreScrollPosition()
    {
        // Needs a registered object with all three values set; an unset value throws on .Value.
        CampaignCamera.gameObject.transform.localPosition = new Vector3(
            m_scrollPosition.xpos.Value,
            m_scrollPosition.ypos.Value,
            m_scrollPosition.zpos.Value
        );
    }
}
