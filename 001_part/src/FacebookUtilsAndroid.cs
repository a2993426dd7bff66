/*
 * Opens a Facebook page on Android by passing the current Unity activity and two URLs to a static
 * Java plugin method; on other platforms it does nothing.
 */
using UnityEngine;

public class FacebookUtilsAndroid {

    /**
    * Opens the fb page/profil
    */
    static public void OpenFacebookPage(string fbAppUrl, string fbPageUrl) {
        if (Application.platform == RuntimePlatform.Android) {
            AndroidJavaObject currentActivity;
            using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
                // The activity is kept outside the using block so it can still be passed to the
                // plugin after the UnityPlayer class handle is disposed.
                currentActivity = player.GetStatic<AndroidJavaObject>("currentActivity");
            }

            using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.weldetec.Disassembly3D.OpenFacebookPage"))
            {
                if(pluginClass != null)
                {
                    pluginClass.CallStatic("openFacebookPage", currentActivity, fbAppUrl, fbPageUrl);
                }
            }
        }
    }
}
