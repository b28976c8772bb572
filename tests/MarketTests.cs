/*
 * Tests of the market screen and its purchase flows: the listed categories, premium packs and
 * gift-card packs paid through BillingStore, gift cards converted to coins, designs bought with
 * coins, restoring transactions and the Tapjoy offer wall. A payment succeeds only for a store ID
 * passed to BillingStore.MarkPaid, so each paid flow is tried first unpaid, expecting a refusal,
 * then paid. Confirmation popups are answered with TestGame.PressOk.
 */
using System.Collections.Generic;
using System.Linq;
using Fashion;
using UnityEngine;
using Xunit;

public class MarketTests
{
    /// <summary>
    /// Opens the market list and selects a category as a tap would; the enum value is used as the
    /// index into Categories, so its order must match the list's.
    /// </summary>
    private static LayeredList OpenMarketCategory(MarketController.MarketCategory category)
    {
        App.Controller.MarketController.ShowMarketList();
        LayeredList list = App.Controller.currentLayeredList;
        list.OnSelectedCategoryInLayeredListDelegate(list.Categories[(int)category].Item);
        return list;
    }

    private static string[] Titles(LayeredListCategory category)
    {
        return category.Items.Select(i => i.Title).ToArray();
    }

    [Fact]
    public void J26_MarketListsUnboughtPremiumPacksCoinPacksAndGiftCardPacks()
    {
        TestGame.SceneUI ui = TestGame.LoadWithApp();
        AppModel model = AppModel.Instance;
        App.Controller.MarketController.ShowMarketList();

        Assert.Equal("ListScreen", ui.ScreensAsked.Last());
        Assert.Equal(ListScreenType.Market, App.Controller.GetCurrentListScreenType());
        List<LayeredListCategory> categories = App.Controller.currentLayeredList.Categories;
        // Category 0 holds unbought premium packs, 1 the coin packs priced in gift cards (5 and
        // 10), and 2 the gift-card packs, whose items are -1 for the free offer-wall entry and the
        // currency-pack product IDs 0 and 1.
        Assert.Equal(new[] { "Evening Collection" }, Titles(categories[0]));
        Assert.Equal(new[] { "1250 Coins", "2500 Coins" }, Titles(categories[1]));
        Assert.Equal(new[] { 5, 10 }, categories[1].Items.Select(i => i.Price));
        Assert.Equal(new[] { "Free Gift Cards", "10 Gift Cards", "50 Gift Cards" }, Titles(categories[2]));
        Assert.Equal(new object[] { -1, 0, 1 }, categories[2].Items.Select(i => i.Item));

        model.FashionPackagesManager.PurchasePackage(model.FashionPackagesManager.GetPackageByName("Evening Collection"));
        // Once the only premium pack is bought, none remain to list.
        Assert.Empty(model.FashionPackagesManager.GetPremiumNotPurchasedPackages());

        // Lookups miss for an unused product ID and when a package store ID is sought among
        // currency packs or the reverse, so the two prefixes keep the ID spaces apart.
        Assert.Null(model.CurrencyPacksManager.GetCurrencyPackByProductID(7));
        Assert.Null(model.CurrencyPacksManager.GetCurrencyPackByStoreProductID(Package.StoreIdPrefix + "1"));
        Assert.Null(model.FashionPackagesManager.GetPackagetByStoreProductId(CurrencyPackBase.StoreIdPrefix + "1"));
    }

