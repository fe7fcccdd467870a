using UnityEngine;

/// <summary>
/// Bridge to the Android side of the app. The settings are static so that any code can read them
/// before the bridge object wakes.
/// </summary>
public class JavaManager : MonoBehaviour
{
    public static JavaManager Instance;

    /// <summary>
    /// Where the app was published; "taptap" channels sign in through TapTap.
    /// </summary>
    public static string ChannelType = "official";

    /// <summary>
    /// Base address of the web API, without the trailing "/api".
    /// </summary>
    public static string ApiHost = "http://127.0.0.1:8088";

    public static int VersionCode = 1;

    /// <summary>
    /// True while a paid award waits to be handed out; the billing side has none pending.
    /// </summary>
    public static bool TryGetPendingAward => false;

    private const string BridgeClass = "com.dalravan.game.JavaBridge";

    private void Awake()
    {
        Instance = this;
    }

    private static void CallJava(string method, params object[] args)
    {
        using (var jo = new AndroidJavaObject(BridgeClass))
        {
            jo.Call(method, args);
        }
    }

    public void ShowToast(string text, int duration)
    {
        CallJava("showToast", text, duration);
    }

    public void ShowAd(string userId, string slotId)
    {
        CallJava("showAd", userId, slotId);
    }

    public void ThirdLogin(string kind)
    {
        CallJava("thirdLogin", kind);
    }

    public void FCM(string idCard, string userId)
    {
        CallJava("fcm", idCard, userId);
    }

    public void OpenReview()
    {
        CallJava("openReview");
    }

    public void UpdateOtherApp(string appId, string url)
    {
        CallJava("updateOtherApp", appId, url);
    }
}
