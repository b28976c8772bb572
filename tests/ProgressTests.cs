/*
 * Tests of player progression: experience and levelling up with its rewards and unlocked clients,
 * level-up package choices, goals being completed, collected, rushed and drawn at random, the
 * scratch-card timer and rewards, and the seeded choice of a scratch-card grand prize. Several
 * tests set private fields through TestGame.Set to jump to a level or experience total, and read
 * the level-up text that SetUpFooter wires into LevelUpUI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fashion;
using UnityEngine;
using Xunit;

public class ProgressTests
{
    /// <summary>
    /// A getter, so it reads AppModel.Instance on each access and follows whichever model the
    /// latest load made.
    /// </summary>
    private static AppModel Model { get { return AppModel.Instance; } }

    // The footer texts that LevelUpUI.ValidateOpts finds in the Main scene.
    private static exSpriteFont SetUpFooter()
    {
        // The top text is returned because the tests read the level-up message from it.
        exSpriteFont top = new GameObject("Top_level_up_header").AddComponent<exSpriteFont>();
        TestGame.Set(LevelUpUI.Instance, "_levelTopText", top);
        TestGame.Set(LevelUpUI.Instance, "_levelBottomText", new GameObject("Bottom_level_up_header").AddComponent<exSpriteFont>());
        return top;
    }

    [Fact]
    public void J23_XpRaisesOneLevelACallAndTheLevelUpUnlocksClientsAndShowsTheFooter()
    {
        BoutiqueTests.ScreenUI.Load();
        exSpriteFont footer = SetUpFooter();
        PlayerProgress player = Model.PlayerProgress;
        int levelUps = 0;
        player.onLevelUp += () => levelUps++;
        Client zoe = Model.ClientsManager.GetClients().Single(c => c.Name == "Zoe");
        Assert.False(zoe.Active);

        // 49 XP leaves level 1; the next 500 raise only one level although the total, 549, passes
        // level 2, and 499 remain within level 2, which therefore starts at 50.
        player.AddExperience(49);
        Assert.Equal(1, player.Level);
        player.AddExperience(500);
        Assert.Equal(2, player.Level);
        Assert.Equal(1, levelUps);
        Assert.Equal(499, player.GetCurrentLevelExpirience());
        Assert.True(zoe.Active);
        Assert.True(Model.LevelUpManager.IsNewClientsAvailable);
        Assert.Equal("You Reached Level 2", footer.text);
    }

    [Fact]
    public void LevelUpAwardsComeByLevelAndTheLastLevelTakesNoMoreXp()
    {
        BoutiqueTests.ScreenUI.Load();
        exSpriteFont footer = SetUpFooter();
        // Level 1 gives no reward; reaching level 2 gives 200 coins and 1 gift card.
        Assert.Null(Model.LevelUpManager.GetLevelReward(1));
        Assert.Equal(200, Model.LevelUpManager.GetLevelReward(2).Coins);
        Assert.Equal(1, Model.LevelUpManager.GetLevelReward(2).Cards);

        // The chosen free pack is activated; the other one becomes a premium pack with free items.
        PackagesManager packs = Model.FashionPackagesManager;
        Package chic = packs.GetPackageByName("Chic Pack"), holiday = packs.GetPackageByName("Holiday Pack");
        Assert.Equal(new[] { chic, holiday }, packs.GetPackagesForLevelUp(2).OrderBy(p => p.ProductID));
        packs.ProcessPackagesForLevelUp(2, holiday);
        Assert.True(holiday.GetClothesModels().All(m => m.Unlocked && m.Active));
        Assert.True(chic.IsPremium);
        // Compared to three decimal places, since the price is a floating value.
        Assert.Equal(0.99, chic.PremiumPrice, 3);
        ClothesModel wrapTop = chic.GetClothesModels().Single();
        Assert.True(wrapTop.Unlocked && !wrapTop.Active && wrapTop.PurchaseCost == 0);

        PlayerProgress player = Model.PlayerProgress;
        // From level 5 with 750 XP, a gain of 5000 reaches level 6 but holds the total at 1550
        // rather than 5750, and later XP adds nothing.
        TestGame.Set(player, "_level", 5);
        TestGame.Set(player, "_experience", 750);
        player.AddExperience(5000);
        Assert.Equal(6, player.Level);
        Assert.Equal(1550, player.Experience);
        Assert.Equal("You Reached Level 6", footer.text);
        Assert.Equal("Congratulations!", BasicPopup.CurrentPopup.Title);
        player.AddExperience(10);
        Assert.Equal(1550, player.Experience);
    }

    [Fact]
    public void J24_DesigningPiecesCompletesTheGoalWhoseRewardIsPaidThenTheNextGoalIsDrawn()
    {
        TestGame.LoadWithApp();
        GoalsManager goals = Model.GoalsManager;
        PlayerProgress player = Model.PlayerProgress;
        // Setup fills the three current goals; the medium-term one is a DesignNewPiecesGoal whose
        // Quantity sets how many designs complete it.
        goals.Setup();
        Goal design = goals.CurrentGoals.Single(g => g.Term == GoalTerm.MediumTerm);
        Assert.IsType<DesignNewPiecesGoal>(design);
        List<Goal> completed = new List<Goal>();
        int collected = 0;
        goals.GoalCompleted += completed.Add;
        goals.GoalCollected += () => collected++;
        for (int i = 0; i < design.Quantity; i++)
        {
            // Checked before each design, so the goal must complete only on the last one.
            Assert.False(goals.IsAnyGoalComplete);
            Model.PortfolioManager.DesignCreated(TestGame.Design("Piece", "Basic Tee"), null);
        }
        // Only the three current goals follow the game's events.
        Assert.Same(design, Assert.Single(completed));
        Assert.True(goals.IsAnyGoalComplete);

        // The tap-rewards screen pays one part per item: 300 coins in 7 parts of 42.
        GoalTapRewardsScreen screen = TestGame.Create<GoalTapRewardsScreen>("_rewardItemPrefabs",
            Enumerable.Range(0, 5).Select(i => TestGame.Prefab<Button>()).ToArray());
        screen.Init(design, Vector3.zero);
        int cash = player.Cash;
        foreach (Button item in screen.GetComponentsInChildren<Button>())
        {
            TestGame.Click(item);
        }
        // 7 × 42 = 294, so the clicks together pay 6 coins less than the stated 300.
        Assert.Equal(cash + 294, player.Cash);
        // Collecting fires GoalCollected once and draws a new medium-term goal, here a
        // MeetClientGoal; collecting the same goal again only logs an error.
        goals.CollectGoal(design);
        Assert.Equal(1, collected);
        Assert.IsType<MeetClientGoal>(goals.CurrentGoals.Single(g => g.Term == GoalTerm.MediumTerm));
        int errors = Debug.ErrorCount;
        goals.CollectGoal(design);
        Assert.Equal(errors + 1, Debug.ErrorCount);
        Assert.Equal(1, collected);

        // As BonusTasksPanel completes a task for gift cards: refused with too few.
        Goal levelUp = goals.CurrentGoals.Single(g => g.Term == GoalTerm.LongTerm);
        Goal skipped = null;
        goals.GoalSkipped += g => skipped = g;
        // The first spend fails and spends nothing, and the asserts then imply the player began
        // with one card: adding cost - 1 brings the balance to exactly the rush cost, and paying
        // it leaves 0.
        Assert.False(player.SpendGiftCards(levelUp.GetTotalCostToRush()));
        player.AddGiftCards(levelUp.GetTotalCostToRush() - 1);
        Assert.True(player.SpendGiftCards(levelUp.GetTotalCostToRush()));
        // RushComplete raises GoalSkipped with the goal and marks it completed.
        levelUp.RushComplete();
        Assert.Same(levelUp, skipped);
        Assert.True(levelUp.Completed);
        Assert.Equal(0, player.GiftCards);

        // Any entry of a random list may be drawn, and a share given as a whole number is read.
        Func<string, string, object, int, Dictionary<string, object>> entry = (type, tag, share, uid) => new Dictionary<string, object>
        {
            { "type", type }, { "rewardType", "gc" }, { "rewardAmount", 1 }, { "quantity", 1 }, { "baseSkipCost", 1 },
            { "primaryTag", tag }, { "secondaryTags", "" }, { "fractionCompletedRequiredForRandomization", share }, { "uid", uid }
        };
        TestGame.Get<Dictionary<GoalTerm, List<object>>>(goals, "_ranmdomGoalsConfig")[GoalTerm.ShortTerm] =
            new List<object> { entry("LevelUp", "", 1, 1), entry("LevelUp", "", 1, 2) };
        HashSet<int> drawn = new HashSet<int>();
        for (int i = 0; i < 40; i++)
        {
            // CreateNextGoalWithTerm is private, so it is called through TestGame.Send; the 40
            // draws must produce both uids.
            TestGame.Send(goals, "CreateNextGoalWithTerm", GoalTerm.ShortTerm, true);
            drawn.Add(goals.CurrentGoals.Single(g => g.Term == GoalTerm.ShortTerm).Uid);
        }
        Assert.Equal(new[] { 1, 2 }, drawn.OrderBy(u => u));

        // A random level-up goal needs its share of the current level earned: level 2 takes 100.
        LevelUpGoal half = new LevelUpGoal();
        half.InitFromDictionary(entry("LevelUp", "", 0.5, 3), true);
        // Level 2 starts at 50 XP and spans 100, so a 0.5 share needs 50 earned: 70 total is 20
        // earned and fails, 130 is 80 earned and passes.
        TestGame.Set(player, "_level", 2);
        TestGame.Set(player, "_experience", 50 + 20);
        Assert.False(half.PreconditionsMetForRandomization());
        TestGame.Set(player, "_experience", 50 + 80);
        Assert.True(half.PreconditionsMetForRandomization());

        // A use goal without a named material counts every material used.
        UseGoal filler = new UseGoal();
        // Quantity is 1, so a single material used completes the goal.
        filler.InitFromDictionary(entry("Use", "Material", 0.0, 4), false);
        DesignedClothesItem piece = TestGame.Design();
        piece.MaterialsUsed.Add(Model.MaterialsManager.GetEditableMaterials()[0]);
        filler.TestForDesignGoalComplete(piece, null);
        Assert.True(filler.Completed);

        // Without an image to show, a random use goal names nothing instead of drawing forever.
        Model.DecorationsManager.GetEditableDecorations().ForEach(d => d.Image = null);
        Model.MaterialsManager.GetEditableMaterials().ForEach(m => m.ThumbnailImage = null);
        foreach (string tag in new[] { "Decoration", "Material" })
        {
            UseGoal use = new UseGoal();
            use.InitFromDictionary(entry("Use", tag, 0.0, 5), true);
            // SetupRandomElements runs on a worker task with a 5000 ms wait, so an endless draw
            // fails the assertion instead of blocking the test.
            Assert.True(Task.Run(use.SetupRandomElements).Wait(5000));
        }
    }

    [Fact]
    public void J25_ScratchCardsOpenFromTheFirstScratchLevelEveryFourHours()
    {
        TestGame.LoadWithApp();
        BonusRewardsManager bonus = Model.BonusRewardsManager;
        PlayerProgress player = Model.PlayerProgress;
        // At level 1 the bonus cannot run, holds no rewards, and the scratch screen refuses to
        // open.
        Assert.False(bonus.CanRun);
        Assert.Equal(0, bonus.GetRewardsCount());
        Assert.False(App.Controller.ScratchToWinController.Show());

        // Level 3 is the first scratch level and its first run offers 3 rewards; at level 4 there
        // is 1 until AddBonusScratchReward(5) makes it 4.
        TestGame.Set(player, "_level", 3);
        Assert.True(bonus.CanRun && bonus.IsFirstRun);
        Assert.Equal(3, bonus.GetRewardsCount());
        TestGame.Set(player, "_level", 4);
        Assert.Equal(1, bonus.GetRewardsCount());
        bonus.AddBonusScratchReward(5);
        Assert.Equal(4, bonus.GetRewardsCount());

        bonus.StartCycle();
        // 14400 seconds is four hours; 14399 allows for a second passing between the calls.
        Assert.InRange(bonus.TimeToNextRun, 14399, 14400);
        bonus.EndCycle();
        // After EndCycle the wait drops to about 15 seconds.
        Assert.InRange(bonus.TimeToNextRun, 15, 16);

        // Epoch seconds are UTC whatever the device's time zone.
        string zone = Environment.GetEnvironmentVariable("TZ");
        // TimeZoneInfo caches the local zone, so the cache is cleared after changing TZ and again
        // after restoring it in the finally.
        Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
        TimeZoneInfo.ClearCachedData();
        try
        {
            // epochTime must match the UTC Unix clock within one second.
            Assert.InRange(TimeHelper.epochTime - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0, -1, 1);
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }

        List<ScratchReward> rewards = bonus.GetRewards().ToList();
        // The grand prize is the same object as the single reward flagged IsGrand; the others are
        // 50 and 500 coins, 1 gift card and 40 SP.
        Assert.Same(bonus.GetGrandPrize(), rewards.Single(r => r.IsGrand));
        Assert.Equal(new[] { 50, 500 }, rewards.Where(r => r.RewardType == ScratchRewardType.Cash).Select(r => r.Amount).OrderBy(a => a));
        Assert.Equal(1, rewards.Single(r => r.RewardType == ScratchRewardType.GiftCards).Amount);
        Assert.Equal(40, rewards.Single(r => r.RewardType == ScratchRewardType.SP).Amount);
    }

    [Fact]
    public void TheGrandPrizeFollowsItsSeedAndFallsBackToCoinsWithoutADesignLeft()
    {
        TestGame.Load();
        // ChooseGrandPrize depends only on its seed: the same 40 seeds give equal ToString results
        // twice, and among them are 1000 coins, 5 gift cards and the Sequin Jacket design.
        List<ScratchReward> prizes = Enumerable.Range(0, 40).Select(ScratchReward.ChooseGrandPrize).ToList();
        Assert.Equal(prizes.Select(p => p.ToString()), Enumerable.Range(0, 40).Select(s => ScratchReward.ChooseGrandPrize(s).ToString()));
        Assert.Contains(prizes, p => p.RewardType == ScratchRewardType.GrandPrizeCash && p.Amount == 1000);
        Assert.Contains(prizes, p => p.RewardType == ScratchRewardType.GrandPrizeGiftCards && p.Amount == 5);
        ScratchReward design = prizes.First(p => p.RewardType == ScratchRewardType.GrandPrizeDesign);
        Assert.Equal("Sequin Jacket", design.Design.Name);

        // Once its design is unlocked, the seed that chose it falls back to 1000 coins.
        design.Design.Unlock();
        ScratchReward fallback = ScratchReward.ChooseGrandPrize(prizes.IndexOf(design));
        Assert.Equal(ScratchRewardType.GrandPrizeCash, fallback.RewardType);
        Assert.Equal(1000, fallback.Amount);

        // Any model of the package can be won, and every unit of the weights can be rolled.
        Package bonusPackage = Model.FashionPackagesManager.GetPackageByName("BonusPackage", false);
        string[] models = { "Wrap Top", "Pencil Skirt" };
        foreach (string name in models)
        {
            // With two more models in BonusPackage, 100 seeds must win each of them.
            bonusPackage.AddClothesModel(Model.ClothesModelManager.GetModelByName(name, false));
        }
        Assert.Equal(models, Enumerable.Range(0, 100).Select(ScratchReward.ChooseGrandPrize)
            .Where(p => p.Design != null).Select(p => p.Design.Name).Distinct().OrderBy(n => Array.IndexOf(models, n)));
        // With cash and design each weighted 1 and gift cards 0, 40 seeds must still produce a
        // design, so a roll can land on every unit of the total weight.
        Model.GameBalance.GrandPrizeCashChance = Model.GameBalance.GrandPrizeDesignChance = 1;
        Model.GameBalance.GrandPrizeGiftCardChance = 0;
        Assert.Contains(Enumerable.Range(0, 40).Select(ScratchReward.ChooseGrandPrize), p => p.RewardType == ScratchRewardType.GrandPrizeDesign);
    }
}
