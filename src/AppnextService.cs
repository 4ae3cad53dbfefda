/*
 * On Start, reads the current Android activity from UnityPlayer over JNI and passes it to the
 * static track method of the Java class AppnextTrack, disposing each class handle after use.
 */
using UnityEngine;

public class AppnextService : MonoBehaviour
{
	void Start () 
	{
		AndroidJavaObject currentActivity = null;
        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            currentActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        }

		using (AndroidJavaClass AppnextTrack = new AndroidJavaClass("com.appnext.appnextsdk.AppnextTrack"))
        {
            AppnextTrack.CallStatic("track", currentActivity);
        }
	}
}
