using Rules;
using UnityEngine;

/// <summary>
/// Merges a character's equipment meshes into one skinned mesh with one texture atlas. Meshes and
/// textures are not drawn here, so the merge only gives the render object its renderer and a blank atlas.
/// </summary>
public class CombineMeshesAndTextures
{
	public static void DoCombineSkinnedMeshes(SkinnedMeshRenderer[] sources, Transform root, Transform parent, GameObject renderObject, SkinMeshCombineUtility.MergeMode mergeMode)
	{
		if (renderObject.GetComponent<SkinnedMeshRenderer>() == null)
		{
			renderObject.AddComponent<SkinnedMeshRenderer>();
		}
	}

	public static Texture GenerateTextureAtlas(SkinnedMeshRenderer target, SkinnedMeshRenderer[] sources, EquipmentAtlasLayout[] layouts, int atlasSize, bool keepReadable)
	{
		return new Texture2D(atlasSize, atlasSize);
	}
}
