/*
 * Tests of the boutique: stocking a rack and selling from it, rushing a sale, buying racks, and
 * riding the elevator to buy floors. Each test loads a game through TestGame, then builds the
 * objects a screen would hold (rack view, sale popup, elevator links) as bare components with
 * named fields filled in. It then drives the model and controllers with clicks and engine frames.
 * Production and sale clocks move by subtracting seconds from the stored start times, so a single
 * RunFrame sees the time as passed. Static events a test subscribes to are removed again in a
 * finally block, because they outlive the test.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using Xunit;

public class BoutiqueTests
{
    /// <summary>
    /// AppModel.Instance is read on every use rather than cached, so reads made after J17's reload
    /// go to whatever instance is current then.
    /// </summary>
    private static AppModel Model { get { return AppModel.Instance; } }

    /// <summary>The scene stand-in with a screen on show: a screen asked for is a bare GenericScreen.</summary>
    public class ScreenUI : TestGame.SceneUI, IScreensManager
    {
        /// <summary>
        /// This is the screen made by the latest CreateScreen call, and it is what GetCurrentScreen
        /// hands back.
        /// </summary>
        public GenericScreen Current;

        /// <summary>
        /// These methods use new, so they hide the SceneUI ones rather than override them. Because
        /// the class names IScreensManager again, calls through that interface map to these
        /// methods. A call through a SceneUI-typed reference would still reach the base method.
        /// Each call also records the id in ScreensAsked.
        /// </summary>
        public new GenericScreen CreateScreen(string screenId)
        {
            ScreensAsked.Add(screenId);
            return Current = new GameObject(screenId).AddComponent<GenericScreen>();
        }

        public new GenericScreen GetCurrentScreen() { return Current; }

        /// <summary>
        /// The app is loaded first, then App.UI is replaced, then a StudioScreen is made so that
        /// GetCurrentScreen has a screen from the start.
        /// </summary>
        public static ScreenUI Load()
        {
            TestGame.LoadWithApp();
            ScreenUI ui = new ScreenUI();
            typeof(App).GetProperty("UI").SetValue(null, ui);
            ui.CreateScreen("StudioScreen");
            return ui;
        }
    }

    private static GameObject Child(Component parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>
    /// The renderer already on the object is used, and a MeshRenderer is added only when renderer
    /// is null. Either way it gets a Material built with no shader.
    /// </summary>
    public static T Drawn<T>(T sprite) where T : Component
    {
        (sprite.renderer ?? sprite.gameObject.AddComponent<MeshRenderer>()).sharedMaterial = new Material((Shader)null);
        return sprite;
    }

    private static Button NewButton()
    {
        return new GameObject("button").AddComponent<Button>();
    }

    // What the boutique scene holds for a sale: the wizard prefab in ResourceHolder and a rack view.
    private static RackView SetUpRack()
    {
        // This builds the prefab tree the sale wizard is given. The SaleWizard prefab holds a
        // ClothProductionView with a progress bar sprite, a RewardBox with coin and sp button
        // prefabs, and a SaleProcess. The SaleProcess has a particle emitter, a drawn pile sprite,
        // a stack panel, a time label and a timer panel. The wizard's gameObject is what the field
        // receives.
        TestGame.Set(ResourceHolder.Instance, "_saleWizardPrefab", TestGame.Prefab<SaleWizard>(
            "_clothProductionViewPrefab", TestGame.Prefab<ClothProductionView>("_progressBar", new GameObject("bar").AddComponent<exSprite>()),
            "_rewardBoxPrefab", TestGame.Prefab<RewardBox>("_coinPrefab", TestGame.Prefab<Button>(), "_spPrefab", TestGame.Prefab<Button>()),
            "_saleProcessPrefab", TestGame.Prefab<SaleProcess>("_coinEmitter", new GameObject("coins").AddComponent<ParticleSystem>(),
                "_pileItemPrefab", Drawn(TestGame.Prefab<exSprite>()), "_stackPanel", new GameObject("stack"),
                "_timeLabel", new GameObject("time").AddComponent<exSpriteFont>(), "_timerPanel", new GameObject("timer"))).gameObject);
        GameObject rack = new GameObject("rack");
        // The button, the cloth sprite and the sale pivot are children of one rack object, so
        // later lookups such as GetComponentInChildren under saleViewPivot find what the wizard
        // puts there. The highlight, lock and price signs are loose objects.
        return TestGame.Create<RackView>("_button", Child(rack.transform, "button").AddComponent<Button>(),
            "_cloth", Drawn(Child(rack.transform, "cloth").AddComponent<CustomSprite>()), "_saleViewPivot", Child(rack.transform, "pivot").transform,
            "_highlight", new GameObject("highlight"), "_lockSign", new GameObject("lock"), "_priceSign", new GameObject("price"));
    }

    private static SalePopup NewSalePanel()
    {
        return TestGame.Create<SalePopup>("_cancelButton", NewButton(), "_clearRackButton", NewButton(), "_rushSaleButton", NewButton());
    }

    /// <summary>
    /// Both the design's image and its pile image point at one resource image.
    /// </summary>
    private static DesignedClothesItem Design()
    {
        DesignedClothesItem design = TestGame.Design("For sale");
        design.Image = design.PileImage = new GenericImage("boutique-saleprocess-clothing", GenericImage.ImageSource.Resource);
        return design;
    }

    /// <summary>
    /// The full sale: pick a production level and pay for it, let production finish, collect the
    /// reward coin, sell the piles over time, and find no design to sell once the portfolio is
    /// empty.
    /// </summary>
    [Fact]
    public void J15_StockingARackSpendsCoinsAndTheSalePaysCoinsAndXpPileByPile()
    {
        ScreenUI.Load();
        PlayerProgress player = Model.PlayerProgress;
        Model.Tutorial.Skip();
        ClothesRack rack = Model.Boutique.currentFloor.clothesRacks[0];
        RackView view = SetUpRack();
        DesignedClothesItem design = Design();
        SaleProcessModel started = null;
        Model.Boutique.SaleProcessStarted += s => started = s;
        SaleWizard.Create(rack, view, NewSalePanel());
        // The wizard opens a layered list on the controller. Its first additional item carries the
        // ProductionLevel, and selecting the design with that level starts production and fires
        // SaleProcessStarted.
        LayeredList list = App.Controller.currentLayeredList;
        ProductionLevel level = (ProductionLevel)list.AdditionalItems[0].Item;
        list.OnSelectedItemInLayeredListDelegate(design, level);
        // The game starts with 1000 coins, and the production cost is taken as soon as production
        // starts.
        Assert.Equal(1000 - level.ProductionCost, player.Cash);
        Assert.Same(rack.SaleProcess, started);
        Assert.Same(design, started.designedClothesItem);

        // Moving the start time back by one ProductionTime makes production due, so the next frame
        // sets the state to ProductionFinished.
        started.productionStartTime -= level.ProductionTime;
        EngineLoop.RunFrame();
        Assert.Equal(SaleProcessState.ProductionFinished, started.state);
        // Clicking the rack once production is finished starts selling and dresses the view.
        TestGame.Click(TestGame.Get<Button>(view, "_button"));
        Assert.Equal(SaleProcessState.Selling, started.state);
        Assert.True(view.IsDressed);
        int cash = player.Cash;
        // The reward box appears under the sale pivot. Its coin button is the one whose Tag is
        // RewardType.Coin, and clicking it pays 10 coins.
        TestGame.Click(view.saleViewPivot.GetComponentInChildren<RewardBox>().GetComponentsInChildren<Button>().First(b => RewardType.Coin.Equals(b.Tag)));
        Assert.Equal(cash + 10, player.Cash);

        // Half the sale time leaves ceil(4.5) = 5 of 9 piles; the rest sell at the end and free the rack.
        started.saleStartTime -= level.SalesTime / 2;
        EngineLoop.RunFrame();
        // Nine piles minus the five left means four have sold. The 8 XP then, and 18 XP after all
        // nine, fit 2 XP per pile.
        Assert.Equal(cash + 10 + 4 * level.SalesPrice, player.Cash);
        Assert.Equal(8, player.Experience);
        // A further full SalesTime puts the sale past its end, so the five remaining piles pay,
        // the rack's SaleProcess is cleared and the view is undressed.
        started.saleStartTime -= level.SalesTime;
        EngineLoop.RunFrame();
        Assert.Equal(cash + 10 + 9 * level.SalesPrice, player.Cash);
        Assert.Equal(18, player.Experience);
        Assert.Null(rack.SaleProcess);
        Assert.False(view.IsDressed);

        // With the design gone from the portfolio, the wizard shows the "No Designs" popup and
        // starts no sale.
        Model.PortfolioManager.RemoveItem(design);
        SaleWizard.Create(rack, view, NewSalePanel());
        Assert.Equal("No Designs", BasicPopup.CurrentPopup.Title);
        Assert.Null(rack.SaleProcess);
    }

    /// <summary>
    /// A rushed sale: it fails for lack of gift cards, then succeeds for one card and finishes ten
    /// seconds after the rush.
    /// </summary>
    [Fact]
    public void J16_RushingASaleSpendsGiftCardsAndSellsTheRestInTenSeconds()
    {
        TestGame.LoadWithApp();
        PlayerProgress player = Model.PlayerProgress;
        ClothesRack rack = Model.Boutique.currentFloor.clothesRacks[0];
        ProductionLevel level = Model.ProductionLevelsManager.GetActiveProductionLevels(1)[0];
        // The sale is placed straight into the Selling state, starting now, which skips
        // production.
        rack.SaleProcess = new SaleProcessModel
        {
            designedClothesItem = Design(), productionLevel = level,
            state = SaleProcessState.Selling, saleStartTime = TimeHelper.epochTime
        };
        RackView view = SetUpRack();
        SalePopup panel = NewSalePanel();
        SaleWizard.Create(rack, view, panel);
        // Clicking a rack that is selling opens the sale panel instead of starting a new sale.
        TestGame.Click(TestGame.Get<Button>(view, "_button"));
        Assert.True(panel.gameObject.activeSelf);

        TestGame.Set(player, "_giftCards", 0);
        TestGame.Click(TestGame.Get<Button>(panel, "_rushSaleButton"));
        Assert.Equal("No enough Gift Cards", BasicPopup.CurrentPopup.Title);
        BasicPopup.CurrentPopup.Close();
        Assert.False(rack.SaleProcess.isSaleRushed);

        TestGame.Set(player, "_giftCards", 2);
        // The rush needs an OK press to confirm. Going from 2 cards to 1 shows that a rush costs
        // one card.
        TestGame.Click(TestGame.Get<Button>(panel, "_rushSaleButton"));
        TestGame.PressOk();
        Assert.Equal(1, player.GiftCards);
        Assert.True(rack.SaleProcess.isSaleRushed);
        int cash = player.Cash;
        // The rushed sale ends 10 seconds after rushSaleStartTime, so one frame pays all nine
        // piles and frees the rack.
        rack.SaleProcess.rushSaleStartTime -= 10;
        EngineLoop.RunFrame();
        Assert.Equal(cash + 9 * level.SalesPrice, player.Cash);
        Assert.Null(rack.SaleProcess);
    }

    [Fact]
    public void J17_ARackIsBoughtWithCoinsFromItsLevelAndStaysBought()
    {
        TestGame.LoadWithApp();
        PlayerProgress player = Model.PlayerProgress;
        ReadOnlyCollection<ClothesRack> racks = Model.Boutique.currentFloor.clothesRacks;
        // At the start one rack is usable. The rack at index 2 stays locked until level 2.
        Assert.Equal(1, Model.Boutique.GetClothesRacksAvailable());
        Assert.False(racks[2].Unlocked);
        TestGame.Set(player, "_level", 2);
        Assert.True(racks[2].Unlocked);

        // As BoutiqueScreen.OnPurchaseConfirmed pays for it; a rack on a floor not bought doesn't count.
        Assert.True(player.SpendCash(racks[1].PurchaseCost));
        racks[1].Purchased = true;
        Model.Boutique.boutiqueFloors[1].clothesRacks[1].Purchased = true;
        // 900 left from 1000 shows that the rack at index 1 cost 100.
        Assert.Equal(900, player.Cash);
        Assert.Equal(2, Model.Boutique.GetClothesRacksAvailable());
        // A failed SpendCash leaves cash at 900, so four times the next rack's price is above 900.
        Assert.False(player.SpendCash(racks[2].PurchaseCost * 4));
        Assert.Equal(900, player.Cash);

        // After serializing and reloading from the saved data, the rack's Purchased flag and the
        // cash both come back.
        Model.Serialize();
        TestGame.Load(freshData: false);
        Assert.True(Model.Boutique.currentFloor.clothesRacks[1].Purchased);
        Assert.Equal(900, Model.PlayerProgress.Cash);
    }

    [Fact]
    public void J18_TheElevatorRidesUpAndTheFloorIsBoughtWithGiftCardsOrCoins()
    {
        TestGame.LoadWithApp();
        PlayerProgress player = Model.PlayerProgress;
        Boutique boutique = Model.Boutique;
        // Floor 1 is the only floor tied to level 2.
        Assert.Equal(1, boutique.GetBoutiqueFloorsByLevel(2).Single().FloorNumber);
        int floorShown = -1;
        // All three static elevator events get a handler for the length of the test. Only
        // FloorChanged records anything.
        Action<int> none = n => { };
        Action<int, int> changed = (from, to) => floorShown = to;
        Elevator.FloorChange += none;
        Elevator.FloorChanged += changed;
        Elevator.DoorOpened += none;
        try
        {
            // There are nine links: the first two get box colliders, and the third gets a sprite
            // font. Every link without a collider, the font one included, then gets an exSprite.
            GameObject[] links = Enumerable.Range(0, 9).Select(i => new GameObject("link" + i)).ToArray();
            links[0].AddComponent<BoxCollider>();
            links[1].AddComponent<BoxCollider>();
            links[2].AddComponent<exSpriteFont>();
            Array.ForEach(links, l => { if (l.collider == null) l.AddComponent<exSprite>(); });
            // A screen whose rectangle is fractional: the bars' last step lands off the target by rounding.
            MainCamera.Instance.camera.orthographicSize = 333.3f;
            Elevator elevator = TestGame.Create<Elevator>("links", links, "_upButton", NewButton(), "_downButton", NewButton(),
                "_floorForSale", NewButton());
            Button forSale = TestGame.Get<Button>(elevator, "_floorForSale");
            // One frame runs before any click.
            EngineLoop.RunFrame();
            TestGame.Click(TestGame.Get<Button>(elevator, "_upButton"));
            BasicPopup before = BasicPopup.CurrentPopup;
            TestGame.Click(forSale);
            // While the elevator is moving, clicking the floor for sale opens no new popup, so the
            // same popup remains current.
            Assert.Same(before, BasicPopup.CurrentPopup);
            // Frames of 0.1 s run until the ride ends, for up to 100 frames (10 s). The ride must
            // end on floor 1, and FloorChanged must report 1.
            for (int i = 0; i < 100 && elevator.IsAnimationPlaying; i++)
            {
                EngineLoop.RunFrame(0.1f);
            }
            Assert.False(elevator.IsAnimationPlaying);
            Assert.Equal(1, boutique.currentFloorNumber);
            Assert.Equal(1, floorShown);

            // Below its level the floor sells only for gift cards, confirmed twice: one is too few.
            TestGame.Click(forSale);
            Assert.Equal("Locked Floor", BasicPopup.CurrentPopup.Title);
            TestGame.PressOk();
            TestGame.PressOk();
            // Two OK presses lead to the gift card check, and the player's one card is too few.
            Assert.Equal("No enough Gift Cards", BasicPopup.CurrentPopup.Title);
            BasicPopup.CurrentPopup.Close();
            Assert.False(boutique.currentFloor.Purchased);

            // From its level it sells for coins too (the popup's third button).
            TestGame.Set(player, "_level", 2);
            TestGame.Click(forSale);
            TestGame.PressOk("_thirdAction");
            // Cash falling from 1000 to 0 puts this floor's coin price at 1000. After buying, the
            // floor is both purchased and unlocked.
            Assert.Equal(0, player.Cash);
            Assert.True(boutique.currentFloor.Purchased && boutique.currentFloor.Unlocked);

            // The premium floor sells for gift cards only.
            boutique.currentFloorNumber = 4;
            // 19 cards added to the one held make exactly the 20 asked, leaving none.
            player.AddGiftCards(19);
            TestGame.Click(forSale);
            Assert.Equal("Do you want to buy a new boutique floor for 20 Gift Cards?", BasicPopup.CurrentPopup.Message);
            TestGame.PressOk();
            Assert.Equal(0, player.GiftCards);
            Assert.True(boutique.currentFloor.Purchased);
        }
        finally
        {
            Elevator.FloorChange -= none;
            Elevator.FloorChanged -= changed;
            Elevator.DoorOpened -= none;
        }
    }
}
