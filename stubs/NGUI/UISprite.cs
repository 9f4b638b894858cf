// Stands in for NGUI 2.x UISprite and UISlicedSprite: a sprite of an atlas, with its name and fill kept.
using UnityEngine;

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;

	float m_fillAmount = 1f;

	public float fillAmount
	{
		get { return m_fillAmount; }
		set { m_fillAmount = Mathf.Clamp01(value); }
	}
}

public class UISlicedSprite : UISprite
{
}
