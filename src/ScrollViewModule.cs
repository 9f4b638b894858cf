using System.Collections.Generic;
using Rules;
using UnityEngine;

public class ScrollViewModule : ModuleContext
{
	public UIDraggablePanel panel;
	public UIGrid grid;
	
	List<GameObject> items = new List<GameObject>();

	#region Public API
	
	/// <summary>
	/// Adds a game object to this scroll view and returns a handle to it.
	/// </summary>
	/// <param name="itemPrefab">
	/// A <see cref="GameObject"/>
	/// </param>
	/// <returns>
	/// A <see cref="GameObject"/>
	/// </returns>
	public GameObject AddItem(GameObject itemPrefab)
	{
		GameObject newItem = NGUITools.AddChild(grid.gameObject, itemPrefab);
		// Names are the item count at insertion, so after removals two items can end up with the
		// same name.
		newItem.name = items.Count.ToString();
		items.Add(newItem);
		newItem.transform.localScale = itemPrefab.transform.localScale; // workaround bug in NGUI: scale is always 1
		return newItem;
	}
	
	/// <summary>
	/// Removes all items from this scroll view (immediately - use with care).
	/// </summary>
	public void RemoveAll()
	{
		// RemoveItem shrinks the list each pass, so this loop ends once every item is destroyed.
		while(items.Count > 0)
		{
			RemoveItem(items[0]);
		}
	}
	
	/// <summary>
	/// Removes a single item from this scroll view. (immediately - use with care).
	/// </summary>
	/// <param name="item">
	/// A <see cref="GameObject"/>
	/// </param>
	public void RemoveItem(GameObject item)
	{
		items.Remove(item);
		GameObject.DestroyImmediate(item);
	}
	
	/// <summary>
	/// Call this to reposition a scrollview after changing the order of items.
	/// </summary>
	public void Reposition()
	{
		// The grid flag is consumed by the grid on its next update, so panel bounds are reset
		// against the old layout here.
		grid.repositionNow = true;
		panel.ResetPosition();
		panel.RestrictWithinBounds(true);
	}
	
	#endregion
}
