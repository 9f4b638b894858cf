// Stands in for NGUI 2.x UIWidget: the base of the drawn widgets; keeps its colour.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;

	// NGUI re-attaches the widget to the panel above it; nothing is drawn here, so there is nothing to move.
	public void ParentHasChanged()
	{
	}
}
