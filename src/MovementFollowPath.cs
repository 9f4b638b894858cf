using UnityEngine;

/// <summary>
/// Moves the racer along its scene node's spline at its forward speed, and hands it to the next
/// scene node at the end of the path. Its speed curve advances while it races as its clock runs: a
/// status tagged "active" and none tagged "pause_time".
/// </summary>
[MovementBehaviour.Type]
public class MovementFollowPath : MovementBehaviour
{
	private const float LOOK_AHEAD_DISTANCE = 2.0f;
	private const float END_OF_PATH_PERCENTAGE = 0.999f;

	private Spline m_spline;

	public void SetPathControlPoints(Spline spline)
	{
		m_spline = spline;
	}

	public override void UpdateBehaviour()
	{
		Rules.RulesMixin rulesMixin = m_owner.GetComponent<RulesHandle>().RulesMixin;
		if (m_owner.SpeedModel != null && rulesMixin.HasStatusWithTag("active") && !rulesMixin.HasStatusWithTag("pause_time"))
		{
			m_owner.SpeedModel.UpdateCurveTime(Time.deltaTime);
		}

		Vector3 closest;
		float percentage;
		m_spline.GetClosestPointOnPath(m_owner.transform.position, 0, out closest, out percentage);
		if (percentage >= END_OF_PATH_PERCENTAGE)
		{
			((MovementController)m_owner).ReachedEndOfPath();
		}
	}

	public override void CalculateVelocityAndHeading(ref Vector3 velocity, ref Vector3 heading)
	{
		Vector3 position = m_owner.transform.position;
		Vector3 closest;
		float percentage;
		m_spline.GetClosestPointOnPath(position, 0, out closest, out percentage);

		Vector3 target = m_spline.GetPointAtPercentage(percentage + LOOK_AHEAD_DISTANCE / m_spline.PathLength);
		Vector3 direction = target - position;
		if (direction.sqrMagnitude < 0.0001f)
		{
			direction = m_spline.GetPointAtPercentage(1f) - m_spline.GetPointAtPercentage(END_OF_PATH_PERCENTAGE);
		}

		heading = direction.normalized;
		velocity = heading * CommonMovementController.GetForwardSpeed(m_owner);
	}
}
