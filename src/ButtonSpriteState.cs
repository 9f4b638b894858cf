/// <summary>
/// Display states a button sprite can be put in, default first.
/// </summary>
public enum ButtonSpriteState
{
	DEFAULT = 0,
	ON,
	DEFAULT_FORCED,
	ON_FORCED,
	TAPPED,
	FLASH_ON,
	FLASH_OFF,
	DISABLED
}
