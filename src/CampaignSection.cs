using UnityEngine;

public class CampaignSection : Spline
{
    public bool m_adjustPositions = true;
    public Color m_sectionColor = Color.white;
    public GameObject[] m_nodes = new GameObject[0];
	public bool m_adjustColor;

    /// <summary>
    /// Number of dots placed between each pair of adjacent nodes.
    /// </summary>
    public int m_dotsPerInterval = 3;    // Used to apply number of dots to show between nodes

    public CampaignSection m_nextSection;
    public bool m_createDottedPath;
    public GameObject m_dottedPathNodePrefab;

    public GameObject[] m_dottedPath = new GameObject[0];
}
