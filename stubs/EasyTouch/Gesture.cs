// Stands in for EasyTouch 3.x Gesture: what a touch event tells of the finger.
using UnityEngine;

public class Gesture
{
	public Vector2 position;
	public Vector2 deltaPosition;
	public float deltaTime;
	public EasyTouch.SwipeType swipe;
}
