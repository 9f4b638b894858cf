/*
 * Fills a purchase offer modal for a season opener package. Start hides the new alert, store price
 * and discount elements, then starts a coroutine. The coroutine waits for the in-app purchase
 * store to load and reads product prices. It then fills headers, image, description, discount and
 * both prices, and shows the hidden elements again. Price setters without a currency type hide the
 * price icon, while the two-argument overloads show the named currency sprite.
 */
using UnityEngine;
using System.Collections;

using TalviNia;

public class PurchaseModalModule : ModuleContext 
{
	public InstantBuyHelper	instantBuyHelper;
	
	public IEnumerator TestSeasonOpener()
	{
		// LoadStore is requested only when the store is not loaded. The coroutine then waits one
		// frame at a time until it is.
		if( !Singleton<BRADALINInAppPurchaseUtility>.Instance.isLoaded )
			Singleton<BRADALINInAppPurchaseUtility>.Instance.LoadStore();
		
		while( !Singleton<BRADALINInAppPurchaseUtility>.Instance.isLoaded )
			yield return null;
		
		// Both prices start as the localised unavailable text and stay so if payments cannot be
		// made or a product lookup returns null. season_opener supplies the store price and
		// season_open_sale the offer price.
		string offerPrice = LocManager.Instance.GetLocString( "unavailable_id" );
		string storePrice = offerPrice;
		
		if( Singleton<TalviNia.StoreManager>.Instance.CanMakePayments() )
		{
			TalviNia.StoreManager.StoreProduct sp = null;

			sp = Singleton<TalviNia.StoreManager>.Instance.GetProductInfo( "season_opener" );
			if(sp != null)
				storePrice = sp.price;
			
			sp = Singleton<TalviNia.StoreManager>.Instance.GetProductInfo( "season_open_sale" );
			if(sp != null)
				offerPrice = sp.price;
		}
		
		LocaliseHeader( 1, "one_time_offer_id" );
		LocaliseHeader( 2, "SEASON OPENER_id" );
		LocaliseHeader( 3, "Package Deal_id" );
		SetImage( "generic" );
		LocalizeDescription( "season_opener_description_id" );
		// The discount label gets 50%, since SetDiscountInfo appends the percent sign.
		SetDiscountInfo( "50" );
		ShowDiscountInfo();
		ShowNewStateElement();
		SetStorePrice( storePrice );
		ShowStorePriceElement();
		SetOfferPrice( offerPrice );
	}
	
	public void Start()
	{
		HideNewStateElement();
		HideStorePriceElement();
		HideDiscountInfo();

		StartCoroutine( TestSeasonOpener() );
	}
	
	public void SetHeader( int headerID, string text )
	{
		// Headers are addressed as HEADER_ plus the number, so header 2 is HEADER_2.
		UILabel header = GetElement<UILabel>( "HEADER_" + headerID );
		header.text = text;
	}
	
	public void LocaliseHeader( int headerID, string locID )
	{
		GetLocaliseLabel( "HEADER_" + headerID ).DoLocaliseLabel( locID );
	}
	
	public void SetDescription( string text )
	{
		UILabel header = GetElement<UILabel>( "DESCRIPTION" );
		header.text = text;
	}
	
	public void LocalizeDescription( string locID )
	{
		GetLocaliseLabel( "DESCRIPTION" ).DoLocaliseLabel( locID );
	}
	
	public void SetImage( string imageName )
	{
		SpriteController spriteCon = GetSpriteController( "IMAGE" );
		spriteCon.SetSprite( imageName );	
	}
	
	public void ShowNewStateElement()
	{
		SetElementActive( "NEW_ALERT", true );	
	}
	
	public void HideNewStateElement()
	{
		SetElementActive( "NEW_ALERT", false );	
	}
	
	public void SetOfferPrice( string value )
	{
		// Price setters reach into a child module, whose ICON sprite controller and VALUE label
		// must exist.
		ModuleContext m = GetModuleContext( "OFFER_PRICE_MODULE" );
		SpriteController spriteCon = m.GetSpriteController( "ICON" );

		spriteCon.HideAllSprites();

		UILabel label = m.GetElement<UILabel>( "VALUE" );
		label.text = value;
	}
	
	public void SetOfferPrice( string currencyType, string value )
	{
		ModuleContext m = GetModuleContext( "OFFER_PRICE_MODULE" );
		SpriteController spriteCon = m.GetSpriteController( "ICON" );

		spriteCon.SetSprite( currencyType );

		UILabel label = m.GetElement<UILabel>( "VALUE" );
		label.text = value;
	}
	
	public void ShowStorePriceElement()
	{
		SetElementActive( "STORE_PRICE_MODULE", true );	
	}
	
	public void HideStorePriceElement()
	{
		SetElementActive( "STORE_PRICE_MODULE", false );	
	}
	
	public void SetStorePrice( string value )
	{
		ModuleContext m = GetModuleContext( "STORE_PRICE_MODULE" );
		SpriteController spriteCon = m.GetSpriteController( "ICON" );
		
		spriteCon.HideAllSprites();

		UILabel label = m.GetElement<UILabel>( "VALUE" );
		label.text = value;
	}
	
	public void SetStorePrice( string currencyType, string value )
	{
		ModuleContext m = GetModuleContext( "STORE_PRICE_MODULE" );
		SpriteController spriteCon = m.GetSpriteController( "ICON" );

		spriteCon.SetSprite( currencyType );
		
		UILabel label = m.GetElement<UILabel>( "VALUE" );
		label.text = value;
	}
	
	public void ShowDiscountInfo()
	{
		SetElementActive( "DISCOUNT_MODULE", true );	
	}
	
	public void HideDiscountInfo()
	{
		SetElementActive( "DISCOUNT_MODULE", false );	
	}
	
	public void SetDiscountInfo( string percentage )
	{
		ModuleContext m = GetModuleContext( "DISCOUNT_MODULE" );
		UILabel discount = m.GetElement<UILabel>( "VALUE" );
		discount.text = percentage + "%";
	}
}
