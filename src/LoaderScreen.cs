/*
 * Boot loader: plays a splash movie, shows a progress screen, and makes sure the game data is on
 * disk before running AppInit and loading the "Main" scene. On Android it asks the Google Play
 * downloader for the expansion file and polls once a second until the main OBB path resolves. On
 * other platforms it unpacks a zip archive into the app data path, one entry per frame, updating
 * the progress bar, and writes a marker file so later launches skip the unpacking. A missing
 * archive sets _error, shows a popup whose cancel quits the app, and stops the flow before
 * AppInit.
 */
using System.Collections;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;

using Debug = UnityEngine.Debug;

public class LoaderScreen : MonoBehaviour
{

    /// <summary>
    /// The same fixed relative name is used both as the unpack source and as the file deleted on
    /// error.
    /// </summary>
    private static string GetExpansionFileName()
    {
        return "main.12.com.BRATEVEL.FashionStarBoutique@hr.obb";
    }

    [SerializeField]
    private Loader _loaderScreen;
    [SerializeField]
    private exSprite _fillBarMask;
    [SerializeField]
    private Transform _fillBar;
    [SerializeField]
    private BasicPopup _warningPopupPrefab;
    [SerializeField]
    private PreviewsRenderer _renderer;

    /// <summary>
    /// The inner Unzip increments this count, and the outer Unzip divides it by the total to get
    /// progress.
    /// </summary>
    private int _unzippedEntryCount;
    private BasicPopup _errorPopup;
    /// <summary>
    /// Loading goes on to AppInit only while this is still empty.
    /// </summary>
    private string _error = string.Empty;


    private IEnumerator Start()
    {
        // After the splash movie there is a one-second pause, and then loading starts as a
        // separate coroutine.
        Handheld.PlayFullScreenMovie("splash_2x.mp4", Color.white, FullScreenMovieControlMode.Hidden);
        yield return new WaitForSeconds(1.0f);
        StartCoroutine(Loading());
    }

    private IEnumerator Loading()
    {
        _loaderScreen.Show();

        // check if running on device for further methods
        if (Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // The flag is set only for Android and iPhone players.
            GlobalVars.isDevice = true;
        }

        // from now screen will never be locked (OS won't get to sleep)
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        PositionItemsOnScreen();
        _loaderScreen.Reset();

        if (GooglePlayDownloader.RunningOnAndroid())
        {
            string expPath = GooglePlayDownloader.GetExpansionFilePath();
            string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);

            if (string.IsNullOrEmpty(mainPath))
            {
                GooglePlayDownloader.FetchOBB();

                // This polls once per second with no time limit, so loading stays here until the
                // main OBB path appears.
                while (string.IsNullOrEmpty(GooglePlayDownloader.GetMainOBBPath(expPath)))
                {
                    yield return new WaitForSeconds(1f);
                }
            }
        }
        else
        {
            // On other platforms the archive is unpacked until an unpacking has run to its end, which
            // leaves the marker file beside the "Storefront1.0" folder.
            if (!File.Exists(DiskTools.AppDataPath + "Storefront1.0.unzipped"))
            {
                // Unpacking is skipped whenever the marker file from an earlier complete run is
                // present.
                yield return StartCoroutine(Unzip());
            }
        }

