/*
 * Shows the intro popup's marker for the mission tier and its target time, looking up elements by
 * name through ModuleContext.
 */
using UnityEngine;

public class HUDIntroPopup : ModuleContext
{
	public void SetTargetTimeContext(GameConst.Enums.MissionTypes missionType, OnlineUser opponent = null)
	{
		// All four markers are hidden first, so each listed tier shows exactly one marker.
		SetElementActive("BRONZE_CONTEXT", false);
		SetElementActive("SILVER_CONTEXT", false);
		SetElementActive("GOLD_CONTEXT", false);
		SetElementActive("OTHER_CONTEXT", false);

		switch (missionType)
		{
		case GameConst.Enums.MissionTypes.Bronze:
			SetElementActive("BRONZE_CONTEXT", true);
			break;
		case GameConst.Enums.MissionTypes.Silver:
			SetElementActive("SILVER_CONTEXT", true);
			break;
		case GameConst.Enums.MissionTypes.Gold:
			SetElementActive("GOLD_CONTEXT", true);
			break;
		case GameConst.Enums.MissionTypes.Other:
			SetElementActive("OTHER_CONTEXT", true);
			// With no opponent, the avatar icon and name are not touched and keep whatever they
			// showed before.
			if (opponent != null)
			{
				opponent.GetPicture(GetElement<UITexture>("AVATAR_ICON"));
				GetElement<UILabel>("AVATAR_NAME_TEXT").text = opponent.username;
			}
			break;
		}
	}

	public void SetTargetTimeText(string text)
	{
		GetElement<UILabel>("TARGET_TIME_TEXT").text = text;
	}
}
