/*
 * Tests of clients and their requests: the notepad list, meeting clients for coins or gift cards,
 * answering requests and the rewards that follow, extra and commission requests, taste-discovery
 * prizes, the refresh of requests, Anna's tips, and saving. Tests that rely on random picks set
 * Random.seed = 1 before loading, so the picks repeat. A request is answered by starting the
 * design wizard on it, completing a design with Finish, then calling ClientRequestSystem.UserDone.
 * That call completes the request only if a design was made, and sets its rewards. Reveal then
 * marks the matched tastes as the result screen would. SavedRequests flattens every request into
 * text, so that a state before a save and after a reload can be compared whole.
 */
using System.Collections.Generic;
using System.Linq;
using Fashion;
using UnityEngine;
using Xunit;

public class ClientTests
{
    /// <summary>
    /// First throws if no client has this identifier, so a misspelt id fails the test at once.
    /// </summary>
    private static Client Client(string id)
    {
        return AppModel.Instance.ClientsManager.GetClients().First(c => c.Identifier == id);
    }

    // The rest of the J6 flow once the wizard is started: the model picked from its list (a
    // commission comes with its model), a material per layer, the renders DesignScreen saves, Finish.
    private static DesignedClothesItem Finish(ClientRequest request, string model, params string[] materials)
    {
        DesignWizard wizard = (DesignWizard)App.Controller.DesignWizard;
        if (model != null)
        {
            TestGame.Get<LayeredList>(wizard, "_currentLayeredList").OnSelectedItemInLayeredListDelegate(
                AppModel.Instance.ClothesModelManager.GetModelByName(model));
        }
        // Materials go to layers by position: materials[0] to layer 0, and so on.
        for (int i = 0; i < materials.Length; i++)
        {
            wizard.SetMaterialForLayer(i, AppModel.Instance.MaterialsManager.GetMaterialByName(materials[i]));
        }
        // One 8×8 texture stands in for the final, preview and pile renders alike.
        Texture2D render = new Texture2D(8, 8);
        wizard.SetFinalImage(render);
        wizard.SetPreviewImage(render);
        wizard.SetPileImage(render);
        // The design is named after the client. For example, Brooke's design would be "For
        // Brooke".
        wizard.Finish("For " + request.RequestingClient.Name);
        return request.GetCurrentDesign();
    }

    // What RequestResolutionScreen.FillForm does with the tastes the design newly matched.
    private static IEnumerable<string> Reveal(ClientRequest request)
    {
        // Reveal is not an iterator, so the loop runs when Reveal is called, and only the final
        // Select is deferred. J12 relies on this, since it discards the result but needs the
        // tastes marked.
        List<ClientTaste> tastes = AppModel.Instance.ClientRequestSystem.GetNewTastesMatched(request);
        foreach (ClientTaste taste in tastes)
        {
            taste.Revealed = true;
            AppModel.Instance.ClientsManager.ClientTasteRevealed(request.RequestingClient, taste);
        }
        return tastes.Select(t => t.TasteTrait.Name);
    }

    /// <summary>
    /// The order is XP first, then coins, which is how every Rewards assertion reads.
    /// </summary>
    private static int[] Rewards(ClientRequest request)
    {
        return new[] { request.XPReward, request.CashReward };
    }

    /// <summary>
    /// Each request across all clients becomes one line of space-joined fields. A "-" marks a
    /// missing design, missing traits, or a request that is not a commission. A field left
    /// unrestored by the reload changes the text.
    /// </summary>
    private static string SavedRequests()
    {
        return string.Join("\n", AppModel.Instance.ClientsManager.GetClients().SelectMany(c => c.GetRequests()).Select(r =>
        {
            CommissionClientRequest commission = r as CommissionClientRequest;
            return string.Join(" ", r.RequestType, r.Completed, r.XPReward, r.CashReward, r.TipText,
                r.GetCurrentDesign() == null ? "-" : r.GetCurrentDesign().Guid,
                r.GetDesignTraits() == null ? "-" : string.Join(",", r.GetDesignTraits().Select(t => t.Name)),
                commission == null ? "-" : commission.PaidFor + " " + commission.SpecificDesign.Name);
        }));
    }

