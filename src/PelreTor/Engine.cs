/*
 * Engine choices; Uninitialized is value zero, so an unset field holds it.
 */
namespace PelreTor
{
	public enum Engine
	{
		Uninitialized,
		Swrve,
		GameAnalytics,
		HasOffers,
		Localytics,
		Tapstream,			
	}
}
