/// <summary>
/// Holds a racer still in place before it sets off.
/// </summary>
[MovementBehaviour.Type]
public class MovementSetup : MovementBehaviour
{
}
