/*
 * Runs a cooldown as a small state machine, and the current state decides which of the AVAILABLE,
 * UNAVAILABLE and PROCESSING elements is shown. AttemptInvokeCooldown moves from Available to
 * Processing and raises OnAttemptInvoke. The result is then reported through the protected
 * OnInvokeSuccessful, which stamps the cooldown and moves to Unavailable, or OnInvokeFailed, which
 * stamps it but returns to Available. Update polls the UTC timestamps each frame. It returns
 * Unavailable to Available once m_cooldownTime has passed, and it abandons Processing after
 * m_pendingTimeLimit seconds.
 */
using System;
using System.Text;

using UnityEngine;

/// <summary>
/// Cool down UI widget. Disables itself while within cool down and automatically switches back
/// to being being active after cool down expires. Does not seralize cool down time.
///
/// Intended for fire-and-done usage. e.g. battle success, send message buttons, etc.
/// </summary>
public class CooldownWidget : ModuleContext
{
    private const string AVAILABLE      = "AvailableState";
    private const string UNAVAILABLE    = "UnavailableState";
    private const string PROCESSING     = "ProcessingState";
    private const string TIMER          = "Timer";

    public enum State
    {
        None,
        Available,
        Unavailable,
        Processing
    };

    public  float m_cooldownTime = 1.0f; // How long the cool down last, in seconds
    public  float m_pendingTimeLimit = 5.0f; // The time allowed before the response times out
    public  bool m_attemptInvokeOnAwake; // flag to attempt an invoke by default

    /// <summary>
    /// Each callback starts as an empty delegate, so it can be invoked without a null check.
    /// </summary>
    public System.Action OnAttemptInvoke = delegate { };
    public System.Action OnSuccess       = delegate { };
    public System.Action OnFail          = delegate { };
    public System.Action OnFailCooldown  = delegate { };
    public System.Action OnPendingExpired = delegate { };

    private DateTime                m_pendingTimeStamp;
    /// <summary>
    /// No value means no cooldown has ever started, and InCooldown treats that as not cooling down.
    /// </summary>
    protected DateTime?              m_cooldownTimeStamp; // Time stamp of last button press. In utc.

    private State   m_currentState;
    private UILabel m_timerLabel;
    /// <summary>
    /// Reused buffer passed to the time formatter, so the timer text built each frame uses one
    /// builder.
    /// </summary>
    private StringBuilder m_stringBuilder = new StringBuilder(64);

    public override void Awake()
    {
        base.Awake();

        GameObject timer = TryGetElement(TIMER);
        if (timer != null)
        {
            m_timerLabel = timer.GetComponent<UILabel>();
        }

        // Grab state based on timestamp.
		if(m_cooldownTimeStamp != null && InCooldown())
        {
            // m_currentState starts as None, so whichever state is chosen here differs from it,
            // and SetState always sets up element visibility during Awake.
            SetState(State.Unavailable);
        }
        else
        {
            SetState(State.Available);
        }

        if (m_attemptInvokeOnAwake)
        {
            AttemptInvokeCooldown();
        }
    }

    public virtual void Update()
    {
        if (m_currentState == State.Unavailable)
        {
            if (!InCooldown())
            {
                SetState(State.Available);
            }
        }

        if (m_currentState == State.Processing)
        {
            var pendingTimeElapsed = System.DateTime.UtcNow - m_pendingTimeStamp;
            // Example: with a 5 s limit and 5.2 s since the attempt, the remainder is -0.2. The
            // pending attempt then expires back to Available without stamping a cooldown.
            var pedingTimeRemain = m_pendingTimeLimit - pendingTimeElapsed.TotalSeconds;
            if (pedingTimeRemain <= 0)
            {
                OnPendingExpire();
            }
        }

        if (m_timerLabel != null && m_timerLabel.gameObject.activeInHierarchy)
        {
            string timer = string.Empty;

            // Outside the cooldown the label is cleared. GetCooldownTimeRemaining is reached only
            // after InCooldown has confirmed that a timestamp exists.
            if (InCooldown())
            {
                int dayNum;
                int hourNum;
                int minuteNum;
                int secondNum;
                Utilities.TimeHelper.GetTimeFormat(GetCooldownTimeRemaining(), out  dayNum, out  hourNum, out  minuteNum, out  secondNum, out timer, m_stringBuilder);
            }

            m_timerLabel.text = timer;
        }
    }

    private void SetState(State state)
    {
        // Re-entering the current state does nothing. Otherwise all three state elements are
        // hidden and only the one for the new state is shown, so None shows none.
        if (state != m_currentState)
        {
            // Switch to new state
            m_currentState = state;

            // Disable All
            TrySetElementActive(AVAILABLE, false);
            TrySetElementActive(UNAVAILABLE, false);
            TrySetElementActive(PROCESSING, false);

            switch (state)
            {
                case State.Available:
                {
                    TrySetElementActive(AVAILABLE, true);
                    break;
                }

                case State.Unavailable:
                {
                    TrySetElementActive(UNAVAILABLE, true);
                    break;
                }

                case State.Processing:
                {
                    TrySetElementActive(PROCESSING, true);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Example: with m_cooldownTime 1 and a stamp 0.4 s old this returns true. At 1 s or more, or
    /// with no stamp, it returns false.
    /// </summary>
    public bool InCooldown()
    {
        if (!m_cooldownTimeStamp.HasValue || m_cooldownTimeStamp == null)
        {
            return false;
        }

        var elapsed = System.DateTime.UtcNow - m_cooldownTimeStamp.Value;
        if (elapsed.TotalSeconds >= m_cooldownTime)
        {
            return false;
        }

        return true;
    }

    public bool AttemptInvokeCooldown()
    {
        // Attempts are refused while one is pending and while cooling down, including the cooldown
        // stamped by a failed result. Each refusal raises OnFailCooldown.
        if (m_currentState != State.Processing && !InCooldown())
        {
            SetState(State.Processing);
            RefreshPendingTime();
            OnInvoke();

            return true;
        }
        else
        {
            OnInvokeCooldownFailed();
            return false;
        }
    }

    protected virtual void OnInvoke()
    {
        OnAttemptInvoke();
    }

    protected virtual void OnInvokeCooldownFailed()
    {
        OnFailCooldown();
    }

    protected virtual void OnInvokeSuccessful()
    {
        // A success reported after the pending attempt has already expired back to Available is
        // ignored.
        if (m_currentState == State.Processing)
        {
            RefreshCooldown();
            OnSuccess();
			SetState(State.Unavailable);
        }
    }

    protected virtual void OnInvokeFailed()
    {
        RefreshCooldown();
        OnFail();

        SetState(State.Available);
    }

    /// <summary>
    /// The state switches before OnPendingExpired is raised, so handlers see the widget already
    /// Available.
    /// </summary>
    protected virtual void OnPendingExpire()
    {
        SetState(State.Available);
        OnPendingExpired();
    }

    private void RefreshCooldown()
    {
        SetCooldownTimeStamp(DateTime.UtcNow);
    }

    protected void SetCooldownTimeStamp(DateTime timeStamp)
    {
        m_cooldownTimeStamp = timeStamp;
    }

	public double GetCooldownTimeRemaining()
	{
		// This needs a timestamp, since Value on an empty nullable throws. The result goes
		// negative once the cooldown has passed.
		return m_cooldownTime - (DateTime.UtcNow - m_cooldownTimeStamp.Value).TotalSeconds;
	}

    private void RefreshPendingTime()
    {
        m_pendingTimeStamp = DateTime.UtcNow;
    }
}
