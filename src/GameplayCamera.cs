using System.Collections.Generic;
using Rules;
using UnityEngine;
using Utilities;

/// <summary>
/// The race camera ("Main Camera"): follows its target at the current camera policy's offset
/// (in the target's frame), blending there over the policy's blend time; a FIXED policy stays
/// where it is. It keeps the policies it was switched to, to go back to the previous one.
/// </summary>
public class GameplayCamera : MonoBehaviour
{
	private List<CameraPolicy> m_policyHistory = new List<CameraPolicy>();
	private GameObject m_target;

	public void SwitchToCameraPolicy(CameraPolicy policy, GameObject target)
	{
		m_policyHistory.Add(policy);
		m_target = target;
		if (policy.fieldOfView > 0f)
		{
			camera.fieldOfView = policy.fieldOfView;
		}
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
		if (m_policyHistory.Count > 0)
		{
			float blendTime = m_policyHistory[m_policyHistory.Count - 1].blendTime;
			Follow(blendTime > 0f ? Mathf.Clamp01(Time.deltaTime / blendTime) : 1f);
		}
	}

	private void Follow(float blend)
	{
		if (m_target == null || m_policyHistory.Count == 0)
			return;

		CameraPolicy policy = m_policyHistory[m_policyHistory.Count - 1];
		if (policy.type == CameraPolicyType.FIXED)
			return;

		Vector3 desiredPosition = m_target.transform.position + m_target.transform.rotation * StringParseHelper.ParseVector3(policy.offset);
		transform.position = Vector3.Lerp(transform.position, desiredPosition, blend);
		transform.LookAt(m_target.transform.position);
	}
}
