/*
 * Keeps a running time score, advanced in Update only while the rules report an active status and
 * no pause_time status; ResetTimeScore sets it outright for rewinds.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameplayStatTracker : MonoBehaviour {

    private float           m_timeScore;

    private RulesHandle     m_rulesHandle;
	
    public void Start()
    {
        m_rulesHandle = gameObject.GetComponent<RulesHandle>();
    }

	public void Update ()
    {
       UpdateTimeScore();
	}
	
    public void ResetTimeScore(float time)
    {
        m_timeScore = time;
    }
    private void UpdateTimeScore()
    {
        // check status to see if we need to check for updating
        List<Rules.StatusInstance> statusInstanceList = new List<Rules.StatusInstance>();

        if (m_rulesHandle.RulesMixin.HasStatusWithTag("active", ref statusInstanceList))
        {
            if (!m_rulesHandle.RulesMixin.HasStatusWithTag("pause_time", ref statusInstanceList))
            {
                // Adds frame time, so the score counts seconds.
                m_timeScore += Time.deltaTime;
            }
        }
    }

    public float GetTimeScore()
    {
        return m_timeScore;
    }
}
