/*
 * Counts a UILabel down from a value set through SetSecondsRemaining, subtracting frame time in
 * each Update. It calls onTimerEnd once when the count reaches zero, because the clamped zero
 * makes later Updates return early.
 */
using UnityEngine;

public class CountdownTimerWidget : MonoBehaviour
{
	public delegate void CountdowTimerEvent(CountdownTimerWidget widget);

	private UILabel _label;
	private double _secondsRemaining;

	public CountdowTimerEvent onTimerEnd;

	void Start()
	{
		_label = GetComponent<UILabel>();
		// Reapplies any value set before Start, when the label was not yet cached and its text
		// could not be written.
		SetSecondsRemaining(_secondsRemaining);
	}

	void Update()
	{
		double updatedSecondsRemaining;

		if (_secondsRemaining <= 0.0f)
		{
			return;
		}

		updatedSecondsRemaining = _secondsRemaining - Time.deltaTime;
		SetSecondsRemaining(updatedSecondsRemaining);

		if (updatedSecondsRemaining <= 0.0f)
		{
			if (onTimerEnd != null)
			{
				onTimerEnd(this);
			}
		}
	}
	
	public void SetSecondsRemaining(double seconds)
	{
		if (seconds < 0.0)
		{
			seconds = 0.0;
		}

		_secondsRemaining = seconds;

		if (_label == null)
		{
			return;
		}
		
		_label.text = FormatTimeString(_secondsRemaining);
	}
	
	public static string FormatTimeString(double seconds)
	{
		System.TimeSpan time = System.TimeSpan.FromSeconds(seconds);
		
		// Example: 3725 s gives "001:02:05" and 125 s gives "02:05". Whole days are dropped,
		// because Hours is only the hours component.
		if (time.Hours > 0)
		{
			return string.Format("{0:000}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
		}
		else
		{
			return string.Format("{0:00}:{1:00}", time.Minutes, time.Seconds);
		}
	}
}
