/*
 * Checks pure game rules with fixed numbers: how the loader fills its progress bar, how a grid
 * lays out its cells, what rushing a production costs and how gift cards convert to coins.
 */
using UnityEngine;
using Xunit;

public class RulesTests
{
    [Fact]
    public void LoaderMapsEachStageIntoItsSliceOfTheBar()
    {
        EngineLoop.Reset();
        exSprite fill = new GameObject("fill").AddComponent<exSprite>();
        // The stages end at 0.3, 0.7 and 1 of a 100-wide bar. Stage 0 at half progress gives 0.5 ×
        // 30 = 15. Stage 1 at half gives 30 + 0.5 × 40 = 50.
        Loader loader = TestGame.Create<Loader>("_intervals", new[] { 0.3f, 0.7f, 1f }, "_fillbarWidth", 100f,
            "_progressbarFill", fill, "_loadPics", new[] { new GameObject("a"), new GameObject("b") });

        loader.intervalProgress = 0.5f;
        Assert.Equal(15f, fill.width, 3);
        loader.IncrementInterval();
        loader.intervalProgress = 0.5f;
        Assert.Equal(50f, fill.width, 3);
        // Progress above 1 is clamped to the end of the current stage, so the width is 70, not
        // 110.
        loader.intervalProgress = 2f;
        Assert.Equal(70f, fill.width, 3);
        loader.IncrementInterval();
        loader.IncrementInterval();
        Assert.Equal(100f, fill.width, 3);
        loader.Reset();
        Assert.Equal(0f, fill.width, 3);
    }

    [Fact]
    public void AGridIsEmptyUntilInitLaysItOutByTheLimitsGiven()
    {
        EngineLoop.Reset();
        Grid grid = TestGame.Create<Grid>("_elementSize", new Vector2(100f, 50f));
        Assert.Equal(Vector2.zero, grid.ContentSize);
        // With 5 cells, limits 0 and 2, and 100×50 cells, the content is 2 cells wide and 3 rows
        // high. The fifth cell starts row 2 and is centred at (50, −(2·50+25)).
        grid.Init(new GameObject("cell"), 5, 0, 2);
        Assert.Equal(new Vector2(200f, 150f), grid.ContentSize);
        Assert.Equal(new Vector3(50f, -125f, 0f), grid.Elements[4].localPosition);
    }

    [Fact]
    public void RushCostRisesWithTheRemainingMinutes()
    {
        TestGame.Load();
        ProductionLevel level = new ProductionLevel();
        // The argument is in seconds. Exactly 29 minutes costs 1, and one second more moves up to
        // the next cost. The step to 4 comes at 240 minutes.
        Assert.Equal(1, level.GetRushCost(29 * 60));
        Assert.Equal(2, level.GetRushCost(29 * 60 + 1));
        Assert.Equal(3, level.GetRushCost(239 * 60));
        Assert.Equal(4, level.GetRushCost(240 * 60));
    }

    [Fact]
    public void GiftCardsConvertByTheFixedTableElseAtTwoHundredFifty()
    {
        // 25 and 200 come from the fixed table. 8 is not in it, so it converts at 8 × 250 = 2000.
        Assert.Equal(6560, new CurrencyConversionPack { Cost = 25 }.GetCoinsCountForGivenGiftCards());
        Assert.Equal(300000, new CurrencyConversionPack { Cost = 200 }.GetCoinsCountForGivenGiftCards());
        Assert.Equal(2000, new CurrencyConversionPack { Cost = 8 }.GetCoinsCountForGivenGiftCards());
    }
}
