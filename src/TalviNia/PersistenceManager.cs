using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using JsonFx.Json;
using UnityEngine;

namespace TalviNia
{
	/// <summary>
	/// Saves objects as JSON files in the persistent data folder, in an envelope
	/// {"versionInfo":{"version":n},"saveObject":{...}}, encrypted on disk once UseEncryption is on.
	/// The text of each file read or written is cached by path until FlushCache.
	/// </summary>
	public class PersistenceManager
	{
		public interface IPersistentDataObject
		{
			void OnLoadPersistentData(object data, int version);
		}

		public class OldVersionException : Exception
		{
			public OldVersionException(float found, float expected)
				: base("Saved data version " + found + " does not match " + expected)
			{
			}
		}

		private const int SAVE_VERSION = 1;

		private static PersistenceManager m_instance = null;

		private static bool s_useEncryption = false;
		private static byte[] s_key;
		private static byte[] s_iv;

		private Dictionary<string, string> m_cache = new Dictionary<string, string>();

		public static PersistenceManager Instance
		{
			get
			{
				if (m_instance == null)
				{
					Debug.LogError("<!> No PersistenceManager was created! Please call PersistenceManager.Create()");
				}
				return m_instance;
			}
		}

		public static void Create()
		{
			if (m_instance == null)
			{
				m_instance = new PersistenceManager();
			}
		}

		public void Initialize()
		{
			m_cache.Clear();
			Directory.CreateDirectory(Application.persistentDataPath);
		}

		/// <summary>
		/// The key and salt make the AES key and IV. encryptInEditor only matters in the editor.
		/// </summary>
		public static void UseEncryption(bool useEncryption, bool encryptInEditor, string key, string salt)
		{
#if UNITY_EDITOR
			useEncryption = useEncryption && encryptInEditor;
#endif
			s_useEncryption = useEncryption;
			byte[] derived = Rfc2898DeriveBytes.Pbkdf2(key, Encoding.UTF8.GetBytes(salt), 1000, HashAlgorithmName.SHA1, 48);
			s_key = new byte[32];
			s_iv = new byte[16];
			Array.Copy(derived, 0, s_key, 0, 32);
			Array.Copy(derived, 32, s_iv, 0, 16);
		}

		public string GetPath()
		{
			return Application.persistentDataPath + "/";
		}

		public void FlushCache()
		{
			m_cache.Clear();
		}

		/// <summary>
		/// Writes the object's file and returns its plain JSON text, which is what goes online.
		/// </summary>
		public byte[] SaveObject(string path, IPersistentDataObject saveObject)
		{
			Dictionary<string, object> versionInfo = new Dictionary<string, object>();
			versionInfo.Add("version", SAVE_VERSION);
			Dictionary<string, object> envelope = new Dictionary<string, object>();
			envelope.Add("versionInfo", versionInfo);
			envelope.Add("saveObject", saveObject);

			string json = JsonWriter.Serialize(envelope);
			byte[] plain = Encoding.UTF8.GetBytes(json);
			File.WriteAllBytes(path, s_useEncryption ? Crypt(plain, true) : plain);
			m_cache[path] = json;
			return plain;
		}

		/// <summary>
		/// False, after logging, when the file is missing or unreadable or the object refuses its
		/// version.
		/// </summary>
		public bool LoadObject(string path, IPersistentDataObject loadObject)
		{
			try
			{
				string json;
				if (!m_cache.TryGetValue(path, out json))
				{
					if (!File.Exists(path))
					{
						return false;
					}
					byte[] bytes = File.ReadAllBytes(path);
					json = Encoding.UTF8.GetString(s_useEncryption ? Crypt(bytes, false) : bytes);
				}

				Dictionary<string, object> envelope = new JsonReader(json).Deserialize() as Dictionary<string, object>;
				Dictionary<string, object> versionInfo = envelope["versionInfo"] as Dictionary<string, object>;
				loadObject.OnLoadPersistentData(envelope["saveObject"], Convert.ToInt32(versionInfo["version"]));
				m_cache[path] = json;
				return true;
			}
			catch (OldVersionException e)
			{
				Debug.Log("Old save data in " + path + ": " + e.Message);
			}
			catch (Exception e)
			{
				Debug.LogError("Could not load " + path + ": " + e.Message);
			}
			return false;
		}

		private static byte[] Crypt(byte[] data, bool encrypt)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = s_key;
				aes.IV = s_iv;
				ICryptoTransform transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor();
				return transform.TransformFinalBlock(data, 0, data.Length);
			}
		}
	}
}
