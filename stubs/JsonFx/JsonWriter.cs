// Stands in for JsonFx 1.x JsonWriter: public fields and properties by name, dates as strings, enums as numbers.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace JsonFx.Json
{
	/// <summary>
	/// Writes the value recursively into one StringBuilder, and writes any other object as its
	/// public instance fields and then its readable, writable, non-indexed properties; this stub
	/// reads no attributes, so members that JsonFx would skip for JsonIgnore are written too.
	/// </summary>
	public class JsonWriter
	{
		public static string Serialize(object value)
		{
			StringBuilder sb = new StringBuilder();
			Write(sb, value);
			return sb.ToString();
		}

		static void Write(StringBuilder sb, object value)
		{
			if (value == null)
			{
				sb.Append("null");
			}
			else if (value is string || value is char)
			{
				WriteString(sb, value.ToString());
			}
			else if (value is bool)
			{
				sb.Append((bool)value ? "true" : "false");
			}
			else if (value is DateTime)
			{
				WriteString(sb, ((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
			}
			else if (value is Enum)
			{
				sb.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}
			else if (value is float)
			{
				sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is double)
			{
				sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value.GetType().IsPrimitive || value is decimal)
			{
				sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else if (value is IDictionary)
			{
				string sep = "";
				sb.Append('{');
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					sb.Append(sep);
					WriteString(sb, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
					sb.Append(':');
					Write(sb, entry.Value);
					sep = ",";
				}
				sb.Append('}');
			}
			else if (value is IEnumerable)
			{
				string sep = "";
				sb.Append('[');
				foreach (object item in (IEnumerable)value)
				{
					sb.Append(sep);
					Write(sb, item);
					sep = ",";
				}
				sb.Append(']');
			}
			else
			{
				WriteObject(sb, value);
			}
		}

		static void WriteObject(StringBuilder sb, object value)
		{
			string sep = "";
			sb.Append('{');
			Type type = value.GetType();
			foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				sb.Append(sep);
				WriteString(sb, field.Name);
				sb.Append(':');
				Write(sb, field.GetValue(value));
				sep = ",";
			}
			foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0)
				{
					continue;
				}
				sb.Append(sep);
				WriteString(sb, property.Name);
				sb.Append(':');
				Write(sb, property.GetValue(value, null));
				sep = ",";
			}
			sb.Append('}');
		}

		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				default:
					if (c < ' ')
					{
						sb.Append("\\u").Append(((int)c).ToString("x4"));
					}
					else
					{
						sb.Append(c);
					}
					break;
				}
			}
			sb.Append('"');
		}
	}
}
