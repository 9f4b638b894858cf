/// <summary>
/// Options for merging skinned meshes into one (see CombineMeshesAndTextures).
/// </summary>
public class SkinMeshCombineUtility
{
	public enum MergeMode
	{
		NoSubmeshes,
		SubmeshesPerInstance,
		SubmeshPerMaterial,
	}
}
