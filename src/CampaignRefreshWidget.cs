/*
 * Restores the campaign refresh cooldown timestamp from session data on Awake and writes it back
 * on destroy. Without a server connection the widget hides itself before subscribing. Otherwise a
 * friend-list update marks the refresh as successful.
 */
using UnityEngine;

public class CampaignRefreshWidget : CooldownWidget
{
	public override void Awake()
	{
		SetCooldownTimeStamp(Singleton<GameManager>.Instance.SessionData.cooldowns.campaignRefreshCooldown);
		base.Awake();

		if(!Singleton<OnlineManager>.Instance.ServerConnected())
		{
			gameObject.SetActive(false);
			return;
		}

		Singleton<OnlineManager>.Instance.FriendListUpdated += OnFriendsDataUpdated;
	}
	
	protected override void OnInvoke()
	{
		base.OnInvoke();
		BRADALINOnlineManager.BRADALINInstance.UpdateFriendProgress();


	}
	
	void OnFriendsDataUpdated()
	{
		OnInvokeSuccessful();
	}
	
	void OnDestroy()
	{
		Singleton<GameManager>.Instance.SessionData.cooldowns.campaignRefreshCooldown = m_cooldownTimeStamp.Value;
		Singleton<OnlineManager>.Instance.FriendListUpdated -= OnFriendsDataUpdated;
	}
}
