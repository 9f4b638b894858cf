/*
 * Waits out a delay, then activates a target object and plays its Animation component exactly
 * once.
 */
using UnityEngine;

public class AnimationDelayTimer : MonoBehaviour
{

    public GameObject m_AnimatedObj;
    public float m_delay;

    Animation m_anim;

	bool m_hasPlayed;

    // Use this for initialization
    void Start () 
    {
        m_anim = m_AnimatedObj.GetComponent<Animation>();

        if (!m_anim)
        {
            Debug.Log("Could Not Find Animation Component On The Given GameObject");
        }
	}
	
	// Update is called once per frame
	void Update () 
	{
		// m_delay is consumed in place; m_hasPlayed stops the play branch from repeating on every
		// later frame.
		if (m_delay > 0.0f)
        {
            m_delay -= Time.deltaTime;
        }
        else if(!m_hasPlayed)
        {
            m_AnimatedObj.SetActive(true);
            m_anim.Play();
            m_hasPlayed = true;
        }
	}
}
