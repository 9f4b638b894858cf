// Stands in for JsonFx 1.x JsonReader (untyped): objects as Dictionary<string,object>, uniform arrays typed, whole numbers as int.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace JsonFx.Json
{
	/// <summary>
	/// Parses the whole text in one recursive pass, with every reader sharing the position m_pos
	/// and moving it past what it consumed: objects become Dictionary&lt;string,object&gt;, arrays
	/// become typed or object arrays, and numbers become int, long or double.
	/// </summary>
	public class JsonReader
	{
		string m_text;
		int m_pos;

		public JsonReader(string input)
		{
			m_text = input;
		}

		public JsonReader(TextReader input)
		{
			m_text = input.ReadToEnd();
		}

		public object Deserialize()
		{
			m_pos = 0;
			SkipSpace();
			if (m_pos >= m_text.Length)
			{
				return null;
			}
			return ReadValue();
		}

		public T Deserialize<T>()
		{
			// This stub only casts the untyped result, so any T other than what the parse produced
			// throws InvalidCastException; JsonFx instead coerces the parsed data into T and fills
			// in the members of a class.
			return (T)Deserialize();
		}

		object ReadValue()
		{
			SkipSpace();
			if (m_pos >= m_text.Length)
			{
				throw Error("Unexpected end of input");
			}
			char c = m_text[m_pos];
			switch (c)
			{
			case '{': return ReadObject();
			case '[': return ReadArray();
			case '"':
			case '\'': return ReadString();
			}
			if (c == '-' || char.IsDigit(c))
			{
				return ReadNumber();
			}
			if (Match("true")) return true;
			if (Match("false")) return false;
			if (Match("null")) return null;
			throw Error("Unexpected character '" + c + "'");
		}

		Dictionary<string, object> ReadObject()
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			m_pos++;
			SkipSpace();
			if (Peek() == '}')
			{
				m_pos++;
				return result;
			}
			while (true)
			{
				SkipSpace();
				string key = ReadString();
				SkipSpace();
				Expect(':');
				result[key] = ReadValue();
				SkipSpace();
				if (Peek() == ',')
				{
					m_pos++;
					continue;
				}
				Expect('}');
				return result;
			}
		}

		// An array whose items all have one type comes back as an array of that type.
		Array ReadArray()
		{
			List<object> items = new List<object>();
			m_pos++;
			SkipSpace();
			if (Peek() == ']')
			{
				m_pos++;
				return items.ToArray();
			}
			while (true)
			{
				items.Add(ReadValue());
				SkipSpace();
				if (Peek() == ',')
				{
					m_pos++;
					continue;
				}
				Expect(']');
				break;
			}
			Type itemType = (items[0] != null) ? items[0].GetType() : null;
			foreach (object item in items)
			{
				if (item == null || item.GetType() != itemType)
				{
					return items.ToArray();
				}
			}
			Array typed = Array.CreateInstance(itemType, items.Count);
			for (int i = 0; i < items.Count; i++)
			{
				typed.SetValue(items[i], i);
			}
			return typed;
		}

		string ReadString()
		{
			char quote = Peek();
			if (quote != '"' && quote != '\'')
			{
				throw Error("Expected a string");
			}
			m_pos++;
			StringBuilder sb = new StringBuilder();
			while (m_pos < m_text.Length)
			{
				char c = m_text[m_pos++];
				if (c == quote)
				{
					return sb.ToString();
				}
				if (c != '\\')
				{
					sb.Append(c);
					continue;
				}
				char e = m_text[m_pos++];
				switch (e)
				{
				case 'b': sb.Append('\b'); break;
				case 'f': sb.Append('\f'); break;
				case 'n': sb.Append('\n'); break;
				case 'r': sb.Append('\r'); break;
				case 't': sb.Append('\t'); break;
				case 'u':
					sb.Append((char)int.Parse(m_text.Substring(m_pos, 4), NumberStyles.HexNumber));
					m_pos += 4;
					break;
				default: sb.Append(e); break;
				}
			}
			throw Error("Unterminated string");
		}

		// Whole numbers are int when they fit, else long; the others double.
		object ReadNumber()
		{
			int start = m_pos;
			bool real = false;
			while (m_pos < m_text.Length && "+-0123456789.eE".IndexOf(m_text[m_pos]) >= 0)
			{
				if (".eE".IndexOf(m_text[m_pos]) >= 0)
				{
					real = true;
				}
				m_pos++;
			}
			string number = m_text.Substring(start, m_pos - start);
			if (!real)
			{
				int i;
				if (int.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
				{
					return i;
				}
				long l;
				if (long.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
				{
					return l;
				}
			}
			return double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		bool Match(string word)
		{
			if (string.CompareOrdinal(m_text, m_pos, word, 0, word.Length) != 0)
			{
				return false;
			}
			m_pos += word.Length;
			return true;
		}

		void Expect(char c)
		{
			if (Peek() != c)
			{
				throw Error("Expected '" + c + "'");
			}
			m_pos++;
		}

		char Peek()
		{
			return (m_pos < m_text.Length) ? m_text[m_pos] : '\0';
		}

		void SkipSpace()
		{
			while (m_pos < m_text.Length && char.IsWhiteSpace(m_text[m_pos]))
			{
				m_pos++;
			}
		}

		Exception Error(string message)
		{
			return new FormatException("JsonReader: " + message + " at " + m_pos);
		}
	}
}
