/// <summary>
/// Melee attack kinds, with NONE as the zero default.
/// </summary>
public enum MeleeAttacks
{
	NONE,
	MAIN_HAND_SWING,
	TEST_THRUST
}
