using UnityEngine;

/// <summary>
/// Tween the sprite's fill.
/// </summary>
[RequireComponent(typeof(UISprite))]
public class TweenSpriteFill : UITweener
{
    public float from;
    public float to = 1f;
	
	private UISprite mSprite;

	/// <summary>
	/// UISprite that's being used to tween the fill.
	/// </summary>
	
	public UISprite sprite
	{
		get
		{
			// The sprite is looked up once and cached; if it is missing, the error is logged and
			// the tween disables itself.
			if (mSprite == null)
			{
				mSprite = GetComponent<UISprite>();
				
				if (mSprite == null)
				{
					Debug.LogError("TweenSpriteFill needs an UISprite to work with", this);
					enabled = false;
				}
			}        
			return mSprite; 
		}
	}
	
	public float fill
	{
		get 
		{ 
			return sprite.fillAmount;
		}
		set
		{
			sprite.fillAmount = value;
		}
	}
	
	/// <summary>
    /// Interpolate the sprite's fill amount.
	/// </summary>

    protected override void OnUpdate(float factor, bool isFinished) 
	{ 
		// Linear blend: from 0.2 to 1 at factor 0.5 gives 0.6.
		fill = from * (1f - factor) + to * factor;
	}

	/// <summary>
    /// Play the tween.
	/// </summary>

    static public TweenSpriteFill Begin (GameObject go, float duration, float targetFill)
	{
        TweenSpriteFill comp = UITweener.Begin<TweenSpriteFill>(go, duration);
        comp.from = comp.fill;
        comp.to = targetFill;

        // A zero or negative duration jumps straight to the target and stops the tween.
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        
        return comp;
    }
}
