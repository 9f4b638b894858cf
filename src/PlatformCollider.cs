using UnityEngine;

/// <summary>
/// Marks a collider a character can stand on.
/// </summary>
public class PlatformCollider : MonoBehaviour
{
}
