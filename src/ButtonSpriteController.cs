/*
 * Drives an NGUI button's sprite through the states in ButtonSpriteState. Clicks toggle between
 * DEFAULT and ON, optionally passing through TAPPED. SetFlashingState starts or stops a blink
 * between FLASH_ON and FLASH_OFF that Update advances. Each state shows the name of its Texture
 * field as the sprite name, so those textures' names must match sprites in the atlas. The sprite
 * is the UISprite on the UIButton's tweenTarget.
 */
using System.Collections;
using UnityEngine;

public class ButtonSpriteController : MonoBehaviour
{
    internal UISprite _buttonSprite;
    public Texture ButtonSpriteDefault;
    public Texture ButtonSpriteDisabled;
    public Texture ButtonSpriteFlash;
    public Texture ButtonSpriteOn;
    public Texture ButtonSpriteTapped;
    public float FlashDuration = 0.3f;
    public ButtonSpriteState SpriteState;
    public float TappedDuration = 0.3f;
    private float flashTime;

    /// <summary>
    /// Clicks act only in DEFAULT and ON. Forced, disabled and flashing states ignore them.
    /// </summary>
    private void ButtonClick(GameObject go)
    {
        switch (this.SpriteState)
        {
            case ButtonSpriteState.DEFAULT:
                if (this.ButtonSpriteTapped != null)
                {
                    this.SetButtonSpriteState(ButtonSpriteState.TAPPED);
                    base.StartCoroutine(this.TappedButtonDelay());
                }
                else
                {
                    this.SetButtonSpriteState(ButtonSpriteState.ON);
                }
                break;

            case ButtonSpriteState.ON:
                this.SetButtonSpriteState(ButtonSpriteState.DEFAULT);
                break;
        }
    }

    private void Start()
    {
        // When _buttonSprite was already assigned before Start, the inspector's initial
        // SpriteState is not applied here.
        if (this._buttonSprite == null)
        {
            this._buttonSprite = base.GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>();
            this.SetButtonSpriteState(this.SpriteState);
        }
        UIEventListener.Get(base.gameObject).onClick += new UIEventListener.VoidDelegate(this.ButtonClick);
    }

    public void SetButtonSpriteState(ButtonSpriteState newState)
    {
        if (this._buttonSprite == null)
        {
            this._buttonSprite = base.GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>();
        }
        switch (newState)
        {
            case ButtonSpriteState.DEFAULT:
            case ButtonSpriteState.DEFAULT_FORCED:
            case ButtonSpriteState.FLASH_OFF:
                // These three states share the default sprite. FLASH_OFF is the "off" half of the
                // blink.
                this._buttonSprite.spriteName = this.ButtonSpriteDefault.name;
                break;

            case ButtonSpriteState.TAPPED:
                this._buttonSprite.spriteName = this.ButtonSpriteTapped.name;
                break;

            case ButtonSpriteState.ON:
            case ButtonSpriteState.ON_FORCED:
                this._buttonSprite.spriteName = this.ButtonSpriteOn.name;
                break;

            case ButtonSpriteState.DISABLED:
                this._buttonSprite.spriteName = this.ButtonSpriteDisabled.name;
                break;

            case ButtonSpriteState.FLASH_ON:
                this._buttonSprite.spriteName = this.ButtonSpriteFlash.name;
                break;
        }
        this.SpriteState = newState;
    }

    public void SetFlashingState(bool enable)
    {
        if (enable)
        {
            this.flashTime = this.FlashDuration;
            this.SetButtonSpriteState(ButtonSpriteState.FLASH_ON);
        }
        else
        {
            this.SetButtonSpriteState(ButtonSpriteState.DEFAULT);
        }
    }

    /// <summary>
    /// flashTime counts down every frame, even when the button is not flashing. Each time it
    /// reaches zero it is reset and a flashing state flips. For example, with FlashDuration 0.3 the
    /// sprite changes about every 0.3 s, a full on-off cycle of 0.6 s. A FlashDuration of 0 or less
    /// stops the flipping.
    /// </summary>
    private void Update()
    {
        this.flashTime -= Time.deltaTime;
        if ((this.flashTime <= 0f) && (this.FlashDuration > 0f))
        {
            this.flashTime = this.FlashDuration;
            if (this.SpriteState == ButtonSpriteState.FLASH_ON)
            {
                this.SetButtonSpriteState(ButtonSpriteState.FLASH_OFF);
            }
            else if (this.SpriteState == ButtonSpriteState.FLASH_OFF)
            {
                this.SetButtonSpriteState(ButtonSpriteState.FLASH_ON);
            }
        }
    }

    /// <summary>
    /// After TappedDuration, the sprite is set to ON, or to DEFAULT if there is no ON texture. This
    /// happens whatever state the button reached in the meantime.
    /// </summary>
    private IEnumerator TappedButtonDelay()
    {
        yield return new WaitForSeconds(this.TappedDuration);
        if (this.ButtonSpriteOn != null)
        {
            this.SetButtonSpriteState(ButtonSpriteState.ON);
        }
        else
        {
            this.SetButtonSpriteState(ButtonSpriteState.DEFAULT);
        }
    }
}
