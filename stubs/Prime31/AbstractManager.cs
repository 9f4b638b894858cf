// Stands in for Prime31's P31RestKit: AbstractManager (the plugin's event object) and Json.decode.
using System;
using System.Collections.Generic;
using System.Globalization;
using JsonFx.Json;
using UnityEngine;

namespace Prime31
{
	public class AbstractManager : MonoBehaviour
	{
		// The object the native side reports to; it lives across scenes.
		public static void initialize(Type type)
		{
			if (FindObjectOfType(type) != null)
			{
				return;
			}
			GameObject go = new GameObject("prime31");
			go.AddComponent(type);
			DontDestroyOnLoad(go);
		}
	}

	public static class Json
	{
		public static T decode<T>(string json)
		{
			object value = new JsonReader(json).Deserialize();
			Dictionary<string, object> dict = value as Dictionary<string, object>;
			if (dict != null && typeof(T) == typeof(Dictionary<string, string>))
			{
				Dictionary<string, string> strings = new Dictionary<string, string>();
				foreach (KeyValuePair<string, object> pair in dict)
				{
					strings[pair.Key] = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				}
				value = strings;
			}
			return (T)value;
		}
	}
}

namespace P31RestKit
{
	// Only imported by the game.
	internal static class Imported
	{
	}
}
