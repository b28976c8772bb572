/*
 * Integration tests for startup: loading shipped content for a new player and again over the save
 * it writes, surviving one broken content file, and driving the loader scene frame by frame to see
 * whether it unpacks the expansion archive or stops on a popup. Debug.ExceptionCount shows whether
 * loading logged anything.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using Xunit;

public class LoadingTests
{
    [Fact]
    public void ShippedContentLoadsForANewPlayerAndAgainOverItsSave()
    {
        AppModel model = TestGame.Load();
        Assert.Equal(0, Debug.ExceptionCount);
        Assert.Equal(1, model.PlayerProgress.Level);
        Assert.NotEmpty(model.ClientsManager.GetRequests());
        Assert.Equal(3, model.GoalsManager.CurrentGoals.Count);

        // Serialize must write the save file first; the second load, with freshData false, then
        // reads that file instead of starting over.
        model.Serialize();
        Assert.True(File.Exists(DiskTools.SaveDataPath));
        TestGame.Load(freshData: false);
        Assert.Equal(0, Debug.ExceptionCount);
        Assert.False(model.SerializationError);
    }

    [Fact]
    public void AGarbledContentFileIsOnlyLoggedAndLoadingGoesOn()
    {
        TestGame.Load();
        // An unclosed plist overwrites the decorations file unpacked by the first load, so only
        // that one content file fails: one logged exception, no decorations, and the rest still
        // loaded.
        File.WriteAllText(DiskTools.AppDataPath + "Storefront1.0/content1.0decorations.plist.txt", "<plist><dict>");
        AppModel model = TestGame.Load(freshData: false);
        Assert.Equal(1, Debug.ExceptionCount);
        Assert.Empty(model.DecorationsManager.GetEditableDecorations());
        Assert.NotEmpty(model.MaterialsManager.GetEditableMaterials());
        Assert.NotEmpty(model.ClientsManager.GetRequests());
        Assert.Equal(3, model.GoalsManager.CurrentGoals.Count);
    }

    // The loader scene as the player builds it, run over an empty data folder until it asks for a level or shows a popup.
    private static string RunLoaderScreen(bool partlyUnpacked)
    {
        EngineLoop.Reset();
        // Each run gets a new GUID-named temp folder, so the data folder starts empty and runs
        // never see each other's files.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        if (partlyUnpacked)
        {
            // An empty content folder stands for an unpacking that stopped before any file was
            // written.
            Directory.CreateDirectory(DiskTools.AppDataPath + "Storefront1.0");
        }
        Loader loader = TestGame.Create<Loader>("_intervals", new[] { 0.2f, 1f }, "_loadPics", new[] { new GameObject("pic") },
            "_progressbarFill", new GameObject("fill").AddComponent<exSprite>());
        TestGame.Create<LoaderScreen>("_loaderScreen", loader, "_fillBarMask", new GameObject("mask").AddComponent<exSprite>(),
            "_fillBar", new GameObject("bar").transform, "_warningPopupPrefab", TestGame.Prefab<BasicPopup>());
        // At most 1000 frames of 0.1 s, that is 100 simulated seconds; the loop ends early once a
        // level is requested or a popup opens, and in the popup case the result is null.
        for (int i = 0; i < 1000 && Application.loadedLevelRequested == null && BasicPopup.CurrentPopup == null; i++)
        {
            EngineLoop.RunFrame(0.1f);
        }
        return Application.loadedLevelRequested;
    }

    [Fact]
    public void TheLoaderStopsWithoutTheArchiveAndUnpacksAgainOverAnUnfinishedUnpacking()
    {
        string archive = (string)TestGame.Send(typeof(LoaderScreen), "GetExpansionFileName");
        File.Delete(archive);
        Assert.Null(RunLoaderScreen(false));
        Assert.Equal("Expansion file not found!", BasicPopup.CurrentPopup.Message);

        // Zips the Expansion folder beside the test binaries, recursively and with no filter, into
        // the path the loader looks for; the finally removes it so later runs start without it.
        new FastZip().CreateZip(archive, Path.Combine(AppContext.BaseDirectory, "Expansion"), true, null);
        try
        {
            Assert.Equal("Main", RunLoaderScreen(true));
            Assert.True(File.Exists(DiskTools.AppDataPath + "Storefront1.0/content1.0designs.txt"));
        }
        finally
        {
            File.Delete(archive);
        }
    }
}
