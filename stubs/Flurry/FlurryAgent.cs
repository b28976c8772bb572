// Stand-in for the Flurry analytics agent: no network; it only keeps the key of the open session.
public static class FlurryAgent
{
    /// <summary>
    /// The application key of the open session, or null when none is open.
    /// </summary>
    public static string SessionApiKey { get; private set; }

    public static void onStartSession(string apiKey)
    {
        SessionApiKey = apiKey;
    }

    public static void onEndSession()
    {
        SessionApiKey = null;
    }
}
