/*
 * Serializable record naming a campaign, node and mission by string.
 */
using UnityEngine;

[System.Serializable]
public class LevelEntryData 
{
	public string campaign;
	public string node;
	public string mission;
}
