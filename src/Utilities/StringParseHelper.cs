using System.Globalization;
using UnityEngine;

namespace Utilities
{
	public static class StringParseHelper
	{
		/// <summary>
		/// Reads "x,y,z", with or without brackets or spaces; missing parts are 0.
		/// </summary>
		public static Vector3 ParseVector3(string text)
		{
			float[] values = new float[3];
			if (!string.IsNullOrEmpty(text))
			{
				string[] parts = text.Trim('(', ')', ' ').Split(',');
				for (int i = 0; i < parts.Length && i < 3; i++)
				{
					values[i] = float.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
				}
			}
			return new Vector3(values[0], values[1], values[2]);
		}
	}
}
