// Stands in for Unity's UnityEngine (Unity 4 API): cameras, renderers, materials, shaders, textures, fonts and GUI.
// Nothing is drawn: they keep the values set on them.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float farClipPlane = 1000f;

		/// <summary>The enabled camera tagged MainCamera on an active object.</summary>
		public static Camera main
		{
			get
			{
				foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.CompareTag("MainCamera"))
					{
						return c;
					}
				}
				return null;
			}
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			// This divides by the whole screen size, so unlike Unity it ignores the camera's
			// viewport rect.
			return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
		}
	}

	public class Renderer : Component
	{
		Material[] m_materials = { new Material((Shader)null) };

		public bool castShadows = true;
		public bool receiveShadows = true;

		public Material material
		{
			// This getter gives the shared instance itself, where Unity's renderer.material makes
			// a per-renderer copy. Changing the result here therefore changes sharedMaterial too.
			get { return m_materials.Length > 0 ? m_materials[0] : null; }
			set { m_materials = new Material[] { value }; }
		}

		public Material sharedMaterial
		{
			get { return material; }
			set { material = value; }
		}

		public Material[] materials
		{
			get { return m_materials; }
			set { m_materials = value ?? new Material[0]; }
		}

		public Material[] sharedMaterials
		{
			get { return m_materials; }
			set { materials = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_properties = new Dictionary<string, object>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		internal Material() : this((Shader)null)
		{
		}

		public Shader shader { get; set; }

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public bool HasProperty(string propertyName) { return m_properties.ContainsKey(propertyName); }
		public void SetColor(string propertyName, Color color) { m_properties[propertyName] = color; }
		public void SetFloat(string propertyName, float value) { m_properties[propertyName] = value; }
		public void SetTexture(string propertyName, Texture texture) { m_properties[propertyName] = texture; }

		public Color GetColor(string propertyName)
		{
			object v;
			return m_properties.TryGetValue(propertyName, out v) && v is Color ? (Color)v : Color.white;
		}

		public Texture GetTexture(string propertyName)
		{
			object v;
			return m_properties.TryGetValue(propertyName, out v) ? v as Texture : null;
		}
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		internal static void Clear()
		{
			s_shaders.Clear();
		}

		/// <summary>Every shader exists.</summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!s_shaders.TryGetValue(name, out s))
			{
				s = new Shader();
				s.name = name;
				s_shaders[name] = s;
			}
			return s;
		}
	}

	public class Texture : Object
	{
		protected int m_width = 2;
		protected int m_height = 2;

		public virtual int width { get { return m_width; } set { m_width = value; } }
		public virtual int height { get { return m_height; } set { m_height = value; } }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			m_width = width;
			m_height = height;
		}

		internal Texture2D()
		{
		}

		public bool LoadImage(byte[] data)
		{
			// Any non-empty byte array counts as success, and no image is decoded. Unlike Unity,
			// width and height keep whatever they were.
			return data != null && data.Length > 0;
		}
	}

	public sealed class RenderTexture : Texture
	{
		public bool IsCreated()
		{
			return false;
		}
	}

	public sealed class Font : Object
	{
		public CharacterInfo[] characterInfo = new CharacterInfo[0];
	}

	public struct CharacterInfo
	{
	}

	public class GUI
	{
		public static void Box(Rect position, string text)
		{
		}
	}
}
