using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;


namespace PelreTor
{
	public class LocalyticsPluginAndroid : LocalyticsPlugin
	{
		#if UNITY_ANDROID && !UNITY_EDITOR
		private AndroidJavaObject _localyticsSession;
		#endif
		
		
		#region LocalyticsPlugin
		
		public override void Initialize( string key, string pushKey )
		{
			#if UNITY_ANDROID && !UNITY_EDITOR
			var jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			var currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
			var context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
			_localyticsSession = new AndroidJavaObject( "com.localytics.android.LocalyticsAmpSession", context, key );
			
			// if you need to send on push notifications take it
			if( !string.IsNullOrEmpty( pushKey ) )
			{
				_localyticsSession.Call( "registerPush", pushKey );
			}
			
			_initialized = true;
			#endif
		}
		
		
		public override void Open()
		{
			Open (( List<string> ) null);
		}

		
		public override void Open(List<string> customDimensions)
		{
			#if UNITY_ANDROID && !UNITY_EDITOR

			if (!_initialized)
			{
				return;
			}
			
			if (_localyticsSession == null)
			{
				return;
			}

			_localyticsSession.Call( "open", ListToJavaList(customDimensions));
			_localyticsSession.Call("upload");

			_pendingEvents = true;

			// next up is handling push notifications
			var jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			var currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
			var intent = currentActivity.Call<AndroidJavaObject>("getIntent");
			_localyticsSession.Call("attach", currentActivity);
			_localyticsSession.Call("handlePushReceived", intent, ListToJavaList(customDimensions));

			// if the app was opened via a push notification, LocalyticsActivity will have the createIntentExtras field filled with
			// the extras sent by GCM. We also already included a call to our generic handler below.
			var localyticsActivityClass = new AndroidJavaClass("com.prime31.LocalyticsActivity");
			if( intent != null && localyticsActivityClass != null)
			{
				var extrasString = localyticsActivityClass.CallStatic<string>("GetIntentExtrasAsJSON", intent);

				if(!string.IsNullOrEmpty(extrasString))
				{
					var jsonReader = new JsonReader( extrasString );
					var notificationData = jsonReader.Deserialize<Dictionary<string, object>>();
					onPushNotificationDelegate( notificationData );
				}

				// clear the intent extras so we don't have false positives on next app focus
				localyticsActivityClass.CallStatic("ClearIntentExtras", intent);
			}
			
			#endif
		}
		
		
		public override void Close()
		{
			Close (( List<string> ) null);
		}

		
		public override void Close(List<string> customDimensions)
		{
			#if UNITY_ANDROID && !UNITY_EDITOR

			if (!_initialized)
			{
				return;
			}
			
			if (_localyticsSession == null)
			{
				return;
			}
			
			_localyticsSession.Call( "close", ListToJavaList(customDimensions));
			_localyticsSession.Call( "upload" );
			_localyticsSession.Call( "detach" );
			_pendingEvents = true;

			#endif
		}
		
		
		public override void Upload()
		{
			#if UNITY_ANDROID && !UNITY_EDITOR

			if (!_initialized)
			{
				return;
			}
			
			if (_localyticsSession == null)
			{
				return;
			}
			
			_localyticsSession.Call( "upload" );

			#endif
		}
		
		
		public override void TagEvent(string eventName)
		{
			TagEvent (eventName, ( Dictionary<string, string> ) null);
		}
		

		public override void TagEvent(string eventName, Dictionary<string, string> attributes)
		{
			#if UNITY_ANDROID && !UNITY_EDITOR

			if (!_initialized)
			{
				return;
			}
			
			if (_localyticsSession == null)
			{
				return;
			}
			
			var dict = dictionaryToHashmap(attributes);
			_localyticsSession.Call( "tagEvent", eventName, dict );
			_pendingEvents = true;

			#endif
		}
		
		
		public override void TagEvent(string eventName, Dictionary<string, string> attributes, List<string> customDimensions)
		{
			TagEvent( eventName, attributes, customDimensions, 0);
		}
		
		
		public override void TagEvent(string eventName, Dictionary<string, string> attributes, List<string> customDimensions, long customerValueIncreases)
		{
			#if UNITY_ANDROID && !UNITY_EDITOR
			
			if (!_initialized)
			{
				return;
			}
			
			if (_localyticsSession == null)
			{
				return;
			}
			
			var dict = dictionaryToHashmap(attributes);
			_localyticsSession.Call( "tagEvent", eventName, dict, ListToJavaList(customDimensions), customerValueIncreases);
			_pendingEvents = true;
			
			#endif
		}
		
		
		public override void TagScreen(string screenName)
		{
			#if UNITY_ANDROID && !UNITY_EDITOR

			if (!_initialized)
			{
				return;
			}
			
			if (_localyticsSession == null)
			{
				return;
			}
			
			_localyticsSession.Call( "tagScreen", screenName );
			_pendingEvents = true;

			#endif
		}
		

		protected override void HandlePushReceived() {}
		#endregion
		
		
		public override bool IsTablet()
		{
			#if UNITY_ANDROID && !UNITY_EDITOR
			int phoneType = 0;
			var jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			var currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
			var context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");

			var tel = context.Call<AndroidJavaObject>("getSystemService","phone");
			if(tel != null)
			{
				phoneType = tel.Call<int>("getPhoneType");
			}

			return phoneType == 0;
			#else
			return false;
			#endif
		}


		#region Helpers

		public static AndroidJavaObject dictionaryToHashmap( Dictionary<string,string> dict )
		{
			var hashMap = new AndroidJavaObject( "java.util.HashMap" );

			var jc = new AndroidJavaClass( "com.prime31.LocalyticsActivity" );
			if( jc != null && dict != null )
			{
				foreach( var pair in dict )
				{
					hashMap = jc.CallStatic<AndroidJavaObject>( "HashMapPut", hashMap, pair.Key, pair.Value );
				}
			}

			return hashMap;
		}


		public static AndroidJavaObject ListToJavaList( List<string> list )
		{
			if( list == null || list.Count == 0 )
				return null;

			var hashMap = new AndroidJavaObject( "java.util.ArrayList" );

			var jc = new AndroidJavaClass( "com.prime31.LocalyticsActivity" );
			if( jc != null )
			{
				foreach( var l in list )
				{
					hashMap = jc.CallStatic<AndroidJavaObject>( "ArrayListAdd", hashMap, l );
				}
			}

			return hashMap;
		}

		#endregion
	}
}
