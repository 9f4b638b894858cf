using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads assets from Resources by folder and name and keeps them until UnloadAll. It works before
/// Initialize.
/// </summary>
public class AssetManager : Singleton<AssetManager>
{
	public LanguageFontInfo languageFontInfo;

	private Dictionary<string, Object> m_assets = new Dictionary<string, Object>();

	public void Initialize()
	{
	}

	public Object GetAsset(string assetName)
	{
		return GetAsset(assetName, string.Empty);
	}

	/// <summary>
	/// Null, after logging, when there is no such asset.
	/// </summary>
	public Object GetAsset(string assetName, string folder)
	{
		string path = folder + assetName;
		Object asset;
		if (!m_assets.TryGetValue(path, out asset) || asset == null)
		{
			asset = Resources.Load(path);
			if (asset == null)
			{
				Debug.LogWarning("Asset " + path + " not found");
				return null;
			}
			m_assets[path] = asset;
		}
		return asset;
	}

	public void UnloadAll()
	{
		m_assets.Clear();
	}
}