    [Fact]
    public void J7_TheNotepadListsTheClientsAndMeetsTheFreeOnes()
    {
        TestGame.Load();
        ClientsManager clients = AppModel.Instance.ClientsManager;
        Client brooke = Client("client_brooke_01"), mia = Client("client_mia_01"), zoe = Client("client_zoe_01");
        // After the sort, Brooke is met again and Mia is not, so building the notepad list meets
        // Brooke.
        brooke.Met = false;

        Assert.Equal(new[] { brooke, mia, zoe }, clients.GetClientsSortedForNotepad());
        Assert.True(brooke.Met);
        Assert.False(mia.Met);
        // This is the order of Brooke's tastes that later tests index into: 0 is Dress, 1 is Pink,
        // 2 is Floral.
        Assert.Equal(new[] { "Dress", "Pink", "Floral" }, brooke.GetTastes().Select(t => t.TasteTrait.Name));
        Assert.All(brooke.GetTastes(), t => Assert.False(t.Revealed || t.TipPurchased));
        // Mia is not met yet and Zoe, met or not, is away: only Brooke has work.
        zoe.Met = true;
        Assert.Equal(new[] { brooke }, clients.GetActiveMetClients());

        // A client file without an introduction line gets the fixed one.
        DialogueManager dialogues = AppModel.Instance.DialogueManager;
        // Nulling Zoe's intro forces the fixed introduction.
        dialogues.GetDialogues().First(d => d.ClientName == zoe.Identifier)._clientIntro = null;
        Assert.StartsWith("Hi! I'm a character", dialogues.GetClientIntroduction(zoe));
    }

    [Fact]
    public void J8_MeetingAClientSpendsCoinsOrGiftCardsAndGivesAFirstRequest()
    {
        TestGame.LoadWithApp();
        PlayerProgress progress = AppModel.Instance.PlayerProgress;
        ClientsManager clients = AppModel.Instance.ClientsManager;
        MarketController market = App.Controller.MarketController;
        Client mia = Client("client_mia_01"), zoe = Client("client_zoe_01");
        int met = 0, metForCards = 0;
        clients.OnMeetClient += () => met++;
        clients.OnMeetClientForGC += () => metForCards++;

        // 1000 minus 600 leaves 400, short of the 500 Mia costs. The failed purchase shows a popup
        // and leaves the cash alone.
        progress.SpendCash(600);
        Assert.False(market.TryPurchaseClientMet(mia));
        Assert.Equal("Not enough Coins", BasicPopup.CurrentPopup.Title);
        Assert.Contains("It costs 500 coins", BasicPopup.CurrentPopup.Message);
        Assert.Equal(400, progress.Cash);
        Assert.False(mia.Met);

        // Adding 600 gives 1000 again, and meeting Mia takes 500.
        progress.AddCash(600);
        Assert.True(market.TryPurchaseClientMet(mia));
        Assert.Equal(500, progress.Cash);
        Assert.True(mia.Met && mia.Active);
        // Meeting a client gives her exactly one request, and the manager lists it too.
        ClientRequest first = Assert.Single(mia.GetRequests());
        Assert.Contains(clients.GetRequests(), r => r == first);
        // OnMeetClient counts every meeting, while OnMeetClientForGC counts only those paid with
        // gift cards.
        Assert.Equal(new[] { 1, 0 }, new[] { met, metForCards });

        // Below Zoe's level she costs 5 gift cards instead of coins.
        Assert.False(market.TryPurchaseClientMet(zoe));
        Assert.Equal("No enough Gift Cards", BasicPopup.CurrentPopup.Title);
        // With the four cards added, the player holds exactly the 5 Zoe costs. Cash stays at 500
        // because no coins are spent.
        progress.AddGiftCards(4);
        Assert.True(market.TryPurchaseClientMet(zoe));
        Assert.Equal(new[] { 500, 0 }, new[] { progress.Cash, progress.GiftCards });
        Assert.True(zoe.Met && zoe.Active);
        Assert.Single(zoe.GetRequests());
        Assert.Equal(new[] { 2, 1 }, new[] { met, metForCards });
    }

