using UnityEngine;

/// <summary>
/// Marks an object that follows another (CullingCamera's anchor); a culled object's is removed
/// when it is restored.
/// </summary>
public class FollowTarget : MonoBehaviour
{
}
