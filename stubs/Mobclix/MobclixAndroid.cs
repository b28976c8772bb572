// Stand-in for the Mobclix Android banner plugin: no network, so no banner is shown.
public enum MobclixAndroidAd
{
    MMA
}

public enum MobclixAdPlacement
{
    BOTTOM_BANNER
}

public static class MobclixAndroid
{
    public static void createBanner(MobclixAndroidAd ad, MobclixAdPlacement placement)
    {
    }

    public static void destroyBanner()
    {
    }
}
