// Stands in for Unity's UnityEngine (Unity 4 API): Resources (loads from the Resources folder beside the binaries) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.Headless;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] s_textExtensions = { ".xml", ".txt", ".csv", ".json", ".bytes" };
		static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

		internal static void Clear()
		{
			s_loaded.Clear();
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		/// <summary>Text files as TextAsset, .prefab files as inactive GameObject templates; missing art (texture,
		/// material, font, shader, clip) as a blank placeholder; anything else missing (or a null path) is null.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null)
			{
				return null;
			}
			string file = FindFile(path, systemTypeInstance);
			Object asset = null;
			if (file != null && !s_loaded.TryGetValue(file, out asset))
			{
				if (file.EndsWith(".prefab"))
				{
					List<GameObject> roots = SceneFile.Load(file, true);
					asset = roots.Count > 0 ? roots[0] : null;
				}
				else
				{
					asset = new TextAsset(File.ReadAllBytes(file));
					asset.name = Path.GetFileNameWithoutExtension(file);
				}
				s_loaded[file] = asset;
			}
			GameObject go = asset as GameObject;
			if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance))
			{
				asset = go.GetComponent(systemTypeInstance);
			}
			if (asset != null && systemTypeInstance.IsInstanceOfType(asset))
			{
				return asset;
			}
			string key = systemTypeInstance.FullName + ":" + path;
			if (!s_loaded.TryGetValue(key, out asset))
			{
				asset = Placeholder(systemTypeInstance, path.Substring(path.LastIndexOf('/') + 1));
				s_loaded[key] = asset;
			}
			return asset;
		}

		static string FindFile(string path, Type type)
		{
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir))
			{
				return null;
			}
			string name = Path.GetFileName(full);
			bool wantsPrefab = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object);
			bool wantsText = type == typeof(TextAsset) || type == typeof(Object);
			if (wantsPrefab && File.Exists(full + ".prefab"))
			{
				return full + ".prefab";
			}
			foreach (string ext in s_textExtensions)
			{
				if (wantsText && File.Exists(full + ext))
				{
					return full + ext;
				}
			}
			return null;
		}

		/// <summary>A blank stand-in for missing art (textures, materials, fonts, shaders, animation clips); null for other types.</summary>
		internal static Object Placeholder(Type type, string name)
		{
			bool art = typeof(Texture).IsAssignableFrom(type) || typeof(Material).IsAssignableFrom(type) || typeof(Font).IsAssignableFrom(type)
				|| typeof(AnimationClip).IsAssignableFrom(type) || typeof(Shader).IsAssignableFrom(type);
			if (!art)
			{
				return null;
			}
			if (type == typeof(Texture))
			{
				type = typeof(Texture2D);
			}
			// A nonPublic Activator call reaches internal parameterless constructors such as
			// Texture2D's. A texture placeholder therefore reports the default 2 by 2 size.
			Object placeholder = (Object)Activator.CreateInstance(type, true);
			placeholder.name = name;
			return placeholder;
		}
	}

	public class TextAsset : Object
	{
		byte[] m_bytes;

		public TextAsset()
		{
			m_bytes = new byte[0];
		}

		internal TextAsset(byte[] bytes)
		{
			m_bytes = bytes;
		}

		public string text
		{
			get { return new UTF8Encoding(false).GetString(m_bytes).TrimStart('\uFEFF'); }
		}

		public byte[] bytes
		{
			get { return m_bytes; }
		}
	}
}
