// Stands in for NGUI 2.x UIAtlas and UIFont: the sprite atlas and the bitmap or dynamic font assets.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}

public class UIFont : MonoBehaviour
{
	public UIFont replacement;
	public Font dynamicFont;
}
