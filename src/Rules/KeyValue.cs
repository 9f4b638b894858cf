using System.Globalization;

namespace Rules
{
	/// <summary>
	/// One entry of a KeyValueData or AffectData; type groups entries (e.g. "perfectRewards").
	/// </summary>
	public class KeyValue
	{
		public string key;
		public string value;
		public string type;

		public string GetString()
		{
			return value;
		}

		public float GetFloat()
		{
			return float.Parse(value, CultureInfo.InvariantCulture);
		}
	}
}
