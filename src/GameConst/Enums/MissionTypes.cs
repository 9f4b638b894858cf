namespace GameConst.Enums
{
	/// <summary>
	/// The medal a race target stands for; Other is a target that is no medal (an opponent's time).
	/// The order follows the mission index: 0 bronze, 1 silver, 2 gold.
	/// </summary>
	public enum MissionTypes
	{
		Bronze,
		Silver,
		Gold,
		Other
	}
}
