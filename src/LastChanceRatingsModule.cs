/*
 * Match-ratings toggle on a screen module. It keeps two values: whether ratings are matched, and
 * whether the player may change that. Every setter ends in _UpdateCheckMark. That call writes the
 * match value into the shared friend-challenge session data and shows one of four elements, one
 * for each on/off and locked/unlocked combination.
 */
using UnityEngine;

using GameConst.Enums;
using Rules;

public class LastChanceRatingsModule : ModuleContext
{
	private const string MATCH_RATINGS_ON 		= "MATCH_RATINGS_ON";
	private const string MATCH_RATINGS_OFF 		= "MATCH_RATINGS_OFF";
	private const string MATCH_RATINGS_ON_LOCKED= "MATCH_RATINGS_ON_LOCKED";
	private const string MATCH_RATINGS_OFF_LOCKED= "MATCH_RATINGS_OFF_LOCKED";

	private bool	m_matchRatings;
	private bool	m_enableToggle = true;

	public enum Context
	{
		Enabled,
		Disabled,
		EnabledLocked,
		DisabledLocked,
	}

	public LastChanceRatingsModule()
	{}

	public void EnableToggle( bool enabled )
	{
		m_enableToggle = enabled;
		_UpdateCheckMark();
	}

	public void SetMatchRatings( bool match )
	{
		// While the toggle is locked the stored value is kept, but the session flag and visuals
		// are still refreshed from it.
		if (m_enableToggle == true)
		{
			m_matchRatings = match;
		}
		
		_UpdateCheckMark();
	}

	public void TurnOnMatchRatings()
	{
		SetMatchRatings( true );
	}

	public void TurnOffMatchRatings()
	{
		SetMatchRatings( false );
	}

	public void ToggleMatchRatings()
	{
		SetMatchRatings( !m_matchRatings );
	}

	private void _UpdateCheckMark()
	{
		GameManager.Instance.SessionData.friendChallengeData.matchGear = m_matchRatings;

		// All four are hidden first, so only the element chosen below stays visible.
		SetElementActive(MATCH_RATINGS_ON, false);
		SetElementActive(MATCH_RATINGS_OFF, false);
		SetElementActive(MATCH_RATINGS_ON_LOCKED, false);
		SetElementActive(MATCH_RATINGS_OFF_LOCKED, false);

		LastChanceRatingsModule.Context context = Context.DisabledLocked;
		// Locked picks a *_LOCKED element; for example, locked with ratings on shows
		// MATCH_RATINGS_ON_LOCKED.
		if (m_enableToggle == true)
		{
			context = m_matchRatings ? Context.Enabled : Context.Disabled;
		}
		else
		{
			context = m_matchRatings ? Context.EnabledLocked : Context.DisabledLocked;
		}

		switch ( context )
		{
		case Context.Enabled:
			SetElementActive(MATCH_RATINGS_ON, true);
			break;
		case Context.Disabled:
			SetElementActive(MATCH_RATINGS_OFF, true);
			break;
		case Context.EnabledLocked:
			SetElementActive(MATCH_RATINGS_ON_LOCKED, true);
			break;
		case Context.DisabledLocked:
			SetElementActive(MATCH_RATINGS_OFF_LOCKED, true);
			break;
		}
	}
}
