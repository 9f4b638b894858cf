using UnityEngine;
using Rules;

/// <summary>
/// A campaign map button standing for the node named nodeName. The campaign manager sets its look
/// from the node's state, giving the mission concerned.
/// </summary>
public abstract class INodeButton : MonoBehaviour
{
	public string nodeName;

	public abstract Vector3 GetPosition();
	public abstract void SetComplete(Mission mission);
	public abstract void SetInProgress(Mission mission);
	public abstract void SetCollect(Mission mission);
	public abstract void SetSelectedComplete(Mission mission);
	public abstract void SetSelectedInProgress(Mission mission);
	public abstract void SetDisabled(Mission mission);
	public abstract void SetCooldown(Mission mission);
	public abstract void SetHidden(Mission mission);
	public abstract void SetDescription(string desc);
}
