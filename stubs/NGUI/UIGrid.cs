// Stands in for NGUI 2.x UIGrid: lays its active children out in a row of cells (the scenes set no other arrangement).
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public bool repositionNow = false;
	public bool sorted = false;

	bool m_begun = false;

	void Start()
	{
		m_begun = true;
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		if (!m_begun)
		{
			repositionNow = true;
			return;
		}
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			if (NGUITools.GetActive(child.gameObject))
			{
				children.Add(child);
			}
		}
		if (sorted)
		{
			children.Sort(delegate(Transform a, Transform b) { return string.Compare(a.name, b.name); });
		}
		for (int x = 0; x < children.Count; ++x)
		{
			children[x].localPosition = new Vector3(cellWidth * x, 0f, children[x].localPosition.z);
		}
	}
}
