/// <summary>
/// Opens and closes the Flurry analytics session with the game's Flurry key.
/// </summary>
public class FlurryController
{
    public void StartSession()
    {
        FlurryAgent.onStartSession(MarketingSettings.FlurryAppID);
    }

    public void EndSession()
    {
        FlurryAgent.onEndSession();
    }
}
