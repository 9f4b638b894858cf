using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.Headless;

namespace Player
{
	/// <summary>
	/// The game run headless: boots the engine stand-in on the boot scene and takes the player's commands
	/// (frames, tap, send, swipe, touch, key, show, set, quit). Program.cs feeds it standard input; tests feed it
	/// lines and read the text each command prints.
	/// </summary>
	public partial class GameSession
	{
		public const string BootScene = "gameloader";

		StringBuilder m_output;

		/// <summary>Resets the engine and the rules, starts the services and loads the boot scene (one frame runs).
		/// dataDir, when given, is persistentDataPath (saves, PlayerPrefs) for this session.</summary>
		public GameSession(string dataDir = null)
		{
			EngineLoop.Reset();
			// The rules are read afresh, as in a new process.
			Rules.RulesManager.instance = new Rules.RulesManager();
			EngineLoop.DataDir = dataDir;
			Running = true;
			StartServices();
			Application.LoadLevel(BootScene);
			EngineLoop.Frame();
		}

		public bool Running { get; private set; }

		/// <summary>Runs one command line and returns what it printed ("" for nothing).</summary>
		public string Execute(string line)
		{
			m_output = new StringBuilder();
			string[] words = line.Trim().Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || !Running)
			{
				return "";
			}
			string arg = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0])
			{
			case "frames":
				int n;
				if (int.TryParse(arg, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) && n >= 0)
				{
					EngineLoop.Frames(n);
				}
				else
				{
					Print("usage: frames N");
				}
				break;
			case "tap":
				GameObject target = arg.Length > 0 ? FindTarget(arg) : null;
				if (target == null)
				{
					Print("no active object " + arg);
					break;
				}
				Tap(target);
				EngineLoop.Frame();
				break;
			case "send":
				Send(arg);
				break;
			case "swipe":
				if (arg != "up" && arg != "down" && arg != "left" && arg != "right")
				{
					Print("usage: swipe up|down|left|right");
					break;
				}
				Swipe(arg);
				EngineLoop.Frame();
				break;
			case "touch":
				Touch();
				EngineLoop.Frame();
				break;
			case "key":
				KeyCode key;
				if (!Enum.TryParse(arg, true, out key) || key == KeyCode.None)
				{
					Print("usage: key NAME (a UnityEngine.KeyCode, e.g. Space)");
					break;
				}
				EngineLoop.PressKey(key);
				break;
			case "show":
				Show();
				break;
			case "set":
				int space = arg.IndexOf(' ');
				Print(space < 0 ? "usage: set PATH.Component.field VALUE" : SceneFile.Set(arg.Substring(0, space), arg.Substring(space + 1).Trim()));
				break;
			case "quit":
				Quit();
				break;
			default:
				Print("unknown command " + words[0] + " (frames N, tap NAME, send METHOD [ARG], swipe up|down|left|right, touch, key NAME, show, set PATH.Component.field VALUE, quit)");
				break;
			}
			return m_output.ToString();
		}

		/// <summary>Quits the game: OnApplicationQuit, every object destroyed, PlayerPrefs saved, services stopped.</summary>
		public void Quit()
		{
			if (Running)
			{
				Running = false;
				EngineLoop.Quit();
				StopServices();
			}
		}

		/// <summary>NAME or PATH, or NAME#N for the N-th active one of that name as show lists them (clones
		/// share their prefab's name).</summary>
		static GameObject FindTarget(string arg)
		{
			int hash = arg.LastIndexOf('#');
			int n;
			if (hash < 0 || !int.TryParse(arg.Substring(hash + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
			{
				return GameObject.Find(arg);
			}
			string path = "/" + arg.Substring(0, hash);
			List<GameObject> roots = EngineLoop.Roots;
			Stack<Transform> open = new Stack<Transform>();
			for (int i = roots.Count - 1; i >= 0; i--)
			{
				open.Push(roots[i].transform);
			}
			while (open.Count > 0)
			{
				Transform t = open.Pop();
				if (!t.gameObject.activeInHierarchy)
				{
					continue;
				}
				if (("/" + EngineLoop.PathOf(t.gameObject)).EndsWith(path) && --n == 0)
				{
					return t.gameObject;
				}
				for (int i = t.childCount - 1; i >= 0; i--)
				{
					open.Push(t.GetChild(i));
				}
			}
			return null;
		}

		void Print(string text)
		{
			m_output.Append(text).Append('\n');
		}

		void Send(string arg)
		{
			if (arg.Length == 0)
			{
				Print("usage: send METHOD [ARG]");
				return;
			}
			string[] parts = arg.Split(new[] { ' ' }, 2);
			foreach (GameObject root in EngineLoop.Roots)
			{
				if (root != null && root.activeInHierarchy)
				{
					if (parts.Length > 1)
					{
						root.SendMessage(parts[0], parts[1].Trim(), SendMessageOptions.DontRequireReceiver);
					}
					else
					{
						root.SendMessage(parts[0], SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			EngineLoop.Frame();
		}

		void Show()
		{
			Print("scene " + Application.loadedLevelName);
			foreach (GameObject root in EngineLoop.Roots)
			{
				ShowObject(root);
			}
		}

		void ShowObject(GameObject go)
		{
			if (!go.activeInHierarchy)
			{
				return;
			}
			string text = null;
			LabelText(go, ref text);
			Print(text == null ? EngineLoop.PathOf(go) : EngineLoop.PathOf(go) + " \"" + text.Replace("\n", "\\n") + "\"");
			foreach (Transform child in go.transform)
			{
				ShowObject(child.gameObject);
			}
		}

		/// <summary>Starts what the game reaches outside itself (the stand-in game server); the online part.</summary>
		partial void StartServices();

		/// <summary>Stops what StartServices started.</summary>
		partial void StopServices();

		/// <summary>A touch on the object (NGUI's click); the plugins part.</summary>
		partial void Tap(GameObject target);

		/// <summary>A swipe gesture through EasyTouch; the plugins part.</summary>
		partial void Swipe(string direction);

		/// <summary>A tap on the screen through EasyTouch; the plugins part.</summary>
		partial void Touch();

		/// <summary>The text of the object's label, left null when it has none; the plugins part.</summary>
		partial void LabelText(GameObject go, ref string text);
	}
}
