namespace Rules
{
	/// <summary>
	/// The colour gear of levels minlevel to maxlevel is shown in.
	/// </summary>
	public class GearTier
	{
		public Colour colour;
		public int minlevel;
		public int maxlevel;
	}
}
