/// <summary>
/// Stops the racer (after the last scene node).
/// </summary>
[MovementBehaviour.Type]
public class MovementStop : MovementBehaviour
{
}
