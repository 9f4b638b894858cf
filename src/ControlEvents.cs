/// <summary>
/// NONE is 0. NUM must stay last, since it counts the events before it.
/// </summary>
public enum ControlEvents 
{
	NONE = 0,
	
	// glide events
	SWIPE_LEFT,
	SWIPE_RIGHT,
	SWIPE_UP,
	SWIPE_DOWN,
	SWIPE_OTHER,
	
	SWIPE,
	
	// glide track events
	TAP_LEFT,
	TAP_RIGHT,
	
	// poke event
	TAP_ANYWHERE,
	
	// jump_flick events
	TOUCH_DOWN,
	TOUCH_UP,
	
	// handleflick events
	TOUCH_START,
	TOUCH_LEFT,
	TOUCH_RIGHT,
	TOUCH_LONG_UP,
	
	// rodeo events
	DRAG,
	DRAG_END,
	
	// sky events
	PINCH_IN,
	PINCH_OUT,
	PINCH_END,
	
	TWIST,
	TWIST_END,
	
	NUM
}
