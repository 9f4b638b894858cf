/*
 * Shows either a medal sprite or a user's avatar in one icon slot, with both elements looked up by
 * name on Awake. Each medal method hides the avatar texture, and the avatar method hides all medal
 * sprites.
 */
using UnityEngine;

public class GoalIconModule : ModuleContext
{
	UITexture m_texture;
	SpriteController m_spriteController;

	public override void Awake()
	{


		base.Awake();
		m_spriteController = GetSpriteController("MEDAL");
		m_texture = GetElement<UITexture>("AVATAR");

	}


	public void ShowBronzeMedal()
	{
		m_spriteController.SetSprite("BRONZE");
		m_texture.enabled = false;
	}

	public void ShowSilverMedal()
	{
		m_spriteController.SetSprite("SILVER");
		m_texture.enabled = false;
	}

	public void ShowGoldMedal()
	{
		m_spriteController.SetSprite("GOLD");
		m_texture.enabled = false;
	}

	public void ShowUserAvatar(OnlineUser user)
	{
		// The avatar texture is re-enabled here, since a medal shown earlier hides it.
		m_spriteController.HideAllSprites();
		m_texture.enabled = true;
		user.GetPicture(m_texture);
	}
}
