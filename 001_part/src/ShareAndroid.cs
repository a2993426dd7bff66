/*
 * Starts an Android share intent with text and an image path by passing the current Unity activity
 * to a static Java plugin method; on other platforms it does nothing.
 */
using UnityEngine;

public class ShareAndroid {
    /* Android Share */
    static public void OpenAndroidShare(string myText, string imgPath) {
        if (Application.platform == RuntimePlatform.Android) {
            AndroidJavaObject currentActivity;
            using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                currentActivity = player.GetStatic<AndroidJavaObject>("currentActivity");
            }

            using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.weldetec.Disassembly3D.AndroidShare"))
            {
                if (pluginClass != null)
                {
                    // The plugin receives the activity first as its context, followed by the text
                    // and image path as given.
                    pluginClass.CallStatic("startShareIntent", currentActivity, myText, imgPath);
                }
            }
        }
    }
}