        // After an unpack error nothing more happens here; the error popup stays on screen.
        if (string.IsNullOrEmpty(_error))
        {
            // AppInit receives the loader screen to report its progress, and the null yield gives
            // one frame before the scene switch.
            yield return StartCoroutine(AppModel.Instance.AppInit(_loaderScreen));

            yield return null;

            Application.LoadLevel("Main");
        }
    }

    private void Update()
    {
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape))
        {
            // On Android, Escape is the back key; it quits without saving at any point during
            // loading.
            App.QuitWithoutSaving();
        }
    }

    private IEnumerator Unzip()
    {
        print("Starting to UNZIP");

        string expansionFileName = GetExpansionFileName();

        // A missing archive records the error, so Loading stops before AppInit and the popup shows.
        if (!File.Exists(expansionFileName))
        {
            Debug.LogError("Expansion file not found!");
            _error = "Expansion file not found!";
            Error(_error);
            yield break;
        }

        // A first pass over the archive counts the entries, which gives the progress fraction its
        // denominator.
        int totalEntryCount = GetEntryCount(expansionFileName);

        print("zip entry count: " + totalEntryCount);

        IEnumerator enumerator = Unzip(expansionFileName);

        while (enumerator.MoveNext())
        {
            // Progress is unpacked entries over the total; for example, 50 of 200 gives 0.25.
            _loaderScreen.intervalProgress = _unzippedEntryCount / (float)totalEntryCount;

            yield return null;
        }

        // The marker is written only after the last entry, so an interrupted run unpacks
        // everything again on the next launch.
        File.WriteAllText(DiskTools.AppDataPath + "Storefront1.0.unzipped", string.Empty);
        _loaderScreen.IncrementInterval();
    }

    private int GetEntryCount(string zipFileName)
    {
        using (var zipStream = new ZipInputStream(File.OpenRead(zipFileName)))
        {
            var w = System.Diagnostics.Stopwatch.StartNew();
            int i = 0;

            while (zipStream.GetNextEntry() != null)
            {
                i++;
            }

            print("GetEntryCount " + w.ElapsedMilliseconds + "ms");

            return i;
        }
    }

    /// <summary>
    /// It yields after each entry, so each frame unpacks one file.
    /// </summary>
    private IEnumerator Unzip(string docPath)
    {
        var w = System.Diagnostics.Stopwatch.StartNew();

        using (var zipStream = new ZipInputStream(File.OpenRead(docPath)))
        {
            ZipEntry theEntry;
            print("Iterating entries");

            while ((theEntry = zipStream.GetNextEntry()) != null)
            {
                _unzippedEntryCount++;

                UnzipEntry(zipStream, theEntry);

                yield return null;
            }
        }

        print("Unzip " + w.ElapsedMilliseconds + "ms");
    }

    /// <summary>
    /// Unzip given entry (file) in zip stream.
    /// </summary>
    ///
    /// <param name="zipStream">Stream of zipped bytes.</param>
    /// <param name="theEntry">Entry object which is to be unzipped.</param>
    private void UnzipEntry(ZipInputStream zipStream, ZipEntry theEntry)
    {
        // Entry paths are joined to AppDataPath; for example, "dir/a.png" becomes the directory
        // AppDataPath + "dir" and the file name "a.png".
        string directoryName = DiskTools.AppDataPath + Path.GetDirectoryName(theEntry.Name);
        string fileName = Path.GetFileName(theEntry.Name);

        // this means this object is a directory - we don't care
        if (directoryName.Length == 0 || fileName.Length == 0)
        {
            // Directory entries have an empty file name and are skipped; their directories are
            // created when files inside them arrive.
            return;
        }

        if (!Directory.Exists(directoryName))
        {
            Directory.CreateDirectory(directoryName);
        }

        using (FileStream streamWriter = File.Create(directoryName + "/" + fileName))
        {
            int size;
            // The entry is copied in 2048-byte chunks until Read returns 0, which marks the end of
            // the current entry.
            byte[] data = new byte[2048];

            while ((size = zipStream.Read(data, 0, data.Length)) > 0)
            {
                streamWriter.Write(data, 0, size);
            }
        }
    }

    private void Error(string error)
    {
        if (File.Exists(GetExpansionFileName()))
        {
            // The archive is deleted before the error popup appears.
            File.Delete(GetExpansionFileName());
        }

        _errorPopup = Instantiate(_warningPopupPrefab) as BasicPopup;
        _errorPopup.Canceled += OnCancel;
        _errorPopup.Title = "Error downloading bundle";
        _errorPopup.Message = error;
        _errorPopup.transform.position = Vector3.zero;
        _loaderScreen.Hide();
    }

    private void OnCancel()
    {
        // Cancel on the error popup is the only way out, and it closes the app.
        Application.Quit();
    }

    /// <summary>
    /// Changes size and position of Loader screen components.
    /// </summary>
    private void PositionItemsOnScreen()
    {
        Rect screenRect = MainCamera.Instance.ScreenRect;

        // The fill mask and bar are stretched across the screen and anchored at its left edge, x =
        // -width / 2.
        _fillBarMask.width = screenRect.width;
        Vector3 pos = _fillBarMask.transform.position;
        pos.x = -screenRect.width / 2;
        _fillBarMask.transform.position = pos;

        pos = _fillBar.position;
        pos.x = -screenRect.width / 2;
        _fillBar.position = pos;

        _loaderScreen.FillbarWidth = screenRect.width;
    }
}
