/*
 * Profile panel module that writes given text into its INFORMATION_LABEL element through the NGUI
 * label helper.
 */
using UnityEngine;

public class LastChancePlayerProfileModule : ModuleContext
{
	public LastChancePlayerProfileModule()
	{}

	public void SetInfromation( string information )
	{
		NGUIHelperFunctions.SetLabelText( GetElement<UILabel>( "INFORMATION_LABEL" ), information );
	}

	public void DisplayBoostBar( bool display )
	{}

	public void DisplayFacebookPhoto( bool display )
	{}
}