    [Fact]
    public void J9_AnsweringARequestCompletesItRevealsTastesAndPaysTheBonus()
    {
        Random.seed = 1;
        TestGame.LoadWithApp();
        PlayerProgress progress = AppModel.Instance.PlayerProgress;
        ClientRequestSystem system = AppModel.Instance.ClientRequestSystem;
        Client brooke = Client("client_brooke_01");
        ClientRequest request = brooke.GetRequests()[0], unanswered = brooke.GetRequests()[1];
        ClientRequest completed = null;
        system.onClientRequestCompleted += r => completed = r;

        // Starting the wizard on a request marks it InProgress.
        App.Controller.DesignWizard.Start_ChooseClothesModel(request);
        Assert.True(request.InProgress);
        DesignedClothesItem design = Finish(request, "Classic Shift Dress", "Pink Silk", "Pink Silk");
        Assert.Contains(AppModel.Instance.PortfolioManager.GetItems(), d => d == design);
        system.UserDone();
        Assert.True(request.Completed);
        Assert.Same(request, completed);
        // Dress and Pink matched, both new: x(1 + 20% + 2 x 10%) gives 28 XP, cut to 25, and 70 coins.
        Assert.Equal(new[] { 25, 70 }, Rewards(request));
        // Only the newly matched Dress and Pink are revealed, and Floral stays hidden.
        Assert.Equal(new[] { "Dress", "Pink" }, Reveal(request));
        Assert.Equal(new[] { true, true, false }, brooke.GetTastes().Select(t => t.Revealed));
        progress.AddExperience(request.XPReward);
        progress.AddCash(request.CashReward);
        // The rewards are added by hand here: 0 + 25 XP and 1000 + 70 coins.
        Assert.Equal(new[] { 25, 1070 }, new[] { progress.Experience, progress.Cash });

        // The panel's blurb starts with the client's own request intro; an ending keyed by a trait
        // and "Always" is the one said when the request has that trait.
        Dialogue lines = AppModel.Instance.DialogueManager.GetDialogues().First(d => d.ClientName == brooke.Identifier);
        Assert.Equal(new[] { "I need a new" }, lines._lineIntros);
        lines._lineEndings["DressAlways"] = new List<string> { "for the opera." };
        ClientRequest dress = new ClientRequest { RequestingClient = brooke };
        dress.SetDesignTraits(new List<Trait> { AppModel.Instance.TraitsManager.GetTraitByName("Dress") });
        Assert.Equal("I need a new dress for the opera.", AppModel.Instance.DialogueManager.CreateBlurb(brooke, dress));

        // Nothing designed: the request stays open at its rewards.
        App.Controller.DesignWizard.Start_ChooseClothesModel(unanswered);
        system.UserDone();
        Assert.False(unanswered.Completed);
        // 20 XP and 50 coins are the level-1 base rewards that the bonuses multiply.
        Assert.Equal(new[] { 20, 50 }, Rewards(unanswered));
    }

    [Fact]
    public void OnlyTastesNotYetRevealedEarnTheDiscoveryBonus()
    {
        Random.seed = 1;
        TestGame.LoadWithApp();
        ClientRequestSystem system = AppModel.Instance.ClientRequestSystem;
        Client brooke = Client("client_brooke_01");
        ClientRequest known = brooke.GetRequests()[0], none = brooke.GetRequests()[1];
        // Pink, Brooke's second taste, is revealed beforehand, so only Dress counts as new.
        brooke.GetTastes()[1].Revealed = true;

        App.Controller.DesignWizard.Start_ChooseClothesModel(known);
        Finish(known, "Classic Shift Dress", "Pink Silk", "Pink Silk");
        system.UserDone();
        // One new taste gives a ×(1 + 20% + 10%) multiplier. That makes 26 XP, cut to 25, and 65
        // coins, against J9's 28 XP and 70 coins with two new tastes.
        Assert.Equal(new[] { 25, 65 }, Rewards(known));
        Assert.Equal(new[] { "Dress" }, Reveal(known));

        App.Controller.DesignWizard.Start_ChooseClothesModel(none);
        // A tee in denim matches none of Brooke's tastes. The request still completes, but at its
        // base rewards.
        Finish(none, "Basic Tee", "Blue Denim");
        system.UserDone();
        Assert.True(none.Completed);
        Assert.Equal(new[] { 20, 50 }, Rewards(none));
    }

