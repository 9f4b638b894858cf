/*
 * Relative directions, with CENTER as zero, the default value.
 */
namespace Rules
{
    public enum Direction
    {
		CENTER,
        FRONT,
        BACK,
        ABOVE,
		BELOW,
    }
}
