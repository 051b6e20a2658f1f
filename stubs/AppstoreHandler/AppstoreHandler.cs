// Stand-in for the store page plugin (AppstoreHandler): opens the app's Android store page URL
// (Application.OpenURL) instead of the native store overlay.
using UnityEngine;

public class AppstoreHandler : Singleton<AppstoreHandler>
{
    public void openAppInStore(string appID)
    {
        Application.OpenURL("market://details?id=" + appID);
    }
}
