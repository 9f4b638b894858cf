using System;
using UnityEngine;

/// <summary>
/// A way of moving that a movement controller switches between. Subclasses carry [Type], have a
/// public parameterless constructor and a unique class name, which rules use to select them.
/// </summary>
public class MovementBehaviour
{
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public class TypeAttribute : Attribute
	{
	}

	public static ClassList<TypeAttribute> MovementBehaviourTypes = new ClassList<TypeAttribute>();

	protected CommonMovementController m_owner;

	public virtual void OnEnterBehaviour(CommonMovementController owner)
	{
		m_owner = owner;
	}

	public virtual void OnExitBehaviour()
	{
	}

	public virtual void UpdateBehaviour()
	{
	}

	public virtual void CalculateVelocityAndHeading(ref Vector3 velocity, ref Vector3 heading)
	{
		velocity = Vector3.zero;
	}

	public virtual void CleanUp()
	{
		m_owner = null;
	}
}
