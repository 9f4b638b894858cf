// Stands in for Unity's UnityEngine (Unity 4 API): Time, Screen, Input, KeyCode, QualitySettings, SystemInfo.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>Every frame lasts 1/30 s of real time.</summary>
		internal const float Step = 1f / 30f;
		static float s_timeScale = 1f;
		static double s_time;
		static double s_realtime;

		public static float deltaTime { get; private set; }
		public static float time { get { return (float)s_time; } }
		public static float realtimeSinceStartup { get { return (float)s_realtime; } }
		public static int frameCount { get; private set; }

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value; }
		}

		/// <summary>
		/// Each frame moves a fixed 1/30 s, unlike Unity, which measures real elapsed time: time
		/// grows by timeScale/30 and realtimeSinceStartup by 1/30 whatever timeScale is.
		/// </summary>
		internal static void Advance()
		{
			frameCount++;
			deltaTime = Step * s_timeScale;
			s_time += (double)s_timeScale / 30.0;
			s_realtime += 1.0 / 30.0;
		}

		internal static void Reset()
		{
			s_timeScale = 1f;
			deltaTime = 0f;
			s_time = 0.0;
			s_realtime = 0.0;
			frameCount = 0;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Always 1280 by 720 here, unlike Unity, which reports the actual screen or window size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	/// <summary>No keyboard, mouse or touches: the player's commands stand in for input.</summary>
	public static class Input
	{
		// The key the player pressed for this frame (the player's `key` command), else none.
		internal static KeyCode s_pressed = KeyCode.None;

		public static bool anyKey { get { return s_pressed != KeyCode.None; } }
		/// <summary>
		/// There is no touch or mouse input here: touchCount is always 0 and GetMouseButtonDown
		/// always false, unlike Unity, which reports the device.
		/// </summary>
		public static int touchCount { get { return 0; } }
		public static bool GetKeyDown(KeyCode key) { return key != KeyCode.None && key == s_pressed; }
		public static bool GetMouseButtonDown(int button) { return false; }
	}

	public static class QualitySettings
	{
		static readonly string[] s_names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Testing" };
		// The shipped default is "Testing": the landing screen then measures the frame time and picks a level.
		const int DefaultLevel = 5;
		static int s_level = DefaultLevel;

		public static string[] names { get { return (string[])s_names.Clone(); } }

		public static int GetQualityLevel()
		{
			return s_level;
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			// applyExpensiveChanges is ignored here, unlike Unity, which uses it to decide whether
			// to apply costly changes such as anti-aliasing.
			s_level = Math.Max(0, Math.Min(s_names.Length - 1, index));
		}

		internal static void Reset()
		{
			s_level = DefaultLevel;
		}
	}

	public static class SystemInfo
	{
		/// <summary>Stable for this machine.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				using (MD5 md5 = MD5.Create())
				{
					byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
					return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
				}
			}
		}
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40,
		RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55,
		Alpha8 = 56, Alpha9 = 57, Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63,
		At = 64, LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108,
		M = 109, N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120,
		Y = 121, Z = 122, Delete = 127,
		Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262,
		Keypad7 = 263, Keypad8 = 264, Keypad9 = 265, KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268,
		KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279,
		PageUp = 280, PageDown = 281, F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289,
		F9 = 290, F10 = 291, F11 = 292, F12 = 293, F13 = 294, F14 = 295, F15 = 296,
		Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305,
		LeftControl = 306, RightAlt = 307, LeftAlt = 308, RightCommand = 309, RightApple = 309, LeftCommand = 310,
		LeftApple = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317,
		Break = 318, Menu = 319,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329,
		JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333,
		JoystickButton4 = 334, JoystickButton5 = 335, JoystickButton6 = 336, JoystickButton7 = 337,
		JoystickButton8 = 338, JoystickButton9 = 339,
	}
}
