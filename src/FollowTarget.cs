using UnityEngine;

/// <summary>
/// Keeps this object on its target, at the offset it had when the target was set.
/// </summary>
public class FollowTarget : MonoBehaviour
{
	public Transform target;
	public Vector3 offset = Vector3.zero;

	void LateUpdate()
	{
		if (target != null)
		{
			transform.position = target.position + offset;
		}
	}
}
