using UnityEngine;

public class FirebaseHelper
{
    /// <summary>
    /// Called once Firebase's init has ended (whatever its result): starts the ads.
    /// </summary>
    public static void MyAd(MonoBehaviour context)
    {
        AdmobController.instance.Init();
    }
}
