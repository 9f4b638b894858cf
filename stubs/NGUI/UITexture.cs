// Stands in for NGUI 2.x UITexture: a widget showing one texture.
using UnityEngine;

public class UITexture : UIWidget
{
	public Texture mainTexture;
}
