using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Rules
{
	/// <summary>
	/// An ordered list of key/value entries (costs, rewards, rule data), read as
	/// &lt;keyValue key="Ticket" value="1"/&gt; items. name and type say what the list holds, e.g.
	/// ("cost", "type").
	/// </summary>
	public class KeyValueData : IEnumerable<KeyValue>
	{
		public string name;
		public string type;

		[XmlElement("keyValue")]
		public List<KeyValue> values = new List<KeyValue>();

		public KeyValueData()
		{
		}

		public KeyValueData(string name, string type)
		{
			this.name = name;
			this.type = type;
		}

		public int Count
		{
			get { return values.Count; }
		}

		public KeyValue this[int index]
		{
			get { return values[index]; }
		}

		public void Add(KeyValue kv)
		{
			values.Add(kv);
		}

		/// <summary>
		/// The value of the first entry with this key; a missing key is reported as an error.
		/// </summary>
		public string Get(string key)
		{
			string value = GetMaybe(key);
			if (value == null)
			{
				RulesManager.instance.callbacks.Error("KeyValueData: no key " + key);
			}
			return value;
		}

		public string GetMaybe(string key)
		{
			foreach (KeyValue kv in values)
			{
				if (kv.key == key)
				{
					return kv.value;
				}
			}
			return null;
		}

		public string GetByType(string type, string key)
		{
			foreach (KeyValue kv in values)
			{
				if (kv.type == type && kv.key == key)
				{
					return kv.value;
				}
			}
			return null;
		}

		public IEnumerator<KeyValue> GetEnumerator()
		{
			return values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return values.GetEnumerator();
		}
	}
}
