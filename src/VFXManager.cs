/// <summary>
/// Global service made and kept by the loader; the effects themselves are inert here.
/// </summary>
public class VFXManager : Singleton<VFXManager>
{
	public void Initialize()
	{
	}
}
