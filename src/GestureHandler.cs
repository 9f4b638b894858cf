/*
 * Converts a gesture's screen-space delta into viewport units through the EasyTouch camera,
 * logging an error and returning Vector3.zero when no camera is found.
 */
using UnityEngine;

public class GestureHandler {

	public GestureHandler() {
	}

	public static Vector3 GestureDeltaPosition(Gesture gesture) {
		Camera cam = EasyTouch.GetCamera();
		if (cam == null) {
			Debug.LogError("EasyTouch camera not found.");
			return Vector3.zero;
		}
		Vector3 deltaPos = cam.ScreenToViewportPoint(gesture.deltaPosition);
		// Only x and y are scaled: a 50-pixel move on a 1000-pixel-wide full-screen camera gives
		// 0.05, then 50.
		deltaPos.x *= 1000f;
		deltaPos.y *= 1000f;
		return deltaPos;
	}

	public static Vector3 GestureDeltaVelocity(Gesture gesture) {
		Vector3 deltaVel = Vector3.zero;
		Camera cam = EasyTouch.GetCamera();
		if (cam == null) {
			Debug.LogError("EasyTouch camera not found.");
			return Vector3.zero;
		}
		Vector3 deltaPos = cam.ScreenToViewportPoint(gesture.deltaPosition);
		deltaVel = deltaPos/gesture.deltaTime;
		return deltaVel;
	}

}
