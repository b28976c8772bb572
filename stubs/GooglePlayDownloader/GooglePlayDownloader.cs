// Stand-in for the Google Play expansion-file downloader plugin: this is not Android, so there is
// no expansion path and no main OBB, and nothing is fetched.
public static class GooglePlayDownloader
{
    public static bool RunningOnAndroid()
    {
        return false;
    }

    public static string GetExpansionFilePath()
    {
        return null;
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        return null;
    }

    public static void FetchOBB()
    {
    }
}
