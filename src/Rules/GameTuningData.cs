using System.Collections.Generic;
using System.Xml.Serialization;

namespace Rules
{
	/// <summary>
	/// The game's tuning, one record: the economy (gameplayData), the gear tiers and the timing
	/// windows of the race actions.
	/// </summary>
	[XmlRoot("gameTuningData")]
	public class GameTuningData : NamedResource
	{
		public GameplayData gameplayData = new GameplayData();

		[XmlElement("gearTier")]
		public List<GearTier> gearTiers = new List<GearTier>();

		public StartTuning startTuning = new StartTuning();
		public StartTuning startBoostTuning = new StartTuning();
		public JumpTuning jumpTuning = new JumpTuning();
		public TurnTuning turnEnterTuning = new TurnTuning();
		public TurnTuning turnExitTuning = new TurnTuning();
	}
}
