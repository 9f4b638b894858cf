namespace Rules
{
	/// <summary>
	/// A status applied to one object: who applied it (caster), when (in ticks of
	/// IGameCallbacks.GetTickCount) and for how long.
	/// </summary>
	public class StatusInstance
	{
		public int id;
		public Status status;
		public object caster;
		public object target;
		public int startTick;
		public int lastTick;
		public float duration;
		public float value;

		public bool HasExpired(int now)
		{
			return duration >= 0.0f && now - startTick >= (int)(duration * 1000.0f);
		}
	}
}
