/// <summary>
/// How a tween repeats after reaching its end.
/// </summary>
public enum LoopType {
	/***
	 * 
	 *  consecutive looping
	 * 
	 * */
	loop,
	/***
	 * 
	 *  loops inreverse upon completion
	 * 
	 * */
	pingPong
}
