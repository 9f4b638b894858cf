using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Event trigger agent listens for certain events to occur in Level manager. 
/// When certain events occur do certain things.
/// </summary>
public sealed class EventTriggerAgent : MonoBehaviour 
{
	private MovementController m_target;

    //Workaround for serialization not supporting keyvaluepair<,>, List<KeyValuePair<,>>, List<Dictionary<,>>, etc.
    public Dictionary<string, Rules.EventTriggerAgent> m_eventTriggers = new Dictionary<string, Rules.EventTriggerAgent>(StringComparer.Ordinal);
	public List<Rules.EventTriggerAgent> m_eventTriggerList = new List<Rules.EventTriggerAgent>();
	/// <summary>
	/// Matched to m_eventTriggerList by position, so both must keep the same count.
	/// </summary>
	private List<int> m_eventTriggerSearchIndices = new List<int>();

	public EventTriggerAgent() {}
	
	// Use this for initialization
	public void Start () 
    { 
        m_target = this.gameObject.GetComponent<MovementController>();
        Singleton<LevelManager>.Instance.GetCallbacks<LevelManagerCallbacks>().OnLevelComplete += levelEvent_OnLevelCompleteEvent;
	}
	
	// Update is called once per frame
	public void Update () 
    {
        //This catch is only for when a level restarts. The singleton for some reason is not destroyed, so this will crash in execution order. Could use start everytime, but thats unnecessarily expensive.
        if(Singleton<LevelManager>.Exists)
		    EventTriggerTest();
	}
	
	public void SetEventTriggers(List<Rules.EventTriggerAgent> eventTriggers)
	{
		foreach(Rules.EventTriggerAgent evTrig in eventTriggers)
		{
            // Tags must be unique; Add throws ArgumentException on a repeated tag.
            m_eventTriggers.Add(evTrig.tag, evTrig);
            m_eventTriggerSearchIndices.Add(0);
		}

        m_eventTriggerList = new List<Rules.EventTriggerAgent>(m_eventTriggers.Values);
	}

	public Rules.EventTriggerAgent GetEventTriggerAgentByTag(string name)
	{
        Rules.EventTriggerAgent retVal = null;

		// A missing tag leaves retVal null. Tags match case-sensitively.
		m_eventTriggers.TryGetValue(name, out retVal);

		return retVal;
	}

	public void ResetEventTriggerSearchIndices()
	{
		for(int i = 0; i < m_eventTriggerList.Count; ++i)
		{
			// Zero makes the next test search each trigger's nodes from the start.
			m_eventTriggerSearchIndices[i] = 0;
		}
	}
	
	public void EventTriggerTest()
	{
        if(null == Singleton<LevelManager>.Instance)
        {
            return;
        }
        
        for(int i = 0; i < m_eventTriggerList.Count; ++i)
		{
            Rules.EventTriggerAgent evTrig = m_eventTriggerList[i];
			List<EventNode> outEventNodes = null;
            
			// The search looks ahead of the object by each trigger's distance, so with 120
			// travelled and a distance of 30 it checks nodes up to 150; the returned index is kept
			// so the next frame resumes from there.
			m_eventTriggerSearchIndices[i] = Singleton<LevelManager>.Instance.EventNodeDistanceCheck(this.gameObject, evTrig.eventName, m_target.TotalDistanceTravelled + evTrig.distance, m_eventTriggerSearchIndices[i], out outEventNodes);
			
			for(int j = 0; j < outEventNodes.Count; ++j)
			{
				EventNode node = outEventNodes[j];
				
				node.Trigger(this.gameObject, evTrig.eventName);
			}
		}
	}
	
	private void levelEvent_OnLevelCompleteEvent()
    {
        if(this != null)
        {
        }
    }
}