    [Fact]
    public void J10_AnExtraRequestCostsGiftCards()
    {
        Random.seed = 1;
        TestGame.LoadWithApp();
        PlayerProgress progress = AppModel.Instance.PlayerProgress;
        ClientsManager clients = AppModel.Instance.ClientsManager;
        MarketController market = App.Controller.MarketController;
        int cost = AppModel.Instance.GameBalance.PremiumRequestCost;
        Client brooke = Client("client_brooke_01");
        int purchased = 0;
        clients.OnRequestPurchased += () => purchased++;

        // Without enough cards nothing is bought, the result is null, and Brooke keeps her 3
        // requests.
        Assert.Null(market.PurchaseRequestWithGiftCards(cost, brooke));
        Assert.Equal("No enough Gift Cards", BasicPopup.CurrentPopup.Title);
        Assert.Equal(3, brooke.GetRequests().Count);

        progress.AddGiftCards(1);
        ClientRequest extra = market.PurchaseRequestWithGiftCards(cost, brooke);
        // The balance ending at 0 means the extra request took every card held, both the starting
        // ones and the one added.
        Assert.Equal(0, progress.GiftCards);
        // The bought request goes last in Brooke's list and into the manager's list as well.
        Assert.Same(extra, brooke.GetRequests()[3]);
        Assert.Contains(clients.GetRequests(), r => r == extra);
        Assert.Equal(1, purchased);
        Assert.False(extra.Completed);

        // The designs asked for keep at most one model per primary trait for each 4 unlocked, and
        // at least one: a shift dress stays, and a lone swimsuit is kept.
        ClientRequestSystem system = AppModel.Instance.ClientRequestSystem;
        for (int i = 0; i < 10; i++)
        {
            TestGame.Send(system, "refreshRandomDesigns");
            Assert.Contains(system.DesignPossibilities, m => m.GetPrimaryTrait().Name == "Dress");
        }
        foreach (ClothesModel model in AppModel.Instance.ClothesModelManager.GetUnlockedClothesModels().Where(m => m.Name != "Striped Swimsuit"))
        {
            model.Unlocked = false;
        }
        // With only the swimsuit unlocked and the possibilities emptied, getRandomDesign must give
        // the swimsuit.
        system.DesignPossibilities.Clear();
        Assert.Equal("Striped Swimsuit", system.getRandomDesign().Name);
    }

