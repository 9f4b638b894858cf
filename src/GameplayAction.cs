/// <summary>
/// Player input actions; Num comes last, so its value 7 counts all the entries before it.
/// </summary>
public enum GameplayAction {
	None,
	TapForAction,
	TapForStart,
	ReleaseForAction,
	TapForActionLeft,
	TapForActionRight,
	UpdateTouchTimer,
	Num
}
