/*
 * Camera policy kinds: follow, animated, fixed, orbit or spline.
 */
namespace Rules
{
    public enum CameraPolicyType
    {                       
        FOLLOW,
        ANIMATED,
        FIXED,
        ORBIT,
        SPLINE,
    }
}
