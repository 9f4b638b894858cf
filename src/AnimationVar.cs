/// <summary>
/// One animator input: a unique name, the animator variable it sets, its type and its value as
/// text.
/// </summary>
public class AnimationVar
{
	public string name;
	public string varName;
	public string type;
	public string value;
}
