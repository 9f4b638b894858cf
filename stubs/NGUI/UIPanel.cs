// Stands in for NGUI 2.x UIPanel and UIRoot: the draw-call owner of the widgets below it, and the root of a UI.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	// Rebuilds the panel's draw calls; nothing is drawn here.
	public void Refresh()
	{
	}

	// Moves the target back inside the panel's clipping; no clipping area exists here.
	public void ConstrainTargetToBounds(Transform target, bool immediate)
	{
	}
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}