    [Fact]
    public void J11_ACommissionAsksForAPremiumDesignAndIsPaidForWithGiftCards()
    {
        Random.seed = 1;
        TestGame.SceneUI ui = TestGame.LoadWithApp();
        PlayerProgress progress = AppModel.Instance.PlayerProgress;
        ClientsManager clients = AppModel.Instance.ClientsManager;
        MarketController market = App.Controller.MarketController;
        int cost = AppModel.Instance.GameBalance.CommissionCost;
        // At level 2 a refresh deals one commission, for the Evening Gown, which is not yet
        // active. It pays 50 XP and 150 coins.
        TestGame.Set(progress, "_level", 2);

        clients.RefreshNewClientRequests();
        CommissionClientRequest unpaid = Assert.Single(clients.GetRequests().OfType<CommissionClientRequest>());
        Assert.Equal("Evening Gown", unpaid.SpecificDesign.Name);
        Assert.False(unpaid.SpecificDesign.Active);
        Assert.Equal(new[] { 50, 150 }, Rewards(unpaid));
        // A second refresh replaces the unpaid commission with a new one and removes the old one
        // from its client.
        clients.RefreshNewClientRequests();
        CommissionClientRequest commission = Assert.Single(clients.GetRequests().OfType<CommissionClientRequest>());
        Assert.NotSame(unpaid, commission);
        Assert.DoesNotContain(unpaid.RequestingClient.GetRequests(), r => r == unpaid);
        // The left panel asked for one request shows the commission alone.
        Assert.Same(commission, Assert.Single(clients.GetRequestsForStudioScreenLeftPanel(1)));
        // Each new commission rolls its own ending from the client's lines.
        Client asking = commission.RequestingClient;
        // Three endings are added for this client. Twenty blurbs that are not all equal show that
        // the ending is rolled again for each new commission.
        AppModel.Instance.DialogueManager.GetDialogues().First(d => d.ClientName == asking.Identifier)._commissionOutro.AddRange(new[] { "first.", "second.", "third." });
        Assert.True(Enumerable.Range(0, 20).Select(i => AppModel.Instance.DialogueManager.CreateBlurb(asking,
            new CommissionClientRequest { RequestingClient = asking, SpecificDesign = commission.SpecificDesign })).Distinct().Count() > 1);

        // As StudioScreen accepts it: gift cards, PaidFor, then the wizard on the commission's model.
        Assert.False(market.PurchaseWithGiftCards(cost));
        Assert.Equal("No enough Gift Cards", BasicPopup.CurrentPopup.Title);
        progress.AddGiftCards(2);
        Assert.True(market.PurchaseWithGiftCards(cost));
        commission.PaidFor = true;
        App.Controller.DesignWizard.Start_ChooseClothesModel(commission);
        Assert.Equal(0, progress.GiftCards);
        Assert.True(commission.InProgress);
        Assert.Same(commission.SpecificDesign, App.Controller.DesignWizard.GetCurrentClothesModel());
        Assert.Equal("DesignScreen", ui.ScreensAsked.Last());
        // Once the commission is paid and in progress, a refresh keeps the same commission.
        clients.RefreshNewClientRequests();
        Assert.Same(commission, Assert.Single(clients.GetRequests().OfType<CommissionClientRequest>()));

        int premium = 0;
        AppModel.Instance.ClientRequestSystem.onPremiumClientRequestCompleted += () => premium++;
        // No model is passed, since the commission already fixes it; only the two layers'
        // materials are set.
        Finish(commission, null, "Pink Silk", "Pink Silk");
        AppModel.Instance.ClientRequestSystem.UserDone();
        Assert.True(commission.Completed);
        // The premium event fires once, when the commission completes.
        Assert.Equal(1, premium);
    }

    [Fact]
    public void J12_DiscoveringEveryTastePaysTheClientsFinalPrize()
    {
        Random.seed = 1;
        TestGame.LoadWithApp();
        PlayerProgress progress = AppModel.Instance.PlayerProgress;
        Client brooke = Client("client_brooke_01"), mia = Client("client_mia_01");
        ClientRequest request = brooke.GetRequests()[0];

        App.Controller.DesignWizard.Start_ChooseClothesModel(request);
        // The Floral Cotton third layer is what matches the third taste.
        Finish(request, "Classic Shift Dress", "Pink Silk", "Floral Cotton");
        AppModel.Instance.ClientRequestSystem.UserDone();
        // Three tastes matched, all new: x(1 + 30% + 3 x 10%) gives 32 XP, cut to 30.
        Assert.Equal(30, request.XPReward);
        // All three tastes are matched but none is revealed yet, so IsAllTastesMatched is still
        // false. It follows the Revealed flags, as Mia's part below shows.
        Assert.False(brooke.IsAllTastesMatched());
        Reveal(request);
        Assert.True(brooke.IsAllTastesMatched());
        // Brooke's prize is coins, paid with the request's rewards as AllTastesDiscoveredScreen does.
        Assert.Null(brooke.FinalRewardDesign);
        progress.AddExperience(request.XPReward);
        progress.AddCash(request.CashReward + brooke.FinalRewardCash);
        // The 1500 is the 1000 starting coins plus Brooke's 500-coin final prize.
        Assert.Equal(new[] { 30, 1500 + request.CashReward }, new[] { progress.Experience, progress.Cash });

        // Mia's prize is the premium Evening Gown, unlocked for free.
        mia.GetTastes()[0].Revealed = mia.GetTastes()[1].Revealed = true;
        Assert.False(mia.IsAllTastesMatched());
        mia.GetTastes()[2].Revealed = true;
        Assert.True(mia.IsAllTastesMatched());
        Assert.False(mia.FinalRewardDesign.Active);
        // The final-reward design goes from inactive to one of the active clothes models.
        mia.FinalRewardDesign.UnlockAndActivate(false);
        Assert.Contains(mia.FinalRewardDesign, AppModel.Instance.ClothesModelManager.GetActiveClothesModels());
    }