    [Fact]
    public void J27_PremiumPackIsRefusedUnpaidAndUnlockedOncePaid()
    {
        TestGame.LoadWithApp();
        AppModel model = AppModel.Instance;
        MarketController market = App.Controller.MarketController;
        Package pack = model.FashionPackagesManager.GetPackageByName("Evening Collection");
        ClothesModel gown = model.ClothesModelManager.GetModelByName("Evening Gown");
        int purchased = 0;
        market.ShowPackageListToPurchase(pack, p => purchased++);
        LayeredList list = App.Controller.currentLayeredList;
        Assert.Equal(ListScreenType.PurchasePackage, App.Controller.GetCurrentListScreenType());
        Assert.Equal("ALL THIS FOR JUST $1.99", list.SignboardText);
        Assert.True(list.IsButtonVisible);

        // Unpaid: the bottom button shows a Sorry popup and nothing is unlocked or counted.
        list.OnBottomButtonClickDelegate();
        Assert.Equal("Sorry", BasicPopup.CurrentPopup.Title);
        BasicPopup.CurrentPopup.Close();
        Assert.False(pack.IsPurchased || gown.Active);
        Assert.Equal(0, model.Statistics.TotalIAPs);

        BillingStore.MarkPaid(pack.StoreProductID);
        // While _isPurchasing is set, a click completes nothing even though the pack is paid;
        // clearing it lets the next click go through.
        TestGame.Set(market, "_isPurchasing", true);
        list.OnBottomButtonClickDelegate();
        Assert.False(pack.IsPurchased);
        TestGame.Set(market, "_isPurchasing", false);

        list.OnBottomButtonClickDelegate();
        Assert.True(pack.IsPurchased && gown.Unlocked && gown.Active);
        Assert.Equal(1, purchased);
        Assert.True(model.PlayerProgress.MakePurchases);
        Assert.Equal(1, model.Statistics.TotalIAPs);
        // The purchased-packages statistic holds the pack's ID as text.
        Assert.Equal("3", model.Statistics.PackagesPurchasedIDs);
    }

    [Fact]
    public void J28_GiftCardPackIsRefusedUnpaidAndCreditedOncePaid()
    {
        TestGame.LoadWithApp();
        AppModel model = AppModel.Instance;
        CurrencyPacksManager packs = model.CurrencyPacksManager;
        Assert.Equal(0.99, packs.GetCurrencyPackByProductID(0).Cost);
        Assert.Equal(4.99, packs.GetCurrencyPackByProductID(1).Cost);
        int giftCards = model.PlayerProgress.GiftCards;
        LayeredList list = OpenMarketCategory(MarketController.MarketCategory.GiftCards);

        // Item 1 is the currency pack with product ID 1, costing 4.99 and worth 50 gift cards once
        // paid.
        list.OnSelectedItemInLayeredListDelegate(1);
        Assert.Equal("Sorry", BasicPopup.CurrentPopup.Title);
        BasicPopup.CurrentPopup.Close();
        Assert.Equal(giftCards, model.PlayerProgress.GiftCards);

        BillingStore.MarkPaid(packs.GetCurrencyPackByProductID(1).StoreProductID);
        list.OnSelectedItemInLayeredListDelegate(1);
        Assert.Equal(giftCards + 50, model.PlayerProgress.GiftCards);
        Assert.Equal(1, model.Statistics.TotalGCPacksPurchased);
    }

    [Fact]
    public void J29_ConvertingGiftCardsToCoinsAsksFirstAndNeedsTheCards()
    {
        TestGame.LoadWithApp();
        PlayerProgress progress = AppModel.Instance.PlayerProgress;
        int coins = progress.Cash;
        LayeredList list = OpenMarketCategory(MarketController.MarketCategory.Coins);
        Assert.True(progress.GiftCards < 5);

        // Item 0 of the coins category costs 5 gift cards and the player has fewer, so confirming
        // shows a refusal and leaves the cash unchanged.
        list.OnSelectedItemInLayeredListDelegate(0);
        Assert.Equal("Purchase 1250 coins for 5 \nGift Cards?", BasicPopup.CurrentPopup.Message);
        TestGame.PressOk();
        Assert.Equal("No enough Gift Cards", BasicPopup.CurrentPopup.Title);
        BasicPopup.CurrentPopup.Close();
        Assert.Equal(coins, progress.Cash);

        // Tops the player up to exactly 9 cards, so the conversion leaves 9 - 5 = 4 and adds 1250
        // coins.
        progress.AddGiftCards(9 - progress.GiftCards);
        list.OnSelectedItemInLayeredListDelegate(0);
        TestGame.PressOk();
        Assert.Equal(4, progress.GiftCards);
        Assert.Equal(coins + 1250, progress.Cash);
        Assert.Equal(1, AppModel.Instance.Statistics.TotalGCtoCoinsConversionsDone);
    }

