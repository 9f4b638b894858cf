using System.Collections.Generic;
using UnityEngine;
using Rules;

/// <summary>
/// Runs a campaign map: the node buttons register with it, it shows each node's state from the
/// player's progress (a node is complete once its first mission is won, and open once the node
/// before it is complete and its own conditions hold), and hands taps on to the screen. It also
/// places the online players' avatars at their campaign levels.
/// </summary>
public class CampaignManager : Singleton<CampaignManager>
{
	/// <summary>
	/// A mission and where it sits.
	/// </summary>
	public class MissionDesc
	{
		public Campaign campaign;
		public Node node;
		public Mission mission;
	}

	/// <summary>
	/// The missions won, by name.
	/// </summary>
	public class CampaignProgress
	{
		private HashSet<string> m_completedMissions = new HashSet<string>();

		public void SetMissionComplete(string missionName, bool complete)
		{
			if (complete)
			{
				m_completedMissions.Add(missionName);
			}
			else
			{
				m_completedMissions.Remove(missionName);
			}
		}

		public bool IsMissionComplete(string missionName)
		{
			return m_completedMissions.Contains(missionName);
		}
	}

	public List<OnlineUser> campaignOnlineUsers = new List<OnlineUser>();

	private CampaignCallbacks m_callbacks;
	private Campaign m_campaign;
	private CampaignProgress m_progress;
	private Dictionary<Node, NodeButton> m_nodeButtons = new Dictionary<Node, NodeButton>();

	private UIPanel m_avatarPanel;
	private GameObject m_avatarClusterPrefab;
	private Vector3 m_startPosition;
	private List<GameObject> m_avatarClusters = new List<GameObject>();

	public void Initialize(CampaignCallbacks callbacks, string campaignName, CampaignProgress progress)
	{
		m_callbacks = callbacks;
		m_campaign = RulesManager.Instance().GetByName<Campaign>(campaignName, true);
		m_progress = progress;
	}

	public void RegisterNodeButton(NodeButton nodeButton)
	{
		Node node = nodeButton.node;
		if (node == null)
		{
			Debug.LogError("CampaignManager: node button " + nodeButton.name + " names no node");
			return;
		}

		m_nodeButtons[node] = nodeButton;
		m_callbacks.OnRegisterNodeButton(nodeButton);
		RefreshNodeButton(node, nodeButton);
	}

	void RefreshNodeButton(Node node, NodeButton nodeButton)
	{
		List<Mission> completed = node.missionList.FindAll(m => m_progress.IsMissionComplete(m.name));
		nodeButton.SetMissionsCompleted(node.missionList, completed);

		Mission mission = NextMission(node);
		if (IsNodeComplete(node))
		{
			nodeButton.SetComplete(mission);
		}
		else if (IsNodeAvailable(node))
		{
			nodeButton.SetInProgress(mission);
		}
		else
		{
			nodeButton.SetDisabled(mission);
			// A node the map has reached but whose conditions fail stays tappable: the tap shows
			// what it lacks (SelectLockedMission).
			int index = m_campaign.nodeList.IndexOf(node);
			UIButton button = nodeButton.GetComponent<UIButton>();
			if (button != null && (index == 0 || IsNodeComplete(m_campaign.nodeList[index - 1])))
			{
				button.isEnabled = true;
			}
		}
	}

	/// <summary>
	/// The first mission not yet won, or the last one when all are.
	/// </summary>
	Mission NextMission(Node node)
	{
		if (node.missionList.Count == 0)
		{
			return null;
		}
		Mission next = node.missionList.Find(m => !m_progress.IsMissionComplete(m.name));
		return next ?? node.missionList[node.missionList.Count - 1];
	}

	public bool IsNodeComplete(Node node)
	{
		return node.missionList.Count > 0 && m_progress.IsMissionComplete(node.missionList[0].name);
	}