    [Fact]
    public void J13_RefreshDealsRequestsWithinTheLimitsUnlocksClientsAndSendsThemAway()
    {
        Random.seed = 1;
        // Only the model is loaded here, without the app.
        TestGame.Load();
        PlayerProgress progress = AppModel.Instance.PlayerProgress;
        ClientsManager clients = AppModel.Instance.ClientsManager;
        Client brooke = Client("client_brooke_01"), mia = Client("client_mia_01"), zoe = Client("client_zoe_01");
        // At start only Brooke is met: 3 requests, her cap, under the 4 allowed in all.
        Assert.Equal(3, clients.GetRequests().Count);
        clients.MeetClient(mia);
        ClientRequest done = brooke.GetRequests()[0], selling = brooke.GetRequests()[1];
        // The done request is completed. The selling request is completed but still in progress.
        done.Completed = selling.Completed = selling.InProgress = true;

        // The refresh drops completed requests that are not in progress, keeps the one in
        // progress, and fills up to MaxRequests. Afterwards the manager's list holds exactly the
        // requests of all clients.
        clients.RefreshNewClientRequests();
        Assert.DoesNotContain(clients.GetRequests(), r => r == done);
        Assert.DoesNotContain(brooke.GetRequests(), r => r == done);
        Assert.Contains(brooke.GetRequests(), r => r == selling);
        Assert.Equal(AppModel.Instance.ClientRequestSystem.MaxRequests, clients.GetRequests().Count);
        Assert.True(new HashSet<ClientRequest>(clients.GetRequests()).SetEquals(clients.GetClients().SelectMany(c => c.GetRequests())));

        TestGame.Set(progress, "_level", 2);
        // Reaching level 2 unlocks one client, Zoe, who is active but not met.
        Assert.Equal(1, clients.LockAndUnlockClients());
        Assert.True(zoe.Active && !zoe.Met);
        clients.MeetClient(zoe);
        clients.RefreshNewClientRequests();
        // At level 2 every plain request pays 25 XP. Commissions are left out of the check.
        Assert.All(clients.GetRequests().Where(r => !(r is CommissionClientRequest)), r => Assert.Equal(25, r.XPReward));

        // Zoe leaves at level 5 once all her tastes are known; her requests end with her.
        Client gone = null;
        clients.ClientWentToVacation += c => gone = c;
        foreach (ClientTaste taste in zoe.GetTastes())
        {
            taste.Revealed = true;
        }
        TestGame.Set(progress, "_level", 5);
        // No client is unlocked this time, Zoe leaves, and ClientWentToVacation fires with her.
        Assert.Equal(0, clients.LockAndUnlockClients());
        Assert.Same(zoe, gone);
        Assert.False(zoe.Active);
        // Her requests stay, marked completed, until the next refresh empties her list.
        Assert.NotEmpty(zoe.GetRequests());
        Assert.All(zoe.GetRequests(), r => Assert.True(r.Completed));
        clients.RefreshNewClientRequests();
        Assert.Empty(zoe.GetRequests());
    }

