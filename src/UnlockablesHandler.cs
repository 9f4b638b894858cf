/*
 * Shows or hides GameObjects according to whether their UnlockType is unlocked in the
 * TutorialManager, looked up by the enum's name. Start applies this once to pairs with
 * m_autoSetup. Update reapplies it every frame to pairs with m_update, so it reasserts their state
 * after any Lock or Unlock. Every live handler is listed in a static registry, added in Awake and
 * removed in OnDestroy.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Rules;
using Tutorial;

public class UnlockablesHandler : MonoBehaviour
{
	private static List<UnlockablesHandler> instances = new List<UnlockablesHandler>();

	public static List<UnlockablesHandler> Instances
	{
		get			
		{
			return instances;
		}
	}
	
	[Serializable]
	public class UnlockablePair
	{
		public UnlockType m_unlockType;
		public GameObject m_object;
		public bool m_autoSetup = true;
		public bool m_update = true;
	}

	public UnlockablePair[] m_unlockablePairs = new UnlockablePair[0];
	/// <summary>
	/// Several pairs may share a type, and Lock and Unlock act on every object grouped under it.
	/// </summary>
	private Dictionary<UnlockType, List<GameObject>> m_unlockableObjectsByID = new Dictionary<UnlockType, List<GameObject>>();

	private int m_updateListCount;
	/// <summary>
	/// Built once in Awake, so changes to m_unlockablePairs after Awake do not affect which objects
	/// Update refreshes.
	/// </summary>
	private UnlockablePair[] m_updateList;

	private TutorialManager m_tutorialManager;

	public void Awake()
	{
		instances.Add(this);

		m_tutorialManager = Singleton<TutorialManager>.Instance;
		List<UnlockablePair> updateList = new List<UnlockablePair>();

		for (int i = 0, count = m_unlockablePairs.Length; i < count; ++i)
		{
			if (!m_unlockableObjectsByID.ContainsKey(m_unlockablePairs[i].m_unlockType))
			{
				m_unlockableObjectsByID.Add(m_unlockablePairs[i].m_unlockType, new List<GameObject>());
			}
			m_unlockableObjectsByID[m_unlockablePairs[i].m_unlockType].Add(m_unlockablePairs[i].m_object);

			if (m_unlockablePairs[i].m_update)
			{
				updateList.Add(m_unlockablePairs[i]);
			}
		}

		m_updateListCount = updateList.Count;
		m_updateList = updateList.ToArray();
	}

	public void OnDestroy()
	{
		instances.Remove(this);
	}

	public void Start()
	{
		// Without a TutorialManager, objects keep whatever active state they already had.
		if (Singleton<TutorialManager>.Exists)
		{
			for (int i = 0, count = m_unlockablePairs.Length; i < count; ++i)
			{
				if (m_unlockablePairs[i].m_autoSetup)
				{
					m_unlockablePairs[i].m_object.SetActive(m_tutorialManager.IsUnlocked(m_unlockablePairs[i].m_unlockType.ToString()));
				}
			}
		}
	}

	public virtual void Update()
	{
		if (Singleton<TutorialManager>.Exists)
		{
			for (int i = 0; i < m_updateListCount; ++i)
			{
				m_updateList[i].m_object.SetActive(m_tutorialManager.IsUnlocked(m_updateList[i].m_unlockType.ToString()));
			}
		}
	}

	/// <summary>
	/// A type with no pairs on this handler is ignored.
	/// </summary>
	public void Unlock(UnlockType unlockType)
	{
		if (m_unlockableObjectsByID.ContainsKey(unlockType))
		{
			for (int i = 0, count = m_unlockableObjectsByID[unlockType].Count; i < count; ++i)
			{
				m_unlockableObjectsByID[unlockType][i].SetActive(true);
			}
		}
	}

	public void Lock(UnlockType unlockType)
	{
		if (m_unlockableObjectsByID.ContainsKey(unlockType))
		{
			for (int i = 0, count = m_unlockableObjectsByID[unlockType].Count; i < count; ++i)
			{
				m_unlockableObjectsByID[unlockType][i].SetActive(false);
			}
		}
	}
}
