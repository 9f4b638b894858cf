/// <summary>
/// Interface for a Sparkle Manager. 
/// </summary>
public interface ISparkleManager
{
	/// <summary>
	/// For updating dynamic properties each + relevant tests
	/// </summary>
	bool SparkleTest(string name);
	
	/// <summary>
	/// Registers a sparkle delegate with the sparkle manager.
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="function">Function.</param>
	void RegisterUISparkleDelegate(string name, UISparkle.OnUISparkleDelegate function);
	
	/// <summary>
	/// Deregisters a sparkle subscriber. 
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="function">Function.</param>
	void DeregisterUISparkleDelegate( string name, UISparkle.OnUISparkleDelegate function );
}
