// Stands in for PlayMaker (Hutong Games): the game only imports its namespace.
namespace HutongGames.PlayMaker
{
	internal static class Imported
	{
	}
}
