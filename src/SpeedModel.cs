/*
 * Turns a time-indexed speed table into a current forward speed in metres per second. At Start the
 * table is loaded from a text resource whose rows hold a time, a slow speed and a fast speed.
 * m_speedBlend mixes the slow and fast speeds of each row, and the current curve time picks the
 * pair of rows to interpolate between, linearly or by Catmull-Rom. The result is scaled by the
 * global and debug multipliers and converted from kph. Curve time moves only when a caller runs
 * UpdateCurveTime, which advances it steadily or, after a time or speed adjustment, blends it from
 * the old time to a target time over the blend duration. Update adds debug controls: number keys
 * that apply penalties and a speed plot on the main camera.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class SpeedModel : EntityComponent
{
	public enum InterpolateType {LINEAR, CATMULL_ROM};

	/// <summary>
	/// The table speeds are in kph; GetSpeed converts its results to m/s with this factor, and the
	/// readout and speed adjustments convert back with the inverse.
	/// </summary>
	public const float KPH_TO_MPS = (1000.0f / 3600.0f);
	public const float MPS_TO_KPH = (3600.0f / 1000.0f);


	public float m_debugMultiplier = 1.0f;
	/// <summary>
	/// A value of 0 uses each row's slow speed and 1 uses its fast speed; Update clamps it to that
	/// range every frame.
	/// </summary>
	public float m_speedBlend = 0.5f;
	private float m_globalSpeedMultiplier = 1.0f;
	private float m_globalTimeMultiplier = 1.0f;
	/// <summary>
	/// Scales how fast UpdateCurveTime advances curve time when no blend is in progress.
	/// </summary>
	private float m_curveAccelerationModifier = 1.0f;
	private float m_currentCurveTime = 0.0f;

	/// <summary>
	/// When set, UpdateCurveTime returns at once, so both normal advance and any pending blend
	/// stop.
	/// </summary>
	private bool m_bCurveFrozen = false;
	/// <summary>
	/// Together with the three fields below, this is blend state written by ApplyTimeAdjustment;
	/// UpdateCurveTime uses it to move curve time from m_lastCurveTime to m_desiredCurveTime as the
	/// remaining time counts down.
	/// </summary>
	private float m_totalPenaltyBlendTime;
	private float m_currentPenaltyBlendTime;
	private float m_desiredCurveTime;
	private float m_lastCurveTime;

	public InterpolateType m_interpolationType = InterpolateType.LINEAR;
	public bool m_debugPlotSpeed = false;
    /// <summary>
    /// Holds the last m_debugPlotSpeed value that Update acted on, so the plot component is changed
    /// only when the flag flips.
    /// </summary>
    private bool m_debugPlotSpeedChanged = false;
    public bool Use_1234_Keys_Add_Penalty = false;
    
    /// <summary>
    /// Rows are kept in strictly ascending time order by LoadSpeedData, which the range searches
    /// depend on.
    /// </summary>
    private List<SpeedData> m_speedDataTable = new List<SpeedData>();

    public float GlobalSpeedMultiplier
    {
        get { return m_globalSpeedMultiplier; }
        set { m_globalSpeedMultiplier = value; }
    }

    public float GlobalTimeMultiplier
    {
        get { return m_globalTimeMultiplier; }
        set { m_globalTimeMultiplier = value; }
    }

    public float CurrentCurveTime
    {
        get { return m_currentCurveTime; }
        set { m_currentCurveTime = value; }
    }

    public float CurveAccelerationModifier
    {
        get { return m_curveAccelerationModifier; }
        set { m_curveAccelerationModifier = value; }
    }

    public bool FreezeAccelerationCurve
    {
        get { return m_bCurveFrozen; }
        set { m_bCurveFrozen = value; }
    }

    /// <summary>
    /// Resource path passed to Resources.Load, so it has to be set before Start runs.
    /// </summary>
    public string SpeedDataFile { get; set; }

    private void OnGUI()
    {
        if (m_debugPlotSpeed)
        {
            // GetCurrentSpeed gives m/s, and the readout shows it in kph.
            float speed = GetCurrentSpeed() * MPS_TO_KPH;
            string speedGUI = "SPEED: " + speed.ToString("0.00");
            GUI.Box(new Rect(10, 10, 140, 60), speedGUI);
        }
    }
	
	public class SpeedData 
	{
		public float m_timeSample;
		public float m_slowSpeed;
		public float m_fastSpeed;
		
		public SpeedData(float timeSample, float slowSpeed, float fastSpeed)
		{
			m_timeSample = timeSample;
			m_slowSpeed = slowSpeed;
			m_fastSpeed = fastSpeed;
		}
	}
	
	public void Start()
	{
		LoadSpeedData();
	}
	
	private void Update()
	{
        if (Use_1234_Keys_Add_Penalty)
        {
    		// The else-if chain applies at most one penalty per frame, moving curve time back by 1
    		// to 4 seconds with the default blend.
    		if (Input.GetKeyDown(KeyCode.Alpha1))
    		{
    			ApplyTimeAdjustment(-1.0f);
    		}
    		else if (Input.GetKeyDown(KeyCode.Alpha2))
    		{
    			ApplyTimeAdjustment(-2.0f);
    		}
    		else if (Input.GetKeyDown(KeyCode.Alpha3))
    		{
    			ApplyTimeAdjustment(-3.0f);
    		}
    		else if (Input.GetKeyDown(KeyCode.Alpha4))
    		{
    			ApplyTimeAdjustment(-4.0f);
    		}
        }
	
		// The camera is found by the name "Main Camera"; if it is missing, the flag change is
		// still recorded and is not retried.
		if (m_debugPlotSpeed != m_debugPlotSpeedChanged)
		{
			GameObject cameraObject = GameObject.Find("Main Camera");
			if (cameraObject != null)
			{
				if (m_debugPlotSpeed)
				{
					if (cameraObject.GetComponent<PlotGraph>() == null)
					{
						cameraObject.AddComponent("PlotGraph");
					}
					else
					{
						cameraObject.GetComponent<PlotGraph>().enabled = true;
					}
				}
				else
				{
					if (cameraObject.GetComponent<PlotGraph>() != null)
					{
						cameraObject.GetComponent<PlotGraph>().enabled = false;
					}
				}
			}

			m_debugPlotSpeedChanged = m_debugPlotSpeed;
		}

		m_speedBlend = Mathf.Clamp(m_speedBlend, 0.0f, 1.0f);
	}
	
	public void UpdateCurveTime(float deltaTime)
	{
		if (m_bCurveFrozen)
		{
			return;
		}

		if (m_currentPenaltyBlendTime > 0.0f)
		{
			// Example: with a blend time of 0.5, the first call gives blend 1 and keeps the old
			// time; at 0.25 remaining the time sits halfway; once the remaining time reaches zero,
			// the else branch resumes normal advance from the current value.
			float blend = m_currentPenaltyBlendTime / m_totalPenaltyBlendTime;
			m_currentCurveTime = Mathf.Lerp(m_desiredCurveTime, m_lastCurveTime, blend);

			m_currentPenaltyBlendTime -= deltaTime;
		}
		else
		{
			m_currentCurveTime += deltaTime * m_curveAccelerationModifier;
		}
	}

    public float GetCurrentSpeed()
	{
		return GetSpeed(m_currentCurveTime);
	}

	public float GetLastDataTime()
	{
		if (m_speedDataTable.Count > 0)
		{
			// Time of the last row, or 0 when the table is empty.
			return m_speedDataTable[m_speedDataTable.Count -1].m_timeSample;
		}
		else
		{
			return 0.0f;
		}
	}
	
	private float TranslateSpeedToTime(float speedAdjustmentPercentage)
	{
		// This won't be exact due to the floating point approximation but it's more efficient and we can use
		// scientific notation for relative time which is nicer than speed returned in meters per second.
		
		float speedMultiplier = m_globalSpeedMultiplier * m_debugMultiplier;
		// The current speed and the row speeds below both include the multipliers, so the
		// comparison takes place in one scaled kph scale.
		float kphSpeed = GetCurrentSpeed() * MPS_TO_KPH;
		float adjustment = kphSpeed * (speedAdjustmentPercentage * 0.01f);
		float newKphSpeed = kphSpeed + adjustment;

		if (newKphSpeed < 0)
		{
			newKphSpeed = 0.0f;
		}

		// Fewer than two rows, or a target speed that no row exceeds, gives a zero time offset.
		if (m_speedDataTable.Count < 2)
		{
			return 0.0f;
		}

		bool foundRange = false;
		int i = 0;
		SpeedData previousSpeedData = m_speedDataTable[0];
		SpeedData nextSpeedData = m_speedDataTable[0]; //Dummy init
		for (i = 1; i < m_speedDataTable.Count; i++)
		{
			nextSpeedData = m_speedDataTable[i];
			// Stops at the first row after row 0 whose scaled speed exceeds the target, keeping
			// the row before it as the lower end of the range.
			if (newKphSpeed < GetLerpedSpeed(nextSpeedData) * speedMultiplier)
			{
				foundRange = true;
				break;
			}

			previousSpeedData = m_speedDataTable[i];
		}

		if (!foundRange)
		{
			return 0.0f;
		}

		float currentLerpedSpeed = GetLerpedSpeed(previousSpeedData) * speedMultiplier;
		float nextLerpedSpeed = GetLerpedSpeed(nextSpeedData) * speedMultiplier;

		// Example: rows at time 10 with 80 kph and time 20 with 120 kph and a target of 110 give
		// 0.75, a time of 17.5, and an offset of 2.5 from a curve time of 15. Mathf.Lerp clamps
		// the fraction to the range 0 to 1, so a target below row 0 maps to row 0's time.
		float lerpTime = (newKphSpeed - currentLerpedSpeed) / (nextLerpedSpeed - currentLerpedSpeed);
		float desiredTime = Mathf.Lerp(previousSpeedData.m_timeSample, nextSpeedData.m_timeSample, lerpTime);

		float deltaTime = desiredTime - CurrentCurveTime;

		return deltaTime;
	}

    /// <summary>
    /// Take the speed adjustment percentage value and translate that to a time change.
    /// This then gets allpied to the time value of the speed model.
    /// </summary>
    /// <param name="speedAdjustmentPercentage"></param>
    /// <param name="blendTime"></param>
	public void ApplySpeedAdjustment(float speedAdjustmentPercentage, float blendTime = 0.5f)
	{
		// Convert to time then add to the current time that determines our position on the curve.

		float timeDelta = TranslateSpeedToTime(speedAdjustmentPercentage);

		ApplyTimeAdjustment(timeDelta, blendTime);
	}
	
	public void ApplyTimeAdjustment(float timeValue, float blendTime = 0.5f)
	{
		// The target is clamped at zero, and the starting time is kept so that UpdateCurveTime can
		// blend from it.
		m_desiredCurveTime = m_currentCurveTime + timeValue;
		if (m_desiredCurveTime < 0.0f)
		{
			m_desiredCurveTime = 0.0f;
		}

		m_lastCurveTime = m_currentCurveTime;
		
		m_totalPenaltyBlendTime = blendTime;
		m_currentPenaltyBlendTime = blendTime;
		// A blend time of zero or less jumps straight to the target, and since the remaining blend
		// time is also zero or less, UpdateCurveTime advances normally from there.
		if (blendTime <= 0.0f)
		{
			m_currentCurveTime = m_desiredCurveTime;
		}
	}

	/// <summary>
	/// Forces an explicit speed immedately without any time interpolation. This is used for testing and special cases where the LD team
	/// needs to murder a character forcing a high velocity without blending to that speed. This was created for a discrete test case.
	/// </summary>
	/// <param name="desiredSpeed"></param>
	public void ForceImmediateExplicitSpeed(float desiredSpeed)
	{
		float kphSpeed = GetCurrentSpeed() * MPS_TO_KPH;
		desiredSpeed *= MPS_TO_KPH;

		float deltaSpeed = desiredSpeed - kphSpeed;

		// Example: a current speed of 20 m/s (72 kph) and a desired speed of 25 m/s (90 kph) give
		// a 25 percent adjustment, which is turned into a time offset the same way as in
		// ApplySpeedAdjustment.
		float percent = deltaSpeed / kphSpeed * 100.0f;
		float newTime = TranslateSpeedToTime(percent);

		m_desiredCurveTime = m_currentCurveTime + newTime;
		if (m_desiredCurveTime < 0.0f)
		{
			m_desiredCurveTime = 0.0f;
		}

		m_currentCurveTime = m_desiredCurveTime;
		m_lastCurveTime = m_desiredCurveTime;

		// Clearing the blend state cancels any penalty blend in progress, so the jump holds.
		m_totalPenaltyBlendTime = 0.0f;
		m_currentPenaltyBlendTime = 0.0f;
	}
	
	private float GetLerpedSpeed(SpeedData speedData)
	{
		// Example: a slow speed of 60, a fast speed of 100 and a blend of 0.5 give 80.
		return Mathf.Lerp(speedData.m_slowSpeed, speedData.m_fastSpeed, m_speedBlend);
	}

    /// <summary>
    /// Gets the speed at a particular time.
    /// </summary>
    /// <param name="curveTime"></param>
    /// <returns></returns>
	public float GetSpeed(float curveTime)
	{
		float speedMultiplier = m_globalSpeedMultiplier * m_debugMultiplier;

		if (m_speedDataTable.Count == 0)
		{
			return 0.0f;
		}

		// Negative times use the first row, and times at or past the last row's time use the last
		// row, so the speed is flat outside the table.
		if (curveTime < 0.0f)
		{
			return GetLerpedSpeed(m_speedDataTable[0]) * speedMultiplier * KPH_TO_MPS;
		}

		bool foundRange = false;
		int i = 0;
		// The search starts at row 1, so when a range is found, i is at least 1 and row i-1 is
		// always a real row.
		for (i = 1; i < m_speedDataTable.Count; i++)
		{
			SpeedData speedData = m_speedDataTable[i];
			if (curveTime < speedData.m_timeSample)
			{
				foundRange = true;
				break;
			}
		}

		if (!foundRange)
		{
			return GetLerpedSpeed(m_speedDataTable[m_speedDataTable.Count - 1]) * speedMultiplier * KPH_TO_MPS;
		}

		float interpolatedSpeed = 0.0f;
		if (m_interpolationType == InterpolateType.LINEAR)
		{
			float speed0Time = i > 0 ? m_speedDataTable[i - 1].m_timeSample : 0.0f;
			float speed0 = i > 0 ? GetLerpedSpeed(m_speedDataTable[i - 1]) : 0.0f;

			float speed1Time = m_speedDataTable[i].m_timeSample;
			float speed1 = GetLerpedSpeed(m_speedDataTable[i]);

			float speedTimeRange = speed1Time - speed0Time;
			// Example: rows at time 10 with 80 kph and time 20 with 120 kph and a curve time of
			// 12.5 give 0.25, which is 90 kph or 25 m/s. A time before row 0 gives a negative
			// fraction, which Mathf.Lerp clamps to row 0's speed.
			float curveTimeWithinRange = (curveTime - speed0Time) / speedTimeRange;

			interpolatedSpeed = Mathf.Lerp(speed0, speed1, curveTimeWithinRange);
		}
		else
		{
			// Catmull-Rom interpolation
			int dataSize = m_speedDataTable.Count;

			// Catmull-Rom needs the rows on either side of the range, and at the ends of the table
			// the edge row is repeated in place of the missing neighbour.
			SpeedData[] points = new SpeedData[4];
			points[1] = i > 0 ? m_speedDataTable[i - 1] : m_speedDataTable[0];
			points[2] = m_speedDataTable[i];
			points[0] = i > 1 ? m_speedDataTable[i - 2] : points[1];
			points[3] = (i + 1) < dataSize ? m_speedDataTable[i + 1] : points[2];

			float speedTimeRange = points[2].m_timeSample - points[1].m_timeSample;
			float curveTimeWithinRange = (curveTime - points[1].m_timeSample) / speedTimeRange;

			interpolatedSpeed = CatmullRom(
				GetLerpedSpeed(points[0]),
				GetLerpedSpeed(points[1]),
				GetLerpedSpeed(points[2]),
				GetLerpedSpeed(points[3]),
				curveTimeWithinRange);
		}

		return interpolatedSpeed * speedMultiplier * KPH_TO_MPS;
	}

	private void LoadSpeedData()
	{
		TextAsset textAsset = (TextAsset)Resources.Load(SpeedDataFile, typeof(TextAsset));
		if (textAsset == null)
		{
			Debug.Log("Speed data " + SpeedDataFile + " file not found.");
			return;
		}

		string text = textAsset.text;
	
		// Blank lines give one token, so they are logged and skipped. A trailing carriage return
		// is accepted, because NumberStyles.Float allows trailing white space.
		string[] lines = text.Split("\n"[0]);
		float lastTimeSample = -1.0f;

		for (int i = 0; i < lines.Length; i++)
		{
			string[] tokens = lines[i].Split("," [0]);

			if (tokens.Length != 3)
			{
				Debug.Log("Speed data expecting 3 values not " + tokens.Length + " in " + SpeedDataFile + " line " + i);
				continue;
			}

			float timeSample, slowSpeed, fastSpeed;
			// A row where any value fails to parse is skipped without a log message.
			if (float.TryParse(tokens[0], NumberStyles.Float, CultureInfo.InvariantCulture, out timeSample) &&
				float.TryParse(tokens[1], NumberStyles.Float, CultureInfo.InvariantCulture, out slowSpeed) &&
				float.TryParse(tokens[2], NumberStyles.Float, CultureInfo.InvariantCulture, out fastSpeed))
			{
				// Times have to rise strictly, so a repeated or lower time is logged and dropped.
				// The first row also has to be later than -1.
				if (timeSample > lastTimeSample)
				{
					m_speedDataTable.Add(new SpeedModel.SpeedData(timeSample, slowSpeed, fastSpeed));
					lastTimeSample = timeSample;
				}
				else
				{
					Debug.Log("SpeedModel time not ascending order in " + SpeedDataFile + " line " + i);
				}
			}
		}
		
		if (m_speedDataTable.Count == 0)
		{
			Debug.Log("Warning: speed data table is empty");
		}
	}

    /// <summary>
    /// Uniform Catmull-Rom over four samples: t = 0 returns y1 and t = 1 returns y2, with y0 and y3
    /// shaping the slopes at each end.
    /// </summary>
    public float CatmullRom(float y0, float y1, float y2, float y3, float t)
	{
		float t2 = t*t;
		float t3 = t2*t;
		return 0.5f * ((2 * y1) + 
			(-y0 + y2) * t + 
			(2 * y0 - 5 * y1 + 4 * y2 - y3) * t2 + 
			(-y0 + 3 * y1- 3 * y2 + y3) * t3);
	}
	
	/// <summary>
	/// Logs the speed at fixed curve times under both interpolation types, then leaves the model
	/// set to LINEAR with its curve time reset to zero.
	/// </summary>
	public void DoTests()
	{
		float[] testValues = new float[] {-1000.0f, 0.0f, 3.0f, 13.2f, 60.0f, 99.0f};

		string log = "---- SpeedModel Test CATMULL_ROM ----\n";
		m_interpolationType = InterpolateType.CATMULL_ROM;
		foreach (float value in testValues) 
		{
			CurrentCurveTime = value;
			log += "Speed(" + value.ToString() + ") = " + GetCurrentSpeed().ToString() + "\n";
		}

		log += "---- SpeedModel Test LINEAR ----\n";
		m_interpolationType = InterpolateType.LINEAR;
		foreach (float value in testValues) 
		{
			CurrentCurveTime = value;
			log += "Speed(" + value.ToString() + ") = " + GetCurrentSpeed().ToString() + "\n";
		}
		
		Debug.Log(log);
	
		CurrentCurveTime = 0.0f;
	}
}
