// Stands in for NGUI 2.x UIDraggablePanel and UISlider: a scroll view's drag state, and a slider's value.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	// The content is never dragged or clipped here: it stays where the layout put it.
	public void ResetPosition()
	{
	}

	public bool RestrictWithinBounds(bool instant)
	{
		return false;
	}

	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
	}

	public void UpdateScrollbars(bool recalculateBounds)
	{
	}
}

public class UISlider : MonoBehaviour
{
	public Transform foreground;
	public float sliderValue = 1f;
}