    [Fact]
    public void J30_BuyingAPricedDesignWithCoinsActivatesIt()
    {
        TestGame.LoadWithApp();
        AppModel model = AppModel.Instance;
        PlayerProgress progress = model.PlayerProgress;
        ClothesModel jacket = model.ClothesModelManager.GetModelByName("Denim Jacket");
        ClothesModel wrapTop = model.ClothesModelManager.GetModelByName("Wrap Top");
        int bought = 0;
        int coins = progress.Cash;

        // Nothing is bought until the confirmation popup is accepted; the jacket then costs 250
        // coins and the callback runs once.
        App.Controller.MarketController.PurchaseClothes(jacket, () => bought++);
        Assert.False(jacket.Active);
        TestGame.PressOk();
        Assert.True(jacket.Active);
        Assert.Equal(coins - 250, progress.Cash);
        Assert.Equal(1, bought);
        Assert.Equal(1, model.Statistics.TotalDesignsPurchased);

        // Leaves exactly 299 coins, which the asserts show is too few for the Wrap Top: a refusal
        // popup, cash untouched and no callback.
        progress.SpendCash(progress.Cash - 299);
        App.Controller.MarketController.PurchaseClothes(wrapTop, () => bought++);
        TestGame.PressOk();
        Assert.Equal("Not enough Coins", BasicPopup.CurrentPopup.Title);
        Assert.False(wrapTop.Active);
        Assert.Equal(299, progress.Cash);
        Assert.Equal(1, bought);
    }

    [Fact]
    public void J31_RestoreFindsNothingUnpaidAndBringsBackAPaidPack()
    {
        TestGame.LoadWithApp();
        AppModel model = AppModel.Instance;
        Package pack = model.FashionPackagesManager.GetPackageByName("Evening Collection");

        // With nothing paid, restoring still reports success but brings nothing back.
        InAppPurchaseController.RestoreTransactions();
        Assert.Equal("Hooray!", BasicPopup.CurrentPopup.Title);
        Assert.False(pack.IsPurchased);
        Assert.Equal(0, model.Statistics.TotalIAPs);

        BillingStore.MarkPaid(pack.StoreProductID);
        // An unknown paid ID is restored along with the pack; the asserts expect TotalIAPs to
        // reach 2 and exactly one logged error.
        BillingStore.MarkPaid("com.example.unknown");
        InAppPurchaseController.RestoreTransactions();
        Assert.True(pack.IsPurchased && model.ClothesModelManager.GetModelByName("Evening Gown").Active);
        Assert.Equal(2, model.Statistics.TotalIAPs);
        Assert.Equal(1, Debug.ErrorCount);
    }

    [Fact]
    public void J32_FreeGiftCardsOpenTheOfferWallAndTapjoyPaysOnlyTheRise()
    {
        TestGame.LoadWithApp();
        PlayerProgress progress = AppModel.Instance.PlayerProgress;
        TapjoyController tapjoy = App.Controller.TapjoyController;
        LayeredList list = OpenMarketCategory(MarketController.MarketCategory.GiftCards);

        // Item -1 is the free entry, which launches the Tapjoy offer wall; with the provider set
        // to None, OnFreeGiftCards logs an error instead.
        list.OnSelectedItemInLayeredListDelegate(-1);
        Assert.True(TestGame.Get<bool>(tapjoy, "_launchedOfferWall"));
        App.Controller.OfferWallController.OfferWallProvider = OfferWallProviderType.None;
        App.Controller.MarketController.OnFreeGiftCards();
        Assert.Equal(1, Debug.ErrorCount);

        int giftCards = progress.GiftCards;
        // Tapjoy points pay only the rise over the stored total: 30 to 45 pays 15 cards, a repeat
        // 45 or a lower 20 pays nothing, and the stored total stays at its highest, 45.
        progress.SetTapjoyCredits(30);
        tapjoy.AwardGiftCardFromTapPoints(45);
        Assert.Equal(giftCards + 15, progress.GiftCards);
        tapjoy.AwardGiftCardFromTapPoints(45);
        tapjoy.AwardGiftCardFromTapPoints(20);
        Assert.Equal(giftCards + 15, progress.GiftCards);
        Assert.Equal(45, progress.TapjoyCredits);
    }
}
