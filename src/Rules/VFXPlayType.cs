/*
 * Visual effect play modes: once or looping.
 */
namespace Rules
{
    public enum VFXPlayType
    {                       
        ONE_SHOT,
        LOOP
    }
}
