using UnityEngine;

/// <summary>
/// A race track segment (on the segment's root object, where rules find it).
/// </summary>
public class SceneNode : CommonSceneNode
{
	public void AttachAndRelocateCharacter(GameObject character, float totalDistance, float splinePercentage)
	{
		AttachCharacter(character);
		character.transform.position = GetLaneData(0).splinePath.GetPointAtPercentage(splinePercentage);
		character.GetComponent<MovementController>().SetProgress(totalDistance, splinePercentage);
	}

	public EventNode GetGameplayEventByName(string eventName)
	{
		foreach (LaneData.EventNodeData eventNodeData in GetLaneData(0).eventNodeList)
		{
			if (eventNodeData.eventNode.name == eventName)
				return eventNodeData.eventNode;
		}
		return null;
	}

	/// <summary>
	/// The length of the event: from the node to its end node, or to the end of the segment.
	/// </summary>
	public float GetGameplayEventNodeDistance(EventNode eventNode)
	{
		EventNode endNode = GetGameplayEventEndNode(eventNode);
		if (endNode != null)
			return endNode.dist - eventNode.dist;
		return DistanceValue + GetLaneData(0).splinePath.PathLength - eventNode.dist;
	}

	public EventNode GetGameplayEventEndNode(EventNode eventNode)
	{
		return string.IsNullOrEmpty(eventNode.m_endNodeName) ? null : GetGameplayEventByName(eventNode.m_endNodeName);
	}
}
