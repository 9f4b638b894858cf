/*
 * Checks two sprite helpers on a headless engine: a fill tween stepped a frame at a time, and a
 * helper that shows or hides a sprite by name.
 */
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

public class PluginsTests
{
	[Fact]
	public void TweenSpriteFillBlendsOverItsDurationAndJumpsWhenItHasNone()
	{
		EngineLoop.Reset();
		GameObject go = new GameObject("Fill");
		UISprite sprite = go.AddComponent<UISprite>();
		sprite.fillAmount = 0.2f;

		// Starting from 0.2, one frame is half the 2/30 s duration, so the fill lands at 0.2 + 0.8
		// × 0.5 = 0.6. The second frame reaches 1 and the tween turns itself off.
		TweenSpriteFill tween = TweenSpriteFill.Begin(go, 2f / 30f, 1f);
		EngineLoop.Frame();
		Assert.Equal(0.6f, sprite.fillAmount, 3);
		EngineLoop.Frame();
		Assert.Equal(1f, sprite.fillAmount, 3);
		Assert.False(tween.enabled);

		// A zero duration sets the fill at once, with no frame run, and the earlier tween stays
		// disabled.
		TweenSpriteFill.Begin(go, 0f, 0.3f);
		Assert.Equal(0.3f, sprite.fillAmount, 3);
		Assert.False(tween.enabled);
	}

	[Fact]
	public void SetImageHidesTheSpriteForAnEmptyNameAndShowsItForAName()
	{
		EngineLoop.Reset();
		UISprite sprite = new GameObject("Icon").AddComponent<UISprite>();
		sprite.spriteName = "old";

		// An empty name hides the sprite without assigning, so the old name is kept.
		NGUIHelperFunctions.SetImage(sprite, "");
		Assert.False(sprite.enabled);
		Assert.Equal("old", sprite.spriteName);

		NGUIHelperFunctions.SetImage(sprite, "gold");
		Assert.True(sprite.enabled);
		Assert.Equal("gold", sprite.spriteName);
	}
}
