/*
 * Attaches a behaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class PrototypeLevelScreen : MonoBehaviour
{
	void Start()
	{
	}

	void Update () 
	{
	}
}
