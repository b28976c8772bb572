// Stand-in for the Flurry analytics agent: no network, nothing is recorded.
public static class FlurryAgent
{
    public static void onStartSession(string apiKey)
    {
    }

    public static void onEndSession()
    {
    }
}
