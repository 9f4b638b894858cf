namespace PelreTor
{
    /// <summary>
    /// Gameplay events have no fields of their own yet; the game posts design events instead.
    /// </summary>
    public class GameplayEvent
    {
    }
}
