using System.Collections;
using Rules;
using UnityEngine;

/// <summary>
/// The level life cycle hooks LevelManager calls; a game derives from it (LevelManagerCallbacks).
/// OnLevelComplete is raised by the rules at the end of a mission and already runs
/// levelEvent_OnLevelComplete; others add themselves to it.
/// </summary>
public class CommonLevelManagerCallbacks
{
	public delegate void LevelEventHandler();

	public LevelEventHandler OnLevelComplete;

	public CommonLevelManagerCallbacks()
	{
		OnLevelComplete = levelEvent_OnLevelComplete;
	}

	public virtual void OnEnterGameScene()
	{
	}

	public virtual void OnLeaveGameScene()
	{
	}

	public virtual void levelEvent_OnLevelStart()
	{
	}

	public virtual void levelEvent_OnLevelComplete()
	{
	}

	public virtual GameObject SpawnPlayer(PlayerSpawn playerSpawnData)
	{
		return null;
	}

	public virtual void SetupPlayer(PlayerSpawn spawnData, GameObject playerObject)
	{
	}

	public virtual void SetupMainPlayer(PlayerSpawn spawnData, GameObject playerObject)
	{
	}

	public virtual void SetupNonUserPlayer(PlayerSpawn spawnData, GameObject playerObject)
	{
	}

	public virtual void RegisterEventNodeCallback(CommonSceneNode.LaneData.EventNodeData eventNodeData, Spline spline)
	{
	}

	/// <summary>
	/// A racer entered a scene node: the node after it is switched on, so the track ahead exists.
	/// </summary>
	protected void entityEvent_OnChangeSceneNode(Hashtable data)
	{
		CommonSceneNode sceneNode = data["sceneNode"] as CommonSceneNode;
		if (sceneNode != null && sceneNode.m_next != null && !sceneNode.m_next.gameObject.activeSelf)
		{
			sceneNode.m_next.gameObject.SetActive(true);
		}
	}
}
