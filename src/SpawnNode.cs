using UnityEngine;

/// <summary>
/// A place in the level where a racer is spawned; found by its object's tag.
/// </summary>
public class SpawnNode : MonoBehaviour
{
}
