/*
 * Reports whether the active network is connected, and whether it is mobile or Wi-Fi. Each
 * property read queries Android's ConnectivityManager afresh through Unity's Java bridge. Any
 * failure while obtaining the active network info is swallowed and treated as having no network.
 */
using System;

using UnityEngine;

namespace Tornevio.Network {
	
	public static class NetworkInfo {

		/// <summary>
		/// These values match the type codes that Android's NetworkInfo.getType returns for mobile
		/// and Wi-Fi.
		/// </summary>
		private const int TYPE_MOBILE = 0;
		private const int TYPE_WIFI = 1;

		private static AndroidJavaObject GetConnectivityManager()
		{
			AndroidJavaClass playerClass = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
			AndroidJavaObject activityObject = playerClass.GetStatic<AndroidJavaObject>( "currentActivity" );

			AndroidJavaObject connectivityManager = activityObject.Call<AndroidJavaObject>( "getSystemService", "connectivity" );
            if ( connectivityManager == null ) {
				throw new Exception( "connectivityManager isn't obtained !" );
			}

			return connectivityManager;
		}

		private static AndroidJavaObject GetActiveNetworkInfo()
		{
			AndroidJavaObject activeInfo = null;

			try {
				activeInfo = GetConnectivityManager().Call<AndroidJavaObject>( "getActiveNetworkInfo" );
			} 
			catch( Exception ) {
			}
			return activeInfo;
		}

		public static bool IsConnected { 
			get { 
				
				var activeInfo = GetActiveNetworkInfo();
				// A missing network info object counts as disconnected.
				return activeInfo != null? activeInfo.Call<bool>( "isConnected" ): false;
				
			} 
		}

		public static NetworkType NetworkType { 
			get { 

				var activeInfo = GetActiveNetworkInfo();
				if ( activeInfo != null && activeInfo.Call<bool>( "isConnected" ) )
				{
					int type = activeInfo.Call<int>( "getType" );
	
					var nType = NetworkType.Undefined;
					// Any other connected type code is reported as Undefined, while None is kept
					// for the disconnected case.
					switch( type ) {
						case TYPE_MOBILE: nType = NetworkType.Mobile; break;
						case TYPE_WIFI: nType = NetworkType.WiFi; break;
					}

					return nType;
				}
				
				return NetworkType.None;
			} 
		}
	}


}
