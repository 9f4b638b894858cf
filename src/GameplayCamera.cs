using System.Collections.Generic;
using Rules;
using UnityEngine;

/// <summary>
/// The race camera ("Main Camera"): follows its target as its current camera policy says, and
/// keeps the policies it was switched to so it can go back to the previous one.
/// </summary>
public class GameplayCamera : MonoBehaviour
{
	public Vector3 m_followOffset = new Vector3(0f, 3f, -6f);
	public float m_followSharpness = 5f;

	private List<CameraPolicy> m_policyHistory = new List<CameraPolicy>();
	private GameObject m_target;

	public void SwitchToCameraPolicy(CameraPolicy policy, GameObject target)
	{
		m_policyHistory.Add(policy);
		m_target = target;
	}

	public void SwitchToPreviousCameraPolicy(GameObject target)
	{
		if (m_policyHistory.Count > 1)
		{
			m_policyHistory.RemoveAt(m_policyHistory.Count - 1);
		}
		m_target = target;
	}

	/// <summary>
	/// Puts the camera where it should be at once, without blending.
	/// </summary>
	public void SetPerfectFrame()
	{
		Follow(1f);
	}

	void LateUpdate()
	{
		Follow(Mathf.Clamp01(Time.deltaTime * m_followSharpness));
	}

	private void Follow(float blend)
	{
		if (m_target == null)
			return;

		Vector3 desiredPosition = m_target.transform.position + m_target.transform.rotation * m_followOffset;
		transform.position = Vector3.Lerp(transform.position, desiredPosition, blend);
		transform.LookAt(m_target.transform.position);
	}
}
