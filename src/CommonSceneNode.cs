using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A track segment: its lanes (lane 0 is the racing line, 1.. lie to one side and -1.. to the
/// other), each a spline with the event nodes along it, and its place in the chain of segments
/// (linked by LevelManager in the scene's order).
/// Without lanes set, the segment's first child spline is lane 0 and holds all its event nodes.
/// </summary>
public class CommonSceneNode : MonoBehaviour
{
	[System.Serializable]
	public class LaneData
	{
		[System.Serializable]
		public class EventNodeData
		{
			public EventNode eventNode;
			public float splinePercentage;
		}

		public int laneID;
		public Spline splinePath;
		public List<EventNodeData> eventNodeList = new List<EventNodeData>();
	}

	[System.NonSerialized]
	public int m_index;
	[System.NonSerialized]
	public CommonSceneNode m_prev;
	[System.NonSerialized]
	public CommonSceneNode m_next;
	public List<LaneData> m_lanes = new List<LaneData>();

	public float DistanceValue { get; set; }

	public LaneData GetLaneData(int laneID)
	{
		BuildLanesIfNeeded();
		return m_lanes.Find(lane => lane.laneID == laneID);
	}

	public virtual void AttachCharacter(GameObject character)
	{
		MovementController movementController = character.GetComponent<MovementController>();
		movementController.m_sceneNode = this;
		movementController.SceneNodeSet();
		movementController.SetSplinePath(GetLaneData(0).splinePath);
	}

	private void BuildLanesIfNeeded()
	{
		if (m_lanes.Count > 0)
			return;

		LaneData lane = new LaneData();
		lane.splinePath = GetComponentInChildren<Spline>();
		foreach (EventNode eventNode in GetComponentsInChildren<EventNode>(true))
		{
			Vector3 closest;
			LaneData.EventNodeData eventNodeData = new LaneData.EventNodeData();
			eventNodeData.eventNode = eventNode;
			lane.splinePath.GetClosestPointOnPath(eventNode.transform.position, 0, out closest, out eventNodeData.splinePercentage);
			lane.eventNodeList.Add(eventNodeData);
		}
		m_lanes.Add(lane);
	}
}
