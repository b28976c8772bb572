// Stand-in for the Android device-id plugins (Wi-Fi, telephony and secure settings managers): no
// hardware is read; each id is the placeholder "unknown".
public static class AndroidWiFiManager
{
    public static string GetMAC()
    {
        return "unknown";
    }
}

public static class AndroidTelephonyManager
{
    public static string GetIMEIorMEID()
    {
        return "unknown";
    }
}

public static class AndroidSecureManager
{
    public static string GetAndroidID()
    {
        return "unknown";
    }
}
