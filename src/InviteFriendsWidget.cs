/*
 * A module whose InviteFriends method performs no action when called.
 */
using UnityEngine;

using TalviNia;

public class InviteFriendsWidget : ModuleContext
{
	public void InviteFriends()
	{
	}
}
