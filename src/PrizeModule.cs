/*
 * Shows a prize as an icon and a value label. The icon sprite is named after one of three assigned
 * textures, chosen by icon type given either as the enum or as a string.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrizeModule : ModuleContext {

	public enum IconType
	{
		Ticket,
		Currency,
		Premium,
	}
	
	public Texture m_ticketIcon;
	public Texture m_currencyIcon;
	public Texture m_premiumCurrencyIcon;
	
	private readonly Dictionary<string, IconType> m_stringToSprite = new Dictionary<string, IconType>();
	
	public PrizeModule()
	{
		// Premium and PremiumCurrency both map to the Premium icon. ChangeSprite with any other
		// string throws KeyNotFoundException from the dictionary lookup.
		m_stringToSprite.Add("Ticket", IconType.Ticket);
		m_stringToSprite.Add("Currency", IconType.Currency);
		m_stringToSprite.Add("Premium", IconType.Premium);
		m_stringToSprite.Add("PremiumCurrency", IconType.Premium);
	}

	public void ChangeSprite(string iconType)
	{
		ChangeSprite( m_stringToSprite[iconType] );
	}
	
	public void ChangeSprite(IconType type)
	{
		string texName = string.Empty;
		
		switch(type) 
		{
			case IconType.Ticket:
				texName = m_ticketIcon.name;
				break;
			
			case IconType.Currency:
				texName = m_currencyIcon.name;
				break;

			case IconType.Premium:
				texName = m_premiumCurrencyIcon.name;
				break;
		}
		// The chosen texture's name becomes the sprite name on the ICON element, so the texture
		// for the requested type must be assigned.
		UISlicedSprite materialSprite = GetElement<UISlicedSprite>( "ICON" );
		materialSprite.spriteName = texName;
	}
	
	public void SetValue(string value)
	{
		UILabel valueLabel = GetElement<UILabel>( "VALUE" );
		valueLabel.text = value;
	}
	
	public void SetValue(int value)
	{
		UILabel valueLabel = GetElement<UILabel>( "VALUE" );
		valueLabel.text = value.ToString();
	}
}
