using System.Collections.Generic;
using Rules;
using UnityEngine;

/// <summary>
/// The race level: links the track's scene nodes, registers their event nodes by trigger event,
/// spawns and sets up the racers through the level callbacks ([0] is the main player) and answers
/// the event triggers' distance checks.
/// </summary>
public class LevelManager : Singleton<LevelManager>
{
	private CommonLevelManagerCallbacks m_callbacks;
	private List<GameObject> m_players = new List<GameObject>();
	private List<CommonSceneNode> m_sceneNodes = new List<CommonSceneNode>();
	private List<EventNode> m_eventNodes = new List<EventNode>();
	private Dictionary<string, List<EventNode>> m_eventNodesByName = new Dictionary<string, List<EventNode>>();
	private Dictionary<string, HashSet<EventNode>> m_triggeredEventNodes = new Dictionary<string, HashSet<EventNode>>();
	private Dictionary<PrefabGroupLayer, int> m_nodeToActivate = new Dictionary<PrefabGroupLayer, int>();
	private Dictionary<PrefabGroupLayer, int> m_nodeToDeactivate = new Dictionary<PrefabGroupLayer, int>();

	public GameObject MainPlayer { get; private set; }
	public List<GameObject> Players { get { return m_players; } }
	public GameplayCamera GameplayCamera { get; private set; }
	public Rules.Scene SceneDefinition { get; private set; }
	public bool SettingUpLevel { get; private set; }

	public T GetCallbacks<T>() where T : CommonLevelManagerCallbacks
	{
		return (T)m_callbacks;
	}

	public void Initialize(CommonLevelManagerCallbacks callbacks, string mainPlayerName)
	{
		SettingUpLevel = true;
		m_callbacks = callbacks;
		SessionData sessionData = Singleton<GameManager>.Instance.SessionData;
		SceneDefinition = RulesManager.Instance().GetByName<Rules.Scene>(sessionData.sceneDefinitionName, true);
		GameplayCamera = FindObjectOfType(typeof(GameplayCamera)) as GameplayCamera;

		BuildSceneNodes();

		// The characterData keys are the lower-case spawn names ("main_player", "ghost").
		string mainPlayerKey = mainPlayerName.ToLower();
		foreach (PlayerSpawn playerSpawn in RulesManager.Instance().GetAllOfType<PlayerSpawn>())
		{
			if (!sessionData.characterData.ContainsKey(playerSpawn.player))
				continue;

			GameObject playerObject = m_callbacks.SpawnPlayer(playerSpawn);
			m_callbacks.SetupPlayer(playerSpawn, playerObject);
			if (playerSpawn.player == mainPlayerKey)
			{
				MainPlayer = playerObject;
				m_players.Insert(0, playerObject);
				m_callbacks.SetupMainPlayer(playerSpawn, playerObject);
			}
			else
			{
				m_players.Add(playerObject);
				m_callbacks.SetupNonUserPlayer(playerSpawn, playerObject);
			}

			playerObject.GetComponent<MovementController>().m_sceneNode = m_sceneNodes[0];
			EntityController entityController = playerObject.GetComponent<EntityController>();
			entityController.OnEvent(entityController.OnPlayerSpawned, null);
		}

		m_callbacks.OnEnterGameScene();
		SettingUpLevel = false;
	}

	/// <summary>
	/// Links the scene nodes in the scene's order, sums their distances and registers their event
	/// nodes.
	/// </summary>
	private void BuildSceneNodes()
	{
		float distance = 0f;
		foreach (CommonSceneNode sceneNode in FindObjectsOfType(typeof(CommonSceneNode)) as CommonSceneNode[])
		{
			sceneNode.m_index = m_sceneNodes.Count;
			sceneNode.m_prev = m_sceneNodes.Count > 0 ? m_sceneNodes[m_sceneNodes.Count - 1] : null;
			if (sceneNode.m_prev != null)
				sceneNode.m_prev.m_next = sceneNode;
			sceneNode.DistanceValue = distance;
			m_sceneNodes.Add(sceneNode);

			for (int laneID = 0; sceneNode.GetLaneData(laneID) != null; laneID++)
				RegisterLane(sceneNode, sceneNode.GetLaneData(laneID));
			for (int laneID = -1; sceneNode.GetLaneData(laneID) != null; laneID--)
				RegisterLane(sceneNode, sceneNode.GetLaneData(laneID));

			distance += sceneNode.GetLaneData(0).splinePath.PathLength;
		}

		m_eventNodes.Sort((a, b) => a.dist.CompareTo(b.dist));
		for (int i = 0; i < m_eventNodes.Count; i++)
		{
			if (m_eventNodes[i].m_ID == 0)
				m_eventNodes[i].m_ID = i + 1;
			foreach (string eventName in m_eventNodes[i].m_eventNames)
			{
				if (!m_eventNodesByName.ContainsKey(eventName))
					m_eventNodesByName.Add(eventName, new List<EventNode>());
				m_eventNodesByName[eventName].Add(m_eventNodes[i]);
			}
		}
	}

