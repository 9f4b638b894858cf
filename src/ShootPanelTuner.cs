/*
 * Adds tunable PanelRange and MaxAngle fields; Start and Update are empty.
 */
using UnityEngine;

public class ShootPanelTuner : EasyTouchPanelTuner
{
	public float PanelRange = 150f;
	public float MaxAngle = 45.0f;

	void Start()
	{
	}

	void Update()
	{
	}
}