	public bool IsNodeAvailable(Node node)
	{
		int index = m_campaign.nodeList.IndexOf(node);
		if (index > 0 && !IsNodeComplete(m_campaign.nodeList[index - 1]))
		{
			return false;
		}
		return node.conditions.Evaluate("CampaignManager.IsNodeAvailable", node, node);
	}

	public GameObject GetGameObjectFromNode(Node node, out NodeButton nodeButton)
	{
		if (!m_nodeButtons.TryGetValue(node, out nodeButton))
		{
			return null;
		}
		return nodeButton.gameObject;
	}

	/// <summary>
	/// Open nodes go to the screen as the mission to race, others as locked.
	/// </summary>
	public void NodeButtonPressed(GameObject buttonObject)
	{
		NodeButton nodeButton = buttonObject.GetComponent<NodeButton>();
		Node node = nodeButton.node;

		MissionDesc missionDesc = new MissionDesc();
		missionDesc.campaign = m_campaign;
		missionDesc.node = node;
		missionDesc.mission = NextMission(node);

		if (IsNodeAvailable(node))
		{
			m_callbacks.SelectMission(missionDesc);
		}
		else
		{
			m_callbacks.SelectLockedMission(missionDesc);
		}
	}

	/// <summary>
	/// Level 0 is the start of the map; level n is the n-th node.
	/// </summary>
	public Vector3 GetAvatarPosition(int campaignLevel)
	{
		if (campaignLevel <= 0 || m_campaign.nodeList.Count == 0)
		{
			return m_startPosition;
		}

		Node node = m_campaign.nodeList[Mathf.Min(campaignLevel, m_campaign.nodeList.Count) - 1];
		NodeButton nodeButton;
		if (m_nodeButtons.TryGetValue(node, out nodeButton))
		{
			return nodeButton.GetPosition();
		}
		return m_startPosition;
	}

	public void SetupCampaignAvatarData(List<OnlineUser> onlineUsers, UIPanel avatarPanel, GameObject avatarClusterPrefab, Vector3 startPosition)
	{
		campaignOnlineUsers = onlineUsers;
		m_avatarPanel = avatarPanel;
		m_avatarClusterPrefab = avatarClusterPrefab;
		m_startPosition = startPosition;
	}

	public void ResetAvatarClusters()
	{
		foreach (GameObject cluster in m_avatarClusters)
		{
			Destroy(cluster);
		}
		m_avatarClusters.Clear();
	}

	/// <summary>
	/// One cluster a campaign level with players on it, showing their pictures.
	/// </summary>
	public void SetupOnlineUserAvatars()
	{
		if (m_avatarClusterPrefab == null)
		{
			return;
		}

		Dictionary<int, List<OnlineUser>> usersByLevel = new Dictionary<int, List<OnlineUser>>();
		foreach (OnlineUser user in campaignOnlineUsers)
		{
			if (user == null || string.IsNullOrEmpty(user.socialID))
			{
				continue;
			}
			if (!usersByLevel.ContainsKey(user.CampaignLevel))
			{
				usersByLevel.Add(user.CampaignLevel, new List<OnlineUser>());
			}
			usersByLevel[user.CampaignLevel].Add(user);
		}

		foreach (KeyValuePair<int, List<OnlineUser>> level in usersByLevel)
		{
			GameObject cluster = Instantiate(m_avatarClusterPrefab) as GameObject;
			if (m_avatarPanel != null)
			{
				cluster.transform.parent = m_avatarPanel.transform;
			}
			cluster.transform.position = GetAvatarPosition(level.Key);
			cluster.SetActive(true);

			UITexture[] pictures = cluster.GetComponentsInChildren<UITexture>(true);
			for (int i = 0; i < pictures.Length; ++i)
			{
				pictures[i].gameObject.SetActive(i < level.Value.Count);
				if (i < level.Value.Count)
				{
					level.Value[i].GetPicture(pictures[i]);
				}
			}
			m_avatarClusters.Add(cluster);
		}
	}
}
