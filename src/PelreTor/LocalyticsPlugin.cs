/*
 * Forms the base MonoBehaviour for platform Localytics bindings, where every plugin call is a
 * virtual no-op and IsTablet returns false. Awake starts a coroutine that uploads once subclasses
 * raise _pendingEvents and otherwise rechecks every ten seconds. Push-notification handlers chain
 * onto one multicast delegate.
 */
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

namespace PelreTor
{
	public class LocalyticsPlugin : MonoBehaviour
	{
		public delegate void PushNotificationHandler( Dictionary<string,object> notificationData );

		protected bool _initialized;
		/// <summary>
		/// Set by subclasses after tagging; cleared by the upload coroutine.
		/// </summary>
		protected bool _pendingEvents;
		/// <summary>
		/// Starting from an empty lambda means the delegate is never null, so it can be invoked
		/// even after every registered handler is removed.
		/// </summary>
		protected PushNotificationHandler onPushNotificationDelegate = ( h ) => { };


		public void RegisterPushNotificationDelegate( PushNotificationHandler pushNotificationDelegate )
		{
			// This will add a new handler to the multicast delegate list so we won't lose the initial call
			onPushNotificationDelegate += pushNotificationDelegate;
		}


		public void DeregisterPushNotificationDelegate( PushNotificationHandler pushNotificationDelegate )
		{
			onPushNotificationDelegate -= pushNotificationDelegate;
		}


		#region MonoBehaviour

		void Awake()
		{
			// start our coroutine for doing delayed uploads
			StartCoroutine( Coroutine() );
		}

		#endregion


		#region Plugin interface

		public virtual void Initialize( string key, string pushKey )
		{}


		public virtual void Open()
		{}


		public virtual void Open(List<string> customDimensions)
		{}
		
		
		public virtual void Close()
		{}


		public virtual void Close(List<string> customDimensions)
		{}
	
		
		public virtual void Upload()
		{}
		
		
		public virtual void TagEvent(string eventName)
		{}
		
		
		public virtual void TagEvent(string eventName, Dictionary<string, string> attributes )
		{}
		
		
		public virtual void TagEvent(string eventName, Dictionary<string, string> attributes, List<string> customDimensions )
		{}


		public virtual void TagEvent(string eventName, Dictionary<string, string> attributes, List<string> customDimensions, long customerValueIncreases)
		{}

		
		public virtual void TagScreen(string screenName)
		{}
		

		protected virtual void HandlePushReceived()
		{}


		public virtual bool IsTablet()
		{
			return false;
		}
		
		#endregion


		/// <summary>
		/// When the flag is set, Upload runs and the flag clears without yielding. The next pass
		/// sees false and waits, so tagged events upload within about ten seconds.
		/// </summary>
		IEnumerator Coroutine()
		{
			while( true )
			{
				// Check every ten seconds for pending events to upload
				if( !_pendingEvents )
				{
					yield return new WaitForSeconds( 10f );
					continue;
				}

				Upload();
				_pendingEvents = false;
			}
		}
	}
}
