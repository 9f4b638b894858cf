using UnityEngine;

/// <summary>
/// Ties a spawned world object to its rules definition, its team bits and the object that made it.
/// </summary>
public class ObjectDescription : MonoBehaviour
{
	public Rules.Object ObjectDefinitionReference;
	public uint Allegiance;
	public GameObject Creator;
}
