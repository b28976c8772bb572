/*
 * Drives the game's session lifecycle through the test harness and checks disk files, console
 * output and the Debug error and exception counters. Areas covered are pause, resume and quit,
 * save and load, dropping saves, sound, hints, tutorial checkpoints, ad and banner rules,
 * statistics and the package export. Each test loads the game with TestGame, then calls model
 * methods or sends engine messages by hand. AppModel.Instance, the Button registry and App's
 * static flags carry over between tests, so several tests reset them in finally blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Fashion;
using Tutorial;
using UnityEngine;
using Xunit;

public class SessionTests
{
    // App.Awake needs the Main scene, so App is never awoken: its engine messages are sent by hand.
    private static App NewApp()
    {
        // The Main scene's Utilities, whose NetTool the Swrve session end reads.
        TestGame.Create<Utilities>("_netTool", TestGame.Prefab<NetTool>());
        // One engine frame runs the new Utilities component's start-up messages before the App
        // prefab is used.
        EngineLoop.RunFrame();
        return TestGame.Prefab<App>();
    }

    /// <summary>
    /// Returns everything written to Console.Out while the action runs. Tests read OpenURL calls
    /// and ad activations from this text.
    /// </summary>
    private static string Console_(Action action)
    {
        TextWriter old = Console.Out;
        StringWriter captured = new StringWriter();
        Console.SetOut(captured);
        try
        {
            action();
        }
        finally
        {
            // Restoring in finally keeps a failing assertion inside the action from leaving the
            // console redirected for later tests.
            Console.SetOut(old);
        }
        return captured.ToString();
    }

    private static Dictionary<string, object> ReadSave()
    {
        // The save is a plist with a dictionary at its root. Tests index into it by key.
        return (Dictionary<string, object>)PlistCS.Plist.readPlist(DiskTools.SaveDataPath);
    }

    [Fact]
    public void J2_PauseEndsTheSessionAndSavesResumeRestoresTheStateAndQuitSaves()
    {
        TestGame.LoadWithApp();
        AppModel model = AppModel.Instance;
        App app = NewApp();
        TimeSpan before = model.IngameTime;
        // The sleep guarantees the pause below must add at least 20 ms of in-game time.
        Thread.Sleep(20);

        // Pausing ends the session: in-game time is updated, the save is written and the app state
        // file is created.
        TestGame.Send(app, "OnApplicationPause", true);
        Assert.True(model.IngameTime - before >= TimeSpan.FromMilliseconds(20));
        // The in-game time is stored as the TimeSpan's string form, not as a number.
        Assert.Equal(model.IngameTime.ToString(), ReadSave()["ingameTime"]);
        Dictionary<string, object> state = (Dictionary<string, object>)PlistCS.Plist.readPlist(DiskTools.AppStatePath);
        Assert.True(((Dictionary<string, object>)state["TapJoy"]).ContainsKey("LaunchedOfferWall"));

        TestGame.Send(app, "OnApplicationPause", false);
        // Resuming reads and removes the app state file, so a second Deserialize has nothing to
        // read and returns false.
        Assert.False(File.Exists(DiskTools.AppStatePath));
        Assert.False(App.Controller.Deserialize());

        // The quit coroutine first yields a wait. Quit is requested only when it is resumed after
        // that wait.
        IEnumerator quit = (IEnumerator)TestGame.Send(app, "QuitCoroutine");
        Assert.True(quit.MoveNext());
        Assert.IsType<WaitForSeconds>(quit.Current);
        Assert.False(Application.quitRequested);
        Assert.False(quit.MoveNext());
        Assert.True(Application.quitRequested);
        // The save is deleted first, so its presence afterwards proves the quit message wrote it
        // again.
        File.Delete(DiskTools.SaveDataPath);
        TestGame.Send(app, "OnApplicationQuit");
        Assert.True(File.Exists(DiskTools.SaveDataPath));
        Assert.Equal(0, Debug.ExceptionCount + Debug.ErrorCount);
    }

    [Fact]
    public void J3_SaveWritesEveryPartOfTheModelUnderItsKey()
    {
        AppModel model = TestGame.Load();
        model.Serialize();
        Dictionary<string, object> save = ReadSave();
        // Key order is asserted as well as membership, so changing the write order of the model
        // parts breaks this test.
        Assert.Equal(new[] { "formatVersion", "appVersion", "sessionsCount", "firstLaunchTime", "ingameTime",
            "playerProgress", "models", "materials", "decorations", "packages", "portfolio", "archive", "boutique",
            "clients", "tutorial", "audio", "scratch", "goals", "statistics" }, save.Keys);
        Assert.Equal(1400, save["appVersion"]);
        Assert.Equal(model.SessionsCount, save["sessionsCount"]);
        // A fresh player starts with 1000 cash.
        Assert.Equal(1000, ((Dictionary<string, object>)save["playerProgress"])["cash"]);

        // A failed write is only logged.
        File.Delete(DiskTools.SaveDataPath);
        // A directory at the save path makes the write fail. Serialize logs one error and returns
        // normally.
        Directory.CreateDirectory(DiskTools.SaveDataPath);
        model.Serialize();
        Assert.Equal(1, Debug.ErrorCount);
    }

    [Fact]
    public void J4_LoadRestoresTheSaveSkipsUnknownClientsAndFlagsACorruptFile()
    {
        TestGame.LoadWithApp();
        AppModel model = AppModel.Instance;
        // No save exists yet, so loading reports false.
        Assert.False(model.Deserialize());
        // Cash goes from 1000 to 1234, which the reload below checks.
        model.PlayerProgress.AddCash(234);
        // The save is read on a device whose locale has changed since it was written.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("en-US");
        TestGame.Set(model, "<FirstLaunchTime>k__BackingField", new DateTime(2024, 1, 13, 10, 0, 0));
        model.Serialize();
        // The save is written under a US locale and read under a German one, so the first-launch
        // time must not depend on culture-specific date formats.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        int sessions = model.SessionsCount;
        Dictionary<string, object> save = ReadSave();
        // A goal type that the game no longer knows is replaced.
        ((Dictionary<string, object>)((Dictionary<string, object>)save["goals"])["short-term"])["type"] = "CreateOutfit";
        List<object> clients = (List<object>)((Dictionary<string, object>)save["clients"])["clients"];
        foreach (Dictionary<string, object> client in clients)
        {
            client["Met"] = true;
        }
        ((Dictionary<string, object>)clients.Find(c => (string)((Dictionary<string, object>)c)["Identifier"] == "client_mia_01"))["Identifier"] = "client_gone";
        PlistCS.Plist.writeXml(save, DiskTools.SaveDataPath);

        // Loading without fresh data reads the save just written, and each load counts one more
        // session.
        TestGame.Load(freshData: false);
        Assert.Equal(0, Debug.ExceptionCount);
        Assert.False(model.SerializationError);
        Assert.Equal(1234, model.PlayerProgress.Cash);
        Assert.Equal(sessions + 1, model.SessionsCount);
        Assert.Equal(new DateTime(2024, 1, 13, 10, 0, 0), model.FirstLaunchTime);
        Assert.DoesNotContain(null, model.GoalsManager.CurrentGoals);
        Assert.Equal(new[] { true, false, true }, model.ClientsManager.GetClients().Select(c => c.Met));

        string text = File.ReadAllText(DiskTools.SaveDataPath);
        // Cutting the file in half leaves a malformed plist. Loading flags the error and logs one
        // exception instead of throwing.
        File.WriteAllText(DiskTools.SaveDataPath, text.Substring(0, text.Length / 2));
        try
        {
            TestGame.Load(freshData: false);
            Assert.True(model.SerializationError);
            Assert.Equal(1, Debug.ExceptionCount);
            // The rest of the step still runs: the session is counted and the goals are set up.
            Assert.Equal(sessions + 2, model.SessionsCount);
            Assert.DoesNotContain(null, model.GoalsManager.CurrentGoals);
        }
        finally
        {
            // The flag and culture are restored here because the model instance is shared with
            // later tests.
            TestGame.Set(model, "<SerializationError>k__BackingField", false);
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void J5_DropSavesAndQuitDeletesTheSavesAndDoesNotWriteThemBack()
    {
        TestGame.LoadWithApp();
        AppModel model = AppModel.Instance;
        App app = NewApp();
        model.Serialize();
        App.Controller.Serialize();
        // Both saves and one generated image exist, so the drop has something to delete in each
        // place.
        File.WriteAllText(DiskTools.GeneratedContentDirectory + "design.png", "x");
        try
        {
            App.DropSavesAndQuit();
            Assert.True(Application.quitRequested);
            Assert.False(File.Exists(DiskTools.SaveDataPath));
            Assert.False(File.Exists(DiskTools.AppStatePath));
            Assert.False(Directory.Exists(DiskTools.GeneratedContentDirectory));
            // After a drop, the quit message must not write the save back.
            TestGame.Send(app, "OnApplicationQuit");
            Assert.False(File.Exists(DiskTools.SaveDataPath));
        }
        finally
        {
            // The static no-save flag is cleared so later tests' quit messages save again.
            TestGame.Set(typeof(App), "_dontSaveAppModelOnQuit", false);
        }
        Assert.Equal(0, Debug.ErrorCount);

        // The folder is gone already: only logged.
        model.DropSaves();
        Assert.Equal(1, Debug.ErrorCount);
    }

    [Fact]
    public void J33_SoundSettingIsSavedAndSilencesPlayAndOptionLinksOpenTheirAddresses()
    {
        TestGame.LoadWithApp();
        AppModel model = AppModel.Instance;
        model.AudioManager.IsOn = false;
        model.Serialize();
        TestGame.Load(freshData: false);
        Assert.False(model.AudioManager.IsOn);
        // Sound off survives a save and reload, and on load it mutes the listener.
        Assert.Equal(0f, AudioListener.volume);
        // One clip is registered so PlaySound has something to assign.
        TestGame.Create<ResourceHolder>("_sounds", new[] { new AudioClip() });

        AudioController audio = new AudioController();
        AudioSource source = TestGame.Get<List<AudioSource>>(audio, "_audioSourcePool")[0];
        audio.PlaySound(SoundCode.StartupApplication);
        // While sound is off, PlaySound leaves the pooled source without a clip.
        Assert.Null(source.clip);
        model.AudioManager.IsOn = true;
        audio.PlaySound(SoundCode.StartupApplication);
        Assert.NotNull(source.clip);

        // Each link method calls OpenURL, and the harness writes those calls to the console.
        string opened = Console_(() =>
        {
            App.Controller.RateApplication();
            App.Controller.SendToSupport();
            App.Controller.GamesByCALVAVEXOpenLink();
        });
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=", opened);
        Assert.Contains("OpenURL: mailto:support@studio.example?", opened);
        // The support mail carries the app version, 1400, in its text.
        Assert.Contains("App Version : 1400", opened);
        Assert.Contains("OpenURL: http://www.studio.example/games/", opened);
    }

    [Fact]
    public void J34_EachScreenHintNamesItsHelpPagesAndAnUnknownNameThrows()
    {
        HintManager hints = TestGame.Load().HintManager;
        // Hint names are the lowercased HintType names. The studio has two help pages, and the
        // boutique and design screens have one each.
        Assert.Equal(new[] { "help_studio_1.png", "help_studio_2.png" }, hints.GetHintByName(HintManager.HintType.Studio.ToString().ToLower()));
        Assert.Single(hints.GetHintByName(HintManager.HintType.Boutique.ToString().ToLower()));
        Assert.Single(hints.GetHintByName(HintManager.HintType.Design.ToString().ToLower()));
        // An unknown name reaches a dictionary lookup and throws instead of returning an empty
        // list.
        Assert.Throws<KeyNotFoundException>(() => hints.GetHintByName("market"));
    }

    [Fact]
    public void J35_TutorialResumesAfterItsLastCheckpointAndSkipFinishesIt()
    {
        AppModel model = TestGame.Load();
        // From the first step, 21 advances reach the "Go back to the Studio." step.
        for (int i = 0; i < 21; i++)
        {
            Assert.True(model.Tutorial.AdvanceStep());
        }
        Assert.Equal("Go back to the Studio.", model.Tutorial.CurrentStep.Message);
        model.Serialize();

        // On reload the tutorial resumes at the swipe step after its last checkpoint, not at the
        // step where it was saved.
        TestGame.Load(freshData: false);
        Tutorial.Model tutorial = model.Tutorial;
        Assert.False(tutorial.IsFinished);
        Assert.Equal("StudioScreen", tutorial.CurrentStep.FinishScreenId);
        Assert.StartsWith("Please swipe to the StudioScreen", tutorial.CurrentStep.Message);
        tutorial.AdvanceStep();
        Assert.StartsWith("The client is very happy", tutorial.CurrentStep.Message);

        bool skipped = false;
        tutorial.OnTutorialSkiped += () => skipped = true;
        // Skipping raises the skip event and finishes the tutorial. Any later advance returns
        // false.
        tutorial.Skip();
        Assert.True(skipped && tutorial.IsFinished);
        Assert.False(tutorial.AdvanceStep());

        // Skip, then "No", on a step that a screen finishes: no tap is waited for.
        TestGame.LoadWithApp();
        // The static button registry is cleared so buttons left by earlier tests do not receive
        // the click.
        TestGame.Get<List<Button>>(typeof(Button), "_allButtons").Clear(); // the buttons of earlier tests
        AppModel.Instance.Tutorial.AdvanceStep();
        // One advance from a fresh tutorial reaches a step that a screen focus finishes, not a
        // tap.
        Assert.Equal(FinishConditionType.ScreenFocus, AppModel.Instance.Tutorial.CurrentStep.FinishCondition);
        exSpriteFont label = new GameObject("Label").AddComponent<exSpriteFont>();
        // The label font has a space glyph so the message label can lay out its text.
        label.fontInfo = new exBitmapFont { charInfos = { new exBitmapFont.CharInfo { id = ' ', xadvance = 1 } } };
        TutorialView view = TestGame.Create<TutorialView>("_messageLabel", label,
            "_pointArrow", new GameObject("Arrow").transform, "_tapArrows", new GameObject("Tap"), "_dialog", new GameObject("Dialog"),
            "_swipeView", TestGame.Create<SwipeTutorialView>("_hand", new GameObject("Hand").transform));
        Button skip = TestGame.Create<Button>("_buttonTag", ButtonTag.Tutorial_Skip);
        TestGame.Create<TutorialController>("_tutorialView", view, "_skipButton", skip);
        EngineLoop.RunFrame();
        TestGame.Click(skip);
        // Clicking skip opens a confirmation popup, and closing it answers no.
        BasicPopup.CurrentPopup.Close();
        // No WaitForTap coroutine may still be pending in the engine loop.
        Assert.DoesNotContain(TestGame.Get<List<Coroutine>>(typeof(EngineLoop), "Coroutines"),
            c => TestGame.Get<string>(c, "_methodName") == "WaitForTap" && !TestGame.Get<bool>(c, "_done"));
    }

    [Fact]
    public void TutorialResetsOnABadCheckpointFinishesAtTheEndAndHandsOutTipsOnce()
    {
        TestGame.Load();
        string first = new Tutorial.Model().CurrentStep.Message;
        // Builds a tutorial from saved data in which the LevelUp tip is already shown, with the
        // given checkpoint.
        Func<int, Tutorial.Model> saved = checkPoint => new Tutorial.Model(new Dictionary<string, object>
        {
            { "activatedTipKeyList", new List<object> { (int)TipKeyType.LevelUp } },
            { "isFinished", false },
            { "lastCheckPoint", checkPoint }
        });

        // Checkpoint 4 is not a valid resume point, so the tutorial restarts at its first step and
        // logs one error.
        Assert.Equal(first, saved(4).CurrentStep.Message);
        Assert.Equal(1, Debug.ErrorCount);
        Assert.Equal(first, saved(99).CurrentStep.Message);
        // An out-of-range checkpoint restarts the tutorial and saves checkpoint 0.
        Assert.Equal(0, saved(99).Serialize()["lastCheckPoint"]);
        // Checkpoint 36 is the last one, so loading it finishes the tutorial.
        Assert.True(saved(36).IsFinished);

        Tutorial.Model model = saved(0);
        Tip tip;
        // A tip already in the saved list is not handed out again.
        Assert.False(model.ActivateTip(TipKeyType.LevelUp, out tip));
        Assert.True(model.ActivateTip(TipKeyType.FirstScratch, out tip));
        Assert.Equal(2, tip.Messages.Count);
        Assert.False(model.ActivateTip(TipKeyType.FirstScratch, out tip));
        // Activated tips are saved in the order they were activated.
        Assert.Equal(new List<object> { (int)TipKeyType.LevelUp, (int)TipKeyType.FirstScratch }, model.Serialize()["activatedTipKeyList"]);

        bool completed = false;
        model.OnTutorialCompleted += () => completed = true;
        while (model.AdvanceStep())
        {
        }
        Assert.True(completed && model.IsFinished);
        // Advancing until AdvanceStep returns false fires the completion event and saves the final
        // checkpoint, 36.
        Assert.Equal(36, model.Serialize()["lastCheckPoint"]);
    }

    [Fact]
    public void J36_PayersSeeOnlyTheAnnouncementAndBannersWaitForLevelThreeAndNoPurchase()
    {
        TestGame.LoadWithApp();
        AppModel model = AppModel.Instance;
        AdsController ads = App.Controller.AdsController;
        // A player with no purchases gets both the startup ad and the announcement.
        string shown = Console_(ads.StartupApplication);
        Assert.Contains("activated on Startup", shown);
        Assert.Contains("activated on Announcement", shown);

        IList<ClothesRack> racks = model.Boutique.currentFloor.clothesRacks;
        for (int i = 0; i < racks.Count; i++)
        {
            // The racks-full ad fires only once every rack has a sale process. Checking before
            // each assignment proves it never fires early.
            Assert.DoesNotContain("on RacksFull", Console_(ads.StockRack));
            racks[i].SaleProcess = new SaleProcessModel();
        }
        Assert.Contains("on RacksFull", Console_(ads.StockRack));

        // Once purchases start, only the announcement remains.
        model.PlayerProgress.StartPurchases();
        shown = Console_(() => { ads.StartupApplication(); ads.StockRack(); });
        Assert.DoesNotContain("on Startup", shown);
        Assert.DoesNotContain("on RacksFull", shown);
        Assert.Contains("activated on Announcement", shown);

        MobClixController banners = new MobClixController(App.UI.ScreensManager);
        ListMaterialScreen materials = TestGame.Prefab<ListMaterialScreen>();
        TestGame.Send(banners, "ScreensManager_ScreenFocused", materials);
        // Banners on the material list need level 3, and other screens such as the studio hide
        // them.
        Assert.False(banners.IsBannerVisble);
        model.PlayerProgress.Deserialize(new Dictionary<string, object> { { "level", 3 } });
        TestGame.Send(banners, "ScreensManager_ScreenFocused", materials);
        Assert.True(banners.IsBannerVisble);
        TestGame.Send(banners, "ScreensManager_ScreenFocused", TestGame.Prefab<StudioScreen>());
        Assert.False(banners.IsBannerVisble);
        // One recorded in-app purchase turns banners off again.
        model.Statistics.Deserialize(new Dictionary<string, object> { { "TotalIAPs", 1 } });
        TestGame.Send(banners, "ScreensManager_ScreenFocused", materials);
        Assert.False(banners.IsBannerVisble);
    }

    [Fact]
    public void J37_StatisticsCountModelEventsAndKeepThemAcrossASave()
    {
        TestGame.LoadWithApp();
        AppModel model = AppModel.Instance;
        PlayerProgress player = model.PlayerProgress;
        player.AddCash(300);
        player.SpendCash(100);
        player.AddGiftCards(5);
        Assert.True(player.ConvertGiftCardsToCoins(2, 500));
        // Only 3 gift cards remain, so converting 50 fails and is not counted. Coins earned are
        // 300 + 500 = 800.
        Assert.False(player.ConvertGiftCardsToCoins(50, 500));

        IList<ClothesRack> racks = model.Boutique.currentFloor.clothesRacks;
        racks[0].SaleProcess = new SaleProcessModel { productionLevel = model.ProductionLevelsManager.GetProductionLevels()[2] };
        racks[1].SaleProcess = new SaleProcessModel { productionLevel = new ProductionLevel { SalesTime = 60 } };
        racks[0].SaleProcess.StartProduction();
        racks[1].SaleProcess.StartProduction();
        // Both productions count toward the total. The one-minute level matches no length bucket
        // and logs one error, so only bucket 2, from the table's third level, is incremented.
        Assert.Equal(1, Debug.ErrorCount);
        foreach (ClothesRack rack in racks)
        {
            // The racks are emptied before saving so the save holds no running productions.
            rack.SaleProcess = null;
        }
        model.Serialize();

        TestGame.Load(freshData: false);
        Statistics stats = model.Statistics;
        Assert.Equal(800, stats.CoinsEarned);
        Assert.Equal(100, stats.CoinsSpent);
        Assert.Equal(5, stats.GiftCardsEarned);
        Assert.Equal(2, stats.GiftCardsSpent);
        Assert.Equal(1, stats.TotalGCtoCoinsConversionsDone);
        Assert.Equal(2, stats.TotalProductionsStarted);
        Assert.Equal("0;0;1;0;0", stats.TotalProductionsStartedByLength);
    }

    [Fact]
    public void J38_PackagesCsvListsEachStoreIdOnceWithAPriceOfAtLeastOne()
    {
        PackagesManager manager = TestGame.Load().FashionPackagesManager;
        Dictionary<string, Package> packages = new Dictionary<string, Package>(TestGame.Get<Dictionary<string, Package>>(manager, "_packages"));
        Package basics = packages["Basics"];
        // This entry reuses another package's product ID, so the CSV must skip it.
        packages["Copy"] = new Package("Copy") { ProductID = packages["Evening Collection"].ProductID, PremiumPrice = 5 };
        string folder = Path.Combine(Application.persistentDataPath, "csv");
        Directory.CreateDirectory(folder);
        string working = Directory.GetCurrentDirectory();
        // The generator writes packages.csv into the current directory, which is switched here and
        // restored in finally.
        Directory.SetCurrentDirectory(folder);
        try
        {
            TestGame.Send(typeof(PackageManagerCSVGPlayGenerator), "GenerateCSV", packages);
        }
        finally
        {
            Directory.SetCurrentDirectory(working);
        }

        string[] lines = File.ReadAllLines(Path.Combine(folder, "packages.csv"));
        // The file holds one header line and six package lines. The duplicate ID is dropped with
        // one logged error.
        Assert.Equal(1 + 6, lines.Length);
        Assert.StartsWith("\"Product ID\",", lines[0]);
        Assert.Contains("\"" + basics.StoreProductID + "\",\"published\",\"managed_by_android\",\"false\",\"en_US; Basics; Basics\",\"true\",\"1000000\"", lines);
        Assert.DoesNotContain(lines, l => l.Contains("Copy"));
        Assert.Equal(1, Debug.ErrorCount);

        // The loader scene's renderer rebuilds every model's thumbnail and every decoration's preview.
#pragma warning disable CS0618 // the renderer is a build tool, marked obsolete for the game
        PreviewsRenderer renderer = TestGame.Create<PreviewsRenderer>();
#pragma warning restore CS0618
        // The renderer's coroutine is run to the end by hand, without engine frames, before the
        // decoration previews are generated.
        IEnumerator run = renderer.Run();
        while (run.MoveNext())
        {
        }
        renderer.GenerateDecorationsPreviews();
        AppModel model = AppModel.Instance;
        // Each clothes model's thumbnail and each decoration's preview must exist as a png file in
        // the generated-content folder.
        Assert.All(model.ClothesModelManager.GetClothesModels(false),
            m => Assert.True(File.Exists(DiskTools.GeneratedContentDirectory + m.ThumbnailImage.ImageName + ".png"), m.ThumbnailImage.ImageName));
        Assert.All(model.DecorationsManager.AllDecorations,
            d => Assert.True(File.Exists(DiskTools.GeneratedContentDirectory + d.Image.ImageName + ".png"), d.Image.ImageName));
        Assert.Equal(0, Debug.ExceptionCount);
    }
}