    [Fact]
    public void J14_AnnasTipSpendsAGiftCardAndNamesAHiddenTaste()
    {
        Random.seed = 1;
        TestGame.LoadWithApp();
        // The tip view's message label gets a font whose only glyph is the space.
        exSpriteFont message = TestGame.Prefab<exSpriteFont>();
        message.fontInfo = new exBitmapFont { charInfos = { new exBitmapFont.CharInfo { id = ' ', xadvance = 1 } } };
        TestGame.Set(message.gameObject.AddComponent<TipSystemView>(), "_message", message);
        // The ResourceHolder gets the prefab from which the tip view is made.
        TestGame.Create<ResourceHolder>("_annasTipPrefab", message.gameObject);
        TipSystemController tips = App.Controller.TipSystemController;
        Client brooke = Client("client_brooke_01");
        ClientRequest request = brooke.GetRequests()[0], other = brooke.GetRequests()[1];

        tips.ShowTip(request);
        Assert.Equal("Get a tip from Anna?", BasicPopup.CurrentPopup.Title);
        TestGame.PressOk();
        // Confirming the tip spends the player's one gift card.
        Assert.Equal(0, AppModel.Instance.PlayerProgress.GiftCards);
        // The tip marks exactly one taste as TipPurchased without revealing it. The request's tip
        // text names the client and that taste, and the view's label shows the taste as well.
        ClientTaste tipped = Assert.Single(brooke.GetTastes(), t => t.TipPurchased);
        Assert.False(tipped.Revealed);
        Assert.Contains("Brooke", request.TipText);
        Assert.Contains(tipped.TasteTrait.Name, request.TipText);
        Assert.Contains(tipped.TasteTrait.Name, TestGame.Get<exSpriteFont>(TestGame.Get<TipSystemView>(tips, "_tipView"), "_message").text);

        tips.ShowTip(other);
        // With no cards left, a second tip shows the popup, gives the other request no tip text,
        // and marks no further taste.
        Assert.Equal("No enough Gift Cards", BasicPopup.CurrentPopup.Title);
        Assert.Contains("to get a tip", BasicPopup.CurrentPopup.Message);
        Assert.Null(other.TipText);
        Assert.Single(brooke.GetTastes(), t => t.TipPurchased);

        // With every taste known or tipped, Anna has nothing more to sell.
        foreach (ClientTaste taste in brooke.GetTastes())
        {
            taste.Revealed = true;
        }
        // With every taste revealed there is no tip left to sell, and GetTipForClient gives null.
        Assert.False(AppModel.Instance.TipSystemModel.CanGetTipForClient(brooke));
        Assert.Null(AppModel.Instance.TipSystemModel.GetTipForClient(brooke));
    }

    [Fact]
    public void RequestRewardsFollowTheLevelAndRequestsSurviveASave()
    {
        Random.seed = 1;
        TestGame.LoadWithApp();
        ClientsManager clients = AppModel.Instance.ClientsManager;
        Client brooke = Client("client_brooke_01");
        ClientRequest request = brooke.GetRequests()[0];
        Assert.Equal(new[] { 20, 50 }, Rewards(request));
        TestGame.Set(AppModel.Instance.PlayerProgress, "_level", 3);
        clients.RefreshNewClientRequests();
        CommissionClientRequest commission = Assert.Single(clients.GetRequests().OfType<CommissionClientRequest>());
        // The same request's rewards follow the current level: 20 XP and 50 coins at level 1
        // become 40 and 100 at level 3. The commission pays 80 XP and 200 coins.
        Assert.Equal(new[] { 40, 100 }, Rewards(request));
        Assert.Equal(new[] { 80, 200 }, Rewards(commission));

        App.Controller.DesignWizard.Start_ChooseClothesModel(request);
        Finish(request, "Basic Tee", "Blue Denim");
        AppModel.Instance.ClientRequestSystem.UserDone();
        // A tip text and the PaidFor flag are set so the save holds values other than the
        // defaults.
        brooke.GetRequests()[1].TipText = "Word is she loves pink";
        commission.PaidFor = true;
        string before = SavedRequests();

        AppModel.Instance.Serialize();
        TestGame.Load(freshData: false);
        Assert.Equal(before, SavedRequests());
        // No exception was counted by Debug during the save and reload.
        Assert.Equal(0, Debug.ExceptionCount);
    }
}
