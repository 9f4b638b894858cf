/// <summary>
/// How many graded events of one kind a race held, and how many of them succeeded.
/// </summary>
public class LevelEventStats
{
	public int numEvents;
	public int numSuccessfulEvents;
}
