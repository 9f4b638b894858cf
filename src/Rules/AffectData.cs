using System.Collections.Generic;
using System.Xml.Serialization;

namespace Rules
{
	/// <summary>
	/// Named arguments of a rule's affect, read as &lt;keyValue key="speed" value="0.5"/&gt; items.
	/// </summary>
	public class AffectData
	{
		[XmlElement("keyValue")]
		public List<KeyValue> values = new List<KeyValue>();

		public KeyValue Get(string key)
		{
			foreach (KeyValue kv in values)
			{
				if (kv.key == key)
				{
					return kv;
				}
			}
			RulesManager.instance.callbacks.Error("AffectData: no key " + key);
			return null;
		}
	}
}
