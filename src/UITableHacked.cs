using UnityEngine;
using System.Collections.Generic;

#pragma warning disable 1591

/// <summary>
/// Arranges the children of this object into a table, sizing each row by the bounds of its widgets.
/// </summary>

[ExecuteInEditMode]
public class UITableHacked : MonoBehaviour
{
	public enum Direction
	{
		Down,
		Up,
	}

    public int columns = 0;					// How many columns there will be. If '0', the number will be calculated automatically.
    public Direction direction = Direction.Down;	// Which direction the new row is placed
    public bool sorted = false;				// Should the children be sorted by name?
    public bool hideInactive = true;		// Should inactive children be left out of the table?
    public bool repositionNow = false;		// Set this to 'true' to force a reposition. Will auto-reset to 'false' after it's reached.
    public bool keepWithinPanel = false;	// Whether the table will be kept within the panel's bounds
    public Vector2 padding = Vector2.zero;

	private List<Transform> mChildren = new List<Transform>();
    private bool m_ItemLockOn = false;

    public static int SortByName (Transform a, Transform b) { return string.Compare(a.name, b.name); }

    /// <summary>
    /// The list is cached and rebuilt only when empty, so Reposition clears it first to pick up
    /// added or toggled children.
    /// </summary>
    public List<Transform> children
    {
	    get
	    {
		    if (mChildren.Count == 0)
		    {
			    Transform t = transform;
			    mChildren.Clear();

			    for (int i = 0; i < t.childCount; ++i)
			    {
				    Transform child = t.GetChild(i);
				    if (child && child.gameObject)
				    {
					    if (!hideInactive || NGUITools.GetActive(child.gameObject))
						    mChildren.Add(child);
				    }
			    }

			    if (sorted) mChildren.Sort(SortByName);
		    }
		    return mChildren;
	    }
    }

    void RepositionVariableSize (List<Transform> children)
    {
	    float y = 0f;
	    // cols holds the row count and rows the column count. With 7 children in 3 columns, cols =
	    // 7/3+1 = 3 and rows = 3; 6 children also give 3, leaving a spare row.
	    int cols = (columns > 0) ? children.Count / columns + 1 : 1;
	    int rows = (columns > 0) ? columns : children.Count;

	    Bounds[,] bounds = new Bounds[cols, rows];
	    Bounds[] boundsForCols = new Bounds[rows];
	    Bounds[] boundsForRows = new Bounds[cols];

	    int x = 0, y2 = 0;

	    for (int i = 0, imax = children.Count; i < imax; ++i)
	    {
		    Transform t = children[i];
		    Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);
		    Vector3 scale = t.localScale;

		    b.min = Vector3.Scale(b.min, scale);
		    b.max = Vector3.Scale(b.max, scale);

		    bounds[y2, x] = b;
		    boundsForCols[x].Encapsulate(b);
		    boundsForRows[y2].Encapsulate(b);

		    if (++x >= columns && columns > 0) { x = 0; ++y2; }
	    }

	    x = 0;
	    y2 = 0;

	    for (int i = 0, imax = children.Count; i < imax; ++i)
	    {
		    Transform t = children[i];
		    Bounds b = bounds[y2, x];
		    Bounds b2 = boundsForRows[y2];
		    Vector3 pos = t.localPosition;

		    // Only vertical placement is done; x is always reset to 0.
		    pos.x = 0;

		    if (direction == Direction.Down)
		    {
			    pos.y = -y - b.extents.y - b.center.y;
			    // Shifts by half the height difference between item and row, so shorter items sit
			    // centred in their row.
			    pos.y += (b.max.y - b.min.y - b2.max.y + b2.min.y) * 0.5f;
			    pos.y -= padding.y;
		    }
		    else
		    {
			    pos.y = y + b.extents.y - b.center.y;
			    pos.y -= (b.max.y - b.min.y - b2.max.y + b2.min.y) * 0.5f;
			    pos.y += padding.y;
		    }

		    t.localPosition = pos;

		    if (++x >= columns && columns > 0)
		    {
			    x = 0;
			    ++y2;
			    // y advances only once a row is complete, by the row height plus padding above and
			    // below.
			    y += b2.size.y + padding.y * 2f;
		    }
	    }
    }

    private UIPanel mPanel;
    private UIDraggablePanel mDrag;
    private bool mStarted = false;

    /// <summary>
    /// Callback triggered when the widget gets repositioned.
    /// </summary>

    public delegate void OnReposition();
    public OnReposition onReposition;

    /// <summary>
    /// Call this function to reposition the list contents.
    /// </summary>

    public void Reposition()
    {
	    // Repositioning 
	    if (mStarted)
	    {
		    Transform myTrans = transform;
		    // Forces the children getter to rescan.
		    mChildren.Clear();
		    List<Transform> ch = children;

		    if (ch.Count > 0)
			    RepositionVariableSize(ch);

		    // A draggable panel takes precedence; the plain panel constraint applies only without
		    // one.
		    if (mDrag != null)
		    {
			    mDrag.UpdateScrollbars(true);
			    mDrag.RestrictWithinBounds(true);
		    }
		    else if (mPanel != null)
			    mPanel.ConstrainTargetToBounds(myTrans, true);

		    if (onReposition != null) onReposition();
	    }
	    else
	    {
		    // Before Start, only the flag is set; Start then repositions.
		    repositionNow = true;
	    }
    }

    public void SetItemLock(bool status)
    {
        m_ItemLockOn = status;
    }

    /// <summary>
    /// Automatically reposition the children on start.
    /// </summary>

    void Start()
    {
	    mStarted = true;

	    // Panel references are looked up only when keepWithinPanel is set; otherwise no bounds
	    // restriction is applied.
	    if (keepWithinPanel)
	    {
		    mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
		    mDrag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
	    }

	    Reposition();
    }

    /// <summary>
    /// Automatically reposition when necessary.
    /// </summary>

    void LateUpdate()
	{
	    if (repositionNow)
		    {
		        // While locked, repositionNow stays true, so the layout runs on the first
		        // LateUpdate after unlocking.
		        if (!m_ItemLockOn)
		        {
			        repositionNow = false;
			        Reposition();
		        }
		    }
    }
}
