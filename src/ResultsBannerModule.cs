/*
 * Shows the banner configured for a result context, hides the rest, and routes header and body
 * text to the shown banner's module. SetBannerContext must run first, because the text setters use
 * the module it caches.
 */
using System;
using UnityEngine;


//! ModuleContext for the results banner
public class ResultsBannerModule : ModuleContext
{
	public enum BannerContext {
		Lose,
		LoseTime,
		WinBronze,
		WinSilver,
		WinGold,
		WinTime,
		PerfectUllr,
		Ghost,
		PersonalBest,
		TimeExpired,
	}
	
	[System.Serializable]
	public class ResultsBannerContext
	{
		public BannerContext context;
		public GameObject bannerObject;
	}
	
	//! Group of different banners for different results contexts
	public ResultsBannerContext[] m_resultsBannerContexts = new ResultsBannerContext[0];
	
	private ModuleContext m_bannerModule;
	
	//! Activate a banner gameobject and retrieve its modulecontext
	public void SetBannerContext(BannerContext context)
	{
		for(int i=0; i<m_resultsBannerContexts.Length; i++)
		{
			ResultsBannerContext bannerContext = m_resultsBannerContexts[i];
			// When several entries share a context, each is shown and the cache keeps the last
			// one.
			if(bannerContext.context == context)
			{
				bannerContext.bannerObject.SetActive(true);
				m_bannerModule = bannerContext.bannerObject.GetComponent<ModuleContext>();
			}
			else
			{
				// Unmatched entries are hidden, so an unknown context leaves every banner off and
				// the cache unchanged.
				bannerContext.bannerObject.SetActive(false);
			}
		}
	}
	
	public void SetBannerHeader(string text)
	{
		UILabel m_header = m_bannerModule.GetElement<UILabel>("HEADER");
		m_header.text = text;
	}
	
	public void SetBannerText(string text)
	{
		UILabel m_text = m_bannerModule.GetElement<UILabel>("TEXT");
		m_text.text = text;
	}

}
