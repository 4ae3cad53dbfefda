/*
 * Fetches a Java singleton once, on Android only, through its static instance method, and forwards
 * ad requests to it.
 */
using UnityEngine;

namespace StartApp {
	public class StartAppS2SWrapper  {
	
		static string CLASS_NAME = "com.fennerel.startapps2s.StartAppS2S";
		
		
		static AndroidJavaObject plugin;
		
		static StartAppS2SWrapper() {
			if (Application.platform != RuntimePlatform.Android)
				return;
			
			using (AndroidJavaClass ajc = new AndroidJavaClass(CLASS_NAME))
			{
				plugin = ajc.CallStatic<AndroidJavaObject>("instance");
			}	
		}
	
		
		public static void ShowAD(){
			if (Application.platform != RuntimePlatform.Android)
				return;
			// The plugin stays null off Android, so the platform check above must come before this
			// call.
			plugin.Call ("showAd");
		}
		
	}		
}
