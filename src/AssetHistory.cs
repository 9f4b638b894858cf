/// <summary>
/// Global service made and kept by the loader; nothing records into it yet.
/// </summary>
public class AssetHistory : Singleton<AssetHistory>
{
	public void Initialize()
	{
	}
}
