using System.IO;
using UnityEngine;
using Xunit;

public class RulesTests
{
    [Fact]
    public void LoaderMapsEachStageIntoItsSliceOfTheBar()
    {
        EngineLoop.Reset();
        exSprite fill = new GameObject("fill").AddComponent<exSprite>();
        Loader loader = TestGame.Create<Loader>("_intervals", new[] { 0.3f, 0.7f, 1f }, "_fillbarWidth", 100f,
            "_progressbarFill", fill, "_loadPics", new[] { new GameObject("a"), new GameObject("b") });

        loader.intervalProgress = 0.5f;
        Assert.Equal(15f, fill.width, 3);
        loader.IncrementInterval();
        loader.intervalProgress = 0.5f;
        Assert.Equal(50f, fill.width, 3);
        loader.intervalProgress = 2f;
        Assert.Equal(70f, fill.width, 3);
        loader.IncrementInterval();
        loader.IncrementInterval();
        Assert.Equal(100f, fill.width, 3);
        loader.Reset();
        Assert.Equal(0f, fill.width, 3);
    }

    [Fact]
    public void RushCostRisesWithTheRemainingMinutes()
    {
        TestGame.Load();
        ProductionLevel level = new ProductionLevel();
        Assert.Equal(1, level.GetRushCost(29 * 60));
        Assert.Equal(2, level.GetRushCost(29 * 60 + 1));
        Assert.Equal(3, level.GetRushCost(239 * 60));
        Assert.Equal(4, level.GetRushCost(240 * 60));
    }

    [Fact]
    public void GiftCardsConvertByTheFixedTableElseAtTwoHundredFifty()
    {
        Assert.Equal(6560, new CurrencyConversionPack { Cost = 25 }.GetCoinsCountForGivenGiftCards());
        Assert.Equal(300000, new CurrencyConversionPack { Cost = 200 }.GetCoinsCountForGivenGiftCards());
        Assert.Equal(2000, new CurrencyConversionPack { Cost = 8 }.GetCoinsCountForGivenGiftCards());
    }

    [Fact]
    public void DiskToolsKeepFilesUnderTheDataFolderAndTexturesRoundTrip()
    {
        TestGame.Load();
        string data = Application.persistentDataPath;
        foreach (string path in new[] { DiskTools.SaveDataPath, DiskTools.AppStatePath, DiskTools.GeneratedContentDirectory })
        {
            Assert.StartsWith(data, Path.GetFullPath(path));
        }
        Texture2D texture = new Texture2D(3, 2);
        Color[] pixels = { new Color(1f, 0f, 0f, 1f), new Color(0.2f, 0.4f, 0.6f, 1f), Color.black, Color.white, new Color(0f, 0f, 1f, 0.6f), new Color(0f, 1f, 0f, 1f) };
        texture.SetPixels(pixels);
        texture.Apply();
        DiskTools.SaveTextureToFile(texture, "designs/piece");
        Texture2D loaded = DiskTools.LoadTextureFromFileSystem("designs/piece.png");
        Assert.Equal(3, loaded.width);
        Assert.Equal(2, loaded.height);
        Assert.Equal(pixels, loaded.GetPixels());
        Assert.Null(DiskTools.LoadTextureFromFileSystem("missing.png"));
    }

    [Fact]
    public void TweensEndExactlyOnTheirEndValueAndThenCallTheirCallback()
    {
        EngineLoop.Reset();
        float value = 0f;
        int completed = 0;
        Tween.MyTween.AddFloatTween(v => value = v, EasingType.CubicInOut, 1f, 0.3f, 7.1f, null, () => completed++);
        Transform target = new GameObject("target").transform;
        target.position = new Vector3(0.1f, 0.7f, -3.3f);
        Vector3 end = new Vector3(2.9f, -1.3f, 5.1f);
        Tween.MyTween.AddTranslationTween(target, end, EasingType.Linear, 0.5f, () => completed++);

        EngineLoop.RunFrame(0.3f);
        Assert.InRange(value, 0.3f, 7.1f);
        Assert.NotEqual(end.x, target.position.x);
        Assert.Equal(0, completed);
        for (int i = 0; i < 4; i++)
        {
            EngineLoop.RunFrame(0.3f);
        }
        Assert.Equal(7.1f, value);
        Assert.Equal(new[] { end.x, end.y, end.z }, new[] { target.position.x, target.position.y, target.position.z });
        Assert.Equal(2, completed);
        Assert.Equal(0, Tween.MyTween.TokenCount);
    }
}
