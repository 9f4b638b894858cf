/*
 * Medal button that holds a mission index and slides a pointer toward a fixed offset from the
 * medal when selected. Select records the pointer's start and a travel time from distance over
 * speed. Update then interpolates over that time, and Deselect stops it.
 */
using UnityEngine;

public class SelectableMedalWidget : ModuleContext
{
	public int m_missionID;

	public GameObject m_pointer;
	public Vector3 m_pointerOffsetPosition = Vector3.zero;
	public float m_pointerMovementSpeed = 10.0f;

	Vector3 m_initialPosition = Vector3.zero;
	Vector3 m_finalPosition = Vector3.zero;

	float m_moveTime;
	float m_moveTimer;

	bool m_selected;

	public void Start()
	{
		m_finalPosition = transform.position + m_pointerOffsetPosition;

	}

	public void Update()
	{
		if(m_selected)
		{
			m_moveTimer += Time.deltaTime;
			// A zero travel time jumps straight to t = 1; for example, a distance of 5 at speed 10
			// takes 0.5 seconds.
			float t = m_moveTime > 0.0f ? m_moveTimer / m_moveTime : 1.0f;
			m_pointer.transform.position = Vector3.Lerp(m_initialPosition, m_finalPosition, t);
		}
	}


	public void Deselect()
	{
		m_selected = false; 
		m_moveTime = 0.0f;
		m_moveTimer = 0.0f;
	}

	public void Select()
	{
		if(!m_selected && m_pointer != null)
		{
			m_selected = true;
			m_initialPosition = m_pointer.transform.position;
			m_moveTime = (m_finalPosition - m_initialPosition).magnitude / m_pointerMovementSpeed;
			m_moveTimer = 0.0f;
		}

	}

	public void OnDrawGizmos()
	{
		Debug.DrawLine(transform.position, transform.position + m_pointerOffsetPosition);
	}
}
