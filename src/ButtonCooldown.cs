using UnityEngine;
using Tutorial;

/// <summary>
/// Helper script which will disable the script which it is attached to for an certain amount (in time or frames)
/// If the widget is attached to a GameObject with a (e)UIButtonMessage or a GenericButtonCallback, it will disable them on cooldown
/// </summary>
public class ButtonCooldown : MonoBehaviour 
{
	public enum CooldownType
	{
		Time,
		Frames
	}

	public CooldownType m_cooldownType;
	/// <summary>
	/// Counted in seconds for Time and in frames for Frames; 0.25 frames runs out after a single
	/// frame.
	/// </summary>
	public float m_cooldown = 0.25f;

	private float m_cooldownCounter = 0.0f;
	public bool m_startInCooldown = false;

	private Collider m_collider;
	private UIButtonMessage m_uiButtonMessage;
	private GenericButtonCallback m_genericButton;
	private bool m_cooldownEnabled = false;

	public void Start()
	{
		UIEventListener.Get(this.gameObject).onClick += InvokeCooldown;
		m_uiButtonMessage = GetComponent<UIButtonMessage>();
		m_genericButton = GetComponent<GenericButtonCallback>();
		m_collider = GetComponent<Collider>();

		if (m_startInCooldown)
		{
			InvokeCooldown(null);
		}
	}

	public void OnEnable()
	{
		// The flag is reset on re-enable but the counter is not, so a cooldown interrupted by
		// disabling can still start again on the next Update.
		m_cooldownEnabled = false;
		if (m_startInCooldown)
		{
			InvokeCooldown(null);
		}
	}

	public void Update()
	{
		if (m_cooldownCounter > 0.0f)
		{
			switch(m_cooldownType)
			{
			case(CooldownType.Time):
				m_cooldownCounter -= Time.deltaTime;
				break;
			case(CooldownType.Frames):
				m_cooldownCounter--;
				break;
			}

			m_cooldownEnabled = m_cooldownCounter > 0.0f;
		}
	}

	/// <summary>
	/// Runs after Update so the input state matches this frame's cooldown result.
	/// </summary>
	public void LateUpdate()
	{
		// Disable Button input if cooldown
		if (m_uiButtonMessage != null)
		{
			m_uiButtonMessage.enabled = !m_cooldownEnabled;
		}

		if (m_genericButton != null)
		{
			m_genericButton.enabled = !m_cooldownEnabled;
		}

		if (m_collider != null)
		{
			m_collider.enabled = !m_cooldownEnabled;
		}
	}

	public void InvokeCooldown(GameObject source)
	{
		m_cooldownCounter = m_cooldown;
		m_cooldownEnabled = true;
	}
}
