// Stands in for Unity's UnityEngine (Unity 4 API): Application, Debug and their enums.
using System;
using System.IO;
using UnityEngine.Headless;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback s_logCallback;
		internal static string s_loadedLevelName = "";

		internal static void Reset()
		{
			s_logCallback = null;
			s_loadedLevelName = "";
			runInBackground = false;
		}

		public static string loadedLevelName { get { return s_loadedLevelName; } }
		public static bool isEditor { get { return false; } }
		/// <summary>
		/// Fixed at Android, and the language below is fixed at English; Unity reports the device
		/// the player actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static bool runInBackground { get; set; }

		/// <summary>GAME_DATA_DIR, or save/ in the working directory (created).</summary>
		public static string persistentDataPath
		{
			get
			{
				string dir = EngineLoop.DataDir ?? Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
				{
					dir = Path.Combine(Directory.GetCurrentDirectory(), "save");
				}
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		/// <summary>Loads Scenes/NAME.scene at the end of the frame.</summary>
		public static void LoadLevel(string name)
		{
			EngineLoop.RequestLevel(name, false);
		}

		/// <summary>Adds the objects of Scenes/NAME.scene to the scene at the end of the frame.</summary>
		public static void LoadLevelAdditive(string name)
		{
			EngineLoop.RequestLevel(name, true);
		}

		public static void OpenURL(string url)
		{
			// Only logs the address; Unity opens it in the system browser.
			Debug.Log("OpenURL: " + url);
		}

		public static void RegisterLogCallback(LogCallback handler)
		{
			s_logCallback = handler;
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		OSXDashboardPlayer = 4,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		PS3 = 9,
		XBOX360 = 10,
		Android = 11,
		NaCl = 12,
		LinuxPlayer = 13,
		FlashPlayer = 15,
		MetroPlayerX86 = 18,
		MetroPlayerX64 = 19,
		MetroPlayerARM = 20,
		WP8Player = 21,
		BB10Player = 22,
		TizenPlayer = 23,
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown,
		Hungarian = Hugarian,
	}

	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4,
	}

	public static class Debug
	{
		public static void Log(object message) { EngineLoop.Log(Text(message), "", LogType.Log); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { EngineLoop.Log(Text(message), "", LogType.Warning); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { EngineLoop.Log(Text(message), "", LogType.Error); }
		public static void LogError(object message, Object context) { LogError(message); }

		public static void LogException(Exception exception)
		{
			EngineLoop.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}

		public static void LogException(Exception exception, Object context)
		{
			LogException(exception);
		}

		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		/// <summary>
		/// Break and the Draw methods do nothing here; Unity pauses the editor or draws in the
		/// Scene view, and only when running in the editor.
		/// </summary>
		public static void Break() { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	public static class StackTraceUtility
	{
		public static string ExtractStackTrace()
		{
			return Environment.StackTrace;
		}
	}
}