	private void RegisterLane(CommonSceneNode sceneNode, CommonSceneNode.LaneData laneData)
	{
		foreach (CommonSceneNode.LaneData.EventNodeData eventNodeData in laneData.eventNodeList)
		{
			eventNodeData.eventNode.dist = sceneNode.DistanceValue + eventNodeData.splinePercentage * laneData.splinePath.PathLength;
			m_eventNodes.Add(eventNodeData.eventNode);
			m_callbacks.RegisterEventNodeCallback(eventNodeData, laneData.splinePath);
		}
	}

	public SpawnNode GetSceneSpawnNodeWithTag(string spawnTag)
	{
		foreach (SpawnNode spawnNode in FindObjectsOfType(typeof(SpawnNode)) as SpawnNode[])
		{
			if (spawnNode.gameObject.tag == spawnTag)
				return spawnNode;
		}
		return null;
	}

	public float GetDistOfEventNode(EventNode eventNode)
	{
		return eventNode.dist;
	}

	/// <summary>
	/// Hands out the nodes answering eventName from startIndex up to the distance upTo that have
	/// not been triggered for the object yet, and returns where the next search starts.
	/// </summary>
	public int EventNodeDistanceCheck(GameObject triggerObject, string eventName, float upTo, int startIndex, out List<EventNode> eventNodes)
	{
		eventNodes = new List<EventNode>();
		List<EventNode> nodes;
		if (!m_eventNodesByName.TryGetValue(eventName, out nodes))
			return startIndex;

		HashSet<EventNode> triggered = GetTriggeredEventNodes(triggerObject, eventName);
		int index = startIndex;
		for (; index < nodes.Count && nodes[index].dist <= upTo; index++)
		{
			if (triggered.Add(nodes[index]))
				eventNodes.Add(nodes[index]);
		}
		return index;
	}

	/// <summary>
	/// Lets the nodes from distance from to distance to (-1: the end) trigger again for the
	/// object, for eventName, and give their statuses again.
	/// </summary>
	public void ClearEventNodeTriggersInDistRange(GameObject triggerObject, float from, float to, string eventName)
	{
		HashSet<EventNode> triggered = GetTriggeredEventNodes(triggerObject, eventName);
		foreach (EventNode eventNode in m_eventNodes)
		{
			if (eventNode.dist >= from && (to < 0f || eventNode.dist <= to))
			{
				triggered.Remove(eventNode);
				eventNode.ResetTrigger(triggerObject);
			}
		}
	}

	private HashSet<EventNode> GetTriggeredEventNodes(GameObject triggerObject, string eventName)
	{
		string key = triggerObject.GetInstanceID() + ":" + eventName;
		if (!m_triggeredEventNodes.ContainsKey(key))
			m_triggeredEventNodes.Add(key, new HashSet<EventNode>());
		return m_triggeredEventNodes[key];
	}

	/// <summary>
	/// Switches on the layer's group (the scene node's child named after the layer) in the next
	/// scene node; the first node's groups start on.
	/// </summary>
	public void ActivateNextNode(PrefabGroupLayer layer)
	{
		SetLayerGroupActive(layer, m_nodeToActivate, true);
	}

	/// <summary>
	/// Switches off the layer's group in the oldest scene node that still has it on.
	/// </summary>
	public void DeactivateNode(PrefabGroupLayer layer)
	{
		SetLayerGroupActive(layer, m_nodeToDeactivate, false);
	}

	private void SetLayerGroupActive(PrefabGroupLayer layer, Dictionary<PrefabGroupLayer, int> nodeIndices, bool active)
	{
		int index;
		if (!nodeIndices.TryGetValue(layer, out index))
			index = active ? 1 : 0;
		if (index < m_sceneNodes.Count)
		{
			Transform group = m_sceneNodes[index].transform.Find(layer.ToString());
			if (group != null)
				group.gameObject.SetActive(active);
		}
		nodeIndices[layer] = index + 1;
	}
}
