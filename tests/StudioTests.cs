/*
 * Drives the studio's design, portfolio and archive flows end to end through the AppModel
 * singleton and the game's own AppController, with TestGame standing in for the scene. Each test
 * starts from TestGame.LoadWithApp, which copies the expansion into a new data folder and reruns
 * AppInit, so designs, gift cards and popups do not carry over between tests. Because
 * App.Controller, BasicPopup.CurrentPopup and the model are shared statics, the assembly runs
 * these tests one at a time. Popups are answered through BasicPopup.CurrentPopup and
 * TestGame.PressOk, and screen changes are checked against the names SceneUI records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fashion;
using UnityEngine;
using Xunit;

public class StudioTests
{
    /// <summary>
    /// The model is read on every use rather than stored, so each test reaches it through the
    /// singleton that the latest TestGame.Load reinitialised.
    /// </summary>
    private static AppModel Model { get { return AppModel.Instance; } }

    private static ClothesModel Clothes(string name)
    {
        return Model.ClothesModelManager.GetModelByName(name, false);
    }

    private static ClothesMaterial Material(string name)
    {
        return Model.MaterialsManager.GetMaterialByName(name);
    }

    // The catalogue list's selection, as ListScreen hands it to the wizard.
    private static DesignWizard ChooseModel(string name)
    {
        // The wizard is started before the selection is sent, and the selection goes through the
        // controller's current list delegate just as a tap would; the first test checks that this
        // asks for ConfirmClothesModelScreen.
        DesignWizard wizard = (DesignWizard)App.Controller.DesignWizard;
        wizard.Start_ChooseClothesModel(null);
        App.Controller.currentLayeredList.OnSelectedItemInLayeredListDelegate(Clothes(name), null);
        return wizard;
    }

    [Fact]
    public void J6_DesigningAPieceSpendsItsPriceInGiftCardsAndAddsItToThePortfolio()
    {
        TestGame.SceneUI ui = TestGame.LoadWithApp();
        DesignWizard wizard = ChooseModel("Classic Shift Dress");
        Assert.Equal("ConfirmClothesModelScreen", ui.ScreensAsked.Last());
        Assert.Equal(2, wizard.GetLayersCount());
        Assert.NotNull(wizard.GetCurrentClothesModel().ModelType.GetClothesModels());
        wizard.SetMaterialForLayer(0, Material("Floral Cotton"));
        // A finished layer is edited and moved, then the edit is cancelled: it is back as it was.
        wizard.SetFinalLayerImageTextureByIndex(0, new Texture2D(4, 4));
        wizard.EditDesignComponentByIndex(0);
        // Cancelling must bring back the position recorded here, not the zero the test writes
        // next.
        Vector3 placed = wizard.GetLayerByIndex(0).position;
        wizard.GetLayerByIndex(0).position = Vector3.zero;
        wizard.CancelCurrentEditing();
        Assert.Equal(placed, wizard.GetLayerByIndex(0).position);
        // Only layer 0 was given a final image, so one preview texture is expected even after the
        // cancelled edit.
        Assert.Single(wizard.GetFinalPreviewTexturesList());
        wizard.SetMaterialForLayer(1, Material("Pink Silk"));
        Model.FashionPackagesManager.ProcessLevelEarned(2); // brings the Holiday Pack's Star Patch
        wizard.AddDecoration(Model.DecorationsManager.GetDecorationByName("Star Patch", false));
        // With both materials and the Star Patch in place, the wizard prices the piece at 2 gift
        // cards, and the purchase below is checked against that amount.
        Assert.Equal(2, wizard.GetTotalPrice());

        // Fresh data holds one gift card, as the later tests assert, so the balance becomes 5;
        // after the 2-card price the test expects 3.
        Model.PlayerProgress.AddGiftCards(4);
        DesignedClothesItem created = null;
        // The handler keeps the item that PortfolioManager announces, so the test can check that
        // the event hands out the same instance the portfolio stores.
        Model.PortfolioManager.OnDesignCreated += (item, request) => created = item;
        // The guid is read before Finish because the saved PNG names and the reload check are both
        // keyed by it.
        string guid = wizard.GetGuidIdentifier();
        // The images DesignScreen.SaveBeforeFinish captures with the camera, then OnPopupSaveText.
        Texture2D shot = new Texture2D(8, 8);
        wizard.SetFinalImage(shot);
        wizard.SetPreviewImage(shot);
        wizard.SetPileImage(shot);
        // The purchase must succeed before Finish is called; between the two steps the 2-card
        // price leaves 3 of the 5 cards.
        Assert.True(wizard.TryPurchaseDesignScreenItems(false));
        wizard.Finish("Garden Party");

        Assert.Equal(3, Model.PlayerProgress.GiftCards);
        DesignedClothesItem design = Assert.Single(Model.PortfolioManager.GetItems());
        Assert.Same(design, created);
        Assert.Equal("Dress", Assert.Single(Model.PortfolioManager.GetAllGroups()).Name);
        Assert.Equal(new[] { "Floral Cotton", "Pink Silk" }, design.MaterialsUsed.Select(m => m.Name));
        Assert.Equal("Star Patch", Assert.Single(design.DecorationsUsed).Name);
        // Each capture is saved as prefix plus guid plus .png, including a small preview the test
        // never set itself; the prefix is also the assertion message, so a failure names the
        // missing file.
        foreach (string file in new[] { "Final_", "Preview_", "Final_SmallPreview_", "Pile_" })
        {
            Assert.True(File.Exists(DiskTools.GeneratedContentDirectory + file + guid + ".png"), file);
        }
        // Finish leaves the wizard with no decorations, so this design's Star Patch does not carry
        // into the next design.
        Assert.Equal(0, wizard.GetDecorationsCount());
        // An exception that was only logged would not fail an assert, so the logged exception
        // count is checked as well.
        Assert.Equal(0, Debug.ExceptionCount);

        // This reload keeps the same data folder, so the portfolio is read back from what Finish
        // saved.
        TestGame.Load(freshData: false);
        design = Assert.Single(Model.PortfolioManager.GetItems());
        Assert.Equal(guid, design.Guid);
        Assert.Equal("Garden Party", design.Name);
        Assert.Equal(2, design.MaterialsUsed.Count);
        // A saved design naming a decoration the catalogue no longer has still loads and scores.
        Dictionary<string, object> saved = design.Serialize();
        // Serialize gives a dictionary that the DesignedClothesItem constructor accepts; swapping
        // its decorations for an unknown name tests loading without changing the catalogue.
        saved["DecorationsUsed"] = new List<object> { "Gone" };
        Assert.Empty(new DesignedClothesItem(saved).GetDecorationsTraits());
    }

    [Fact]
    public void J6_DoneNeedsTheGiftCardsAndANameAndAGroupHoldsAtMostEightDesigns()
    {
        TestGame.SceneUI ui = TestGame.LoadWithApp();
        DesignWizard wizard = ChooseModel("Classic Shift Dress");
        // Two Floral Cotton layers cost more than the single card fresh data holds, so Done stops
        // at the gift card popup.
        wizard.SetMaterialForLayer(0, Material("Floral Cotton"));
        wizard.SetMaterialForLayer(1, Material("Floral Cotton"));
        DesignScreen screen = TestGame.Create<DesignScreen>();

        TestGame.Send(screen, "OnDoneButton");
        Assert.Equal("No enough Gift Cards", BasicPopup.CurrentPopup.Title);
        BasicPopup.CurrentPopup.Close();

        // With Pink Silk on layer 1 the price fits the one card, so the next Done passes the card
        // check and reaches naming.
        wizard.SetMaterialForLayer(1, Material("Pink Silk"));
        // The strip under the design shows a slot per finished component; a slot's buttons report it.
        Button[] edits = { new GameObject("edit").AddComponent<Button>(), new GameObject("edit").AddComponent<Button>(), new GameObject("edit").AddComponent<Button>() };
        // The same array fills both _editButtons and _deleteButtons, one button per slot.
        DesignScreenBottomPanel strip = TestGame.Create<DesignScreenBottomPanel>("_editButtons", edits, "_deleteButtons", edits,
            "_slots", edits.Select(b => BoutiqueTests.Drawn(new GameObject("slot").AddComponent<CustomSprite>())).ToArray());
        strip.SetTextures(new Texture[] { new Texture2D(4, 4), new Texture2D(4, 4) });
        // Two textures are given for three slots: the first two buttons are shown and the third
        // stays hidden.
        Assert.Equal(new[] { true, true, false }, edits.Select(b => b.transform.gameObject.activeSelf));
        List<int> picked = new List<int>();
        strip.EditTexture += picked.Add;
        // The click comes after OnFocus; pressing the second slot's button reports its index, 1.
        strip.OnFocus();
        TestGame.Click(edits[1]);
        Assert.Equal(new[] { 1 }, picked);
        Assert.Equal(0, Debug.ExceptionCount);
        TestGame.Send(screen, "OnDoneButton");
        // The naming popup comes filled in with the model's name; clearing it makes OK fail with
        // Text missing, and closing that popup brings the naming popup back.
        Assert.Equal("Classic Shift Dress", BasicPopup.CurrentPopup.Message);
        BasicPopup.CurrentPopup.Message = "";
        TestGame.PressOk();
        Assert.Equal("Text missing", BasicPopup.CurrentPopup.Title);
        BasicPopup.CurrentPopup.Close();
        Assert.Equal("Choose name for a new design", BasicPopup.CurrentPopup.Title);
        // A refused name spends nothing: the portfolio is still empty and the one card remains.
        Assert.True(Model.PortfolioManager.isEmpty);
        Assert.Equal(1, Model.PlayerProgress.GiftCards);

        // Both shift dress models file under the Dress group, so these eight designs fill it; the
        // tee opens a separate Top group.
        for (int i = 0; i < 8; i++)
        {
            TestGame.Design("Dress " + i, i % 2 == 0 ? "Classic Shift Dress" : "Sleeveless Shift Dress");
        }
        TestGame.Design("Tee", "Basic Tee");
        ConfirmClothesModelScreen confirm = TestGame.Create<ConfirmClothesModelScreen>("_clothesModel", Clothes("Classic Shift Dress"));
        // A ninth dress is refused with a popup and DesignScreen is never asked for, while the
        // tee's group still has room and does open DesignScreen.
        confirm.OnConfirmCreateDesignButton(null);
        Assert.Equal("Too Many Designs", BasicPopup.CurrentPopup.Title);
        Assert.DoesNotContain("DesignScreen", ui.ScreensAsked);
        TestGame.Set(confirm, "_clothesModel", Clothes("Basic Tee"));
        confirm.OnConfirmCreateDesignButton(null);
        Assert.Equal("DesignScreen", ui.ScreensAsked.Last());
    }

    [Fact]
    public void J19_DeletingTheLastDesignOfAGroupDropsTheGroup()
    {
        TestGame.SceneUI ui = TestGame.LoadWithApp();
        PortfolioScreen portfolio = TestGame.Create<PortfolioScreen>();
        portfolio.ShowModelCLothesList(null);
        Assert.Equal("No designs", BasicPopup.CurrentPopup.Title);

        DesignedClothesItem first = TestGame.Design("First");
        TestGame.Design("Second", "Sleeveless Shift Dress");
        DesignedClothesItem tee = TestGame.Design("Tee", "Basic Tee");
        // Here the groups come out in the order their first designs were made.
        Assert.Equal(new[] { "Dress", "Top" }, Model.PortfolioManager.GetAllGroups().Select(g => g.Name));
        Assert.Equal(2, Model.PortfolioManager.GetGroupByIndex(0).GetClothesItems().Count);

        ConfirmClothesModelScreen confirm = TestGame.Create<ConfirmClothesModelScreen>();
        // Each pass reopens the list, selects the item through the controller's current list and
        // confirms the delete popup with OK. Deleting the tee empties Top, which is dropped;
        // deleting First leaves Dress holding only Second.
        foreach (DesignedClothesItem item in new[] { tee, first })
        {
            portfolio.ShowModelCLothesList(null);
            Assert.Equal("ListScreen", ui.ScreensAsked.Last());
            App.Controller.currentLayeredList.OnSelectedItemInLayeredListDelegate(item, null);
            Assert.Equal(ConfirmClothesScreenType.Portfolio, App.Controller.GetCurrentConfirmClothesScreenType());
            confirm.OnDeleteButton(null);
            TestGame.PressOk();
        }
        DesignedClothesGroup dresses = Assert.Single(Model.PortfolioManager.GetAllGroups());
        Assert.Equal("Second", Assert.Single(dresses.GetClothesItems()).Name);
        Assert.Equal("Second", Assert.Single(Model.PortfolioManager.GetItems()).Name);

        // A design whose preview file is missing shows its model's thumbnail.
        portfolio.gameObject.SetActive(false);
        confirm.gameObject.SetActive(false);
        DesignedClothesItem second = Model.PortfolioManager.GetItems()[0];
        // The preview points at a file that does not exist, so the screen has to fall back to
        // something else.
        second.Preview = new GenericImage("missing", GenericImage.ImageSource.FileSystem);
        Model.PortfolioManager.SetCurrentItem(second);
        GameObject preview = new GameObject("preview");
        BoutiqueTests.Drawn(preview.AddComponent<CustomSprite>());
        // The fields are set before Awake, as a scene would deliver them; RunFrame then lets the
        // screen start and draw the current item.
        TestGame.Create<ConfirmClothesModelScreen>("_confirmButton0", new GameObject("b0").AddComponent<Button>(),
            "_confirmButton1", new GameObject("b1").AddComponent<Button>(), "_confirmButton2", new GameObject("b2").AddComponent<Button>(),
            "_priceCoins", new GameObject("price"), "confirmScreenModelPreview", preview,
            "confirmScreenModelName", new GameObject("name").AddComponent<exSpriteFont>().gameObject,
            "confirmScreenModelTraits", new GameObject("traits").AddComponent<exSpriteFont>().gameObject,
            "BackGroundModelPreview", new GameObject("back").AddComponent<exSprite>().gameObject,
            "BottomPanel", new GameObject("bottom").AddComponent<exSprite>().gameObject,
            "UpperPanel", new GameObject("upper").AddComponent<exSprite>().gameObject);
        EngineLoop.RunFrame();
        Assert.Equal(0, Debug.ExceptionCount);
        // The preview sprite ends up with the model's thumbnail texture in place of the missing
        // file.
        Assert.Same(second.Model.ThumbnailImage.GetTexture(), preview.renderer.material.mainTexture);
    }

    [Fact]
    public void J20_ArchivingPutsTheWholePortfolioIntoANamedCollection()
    {
        TestGame.LoadWithApp();
        DesignedClothesItem first = TestGame.Design("First");
        DesignedClothesItem tee = TestGame.Design("Tee", "Basic Tee");
        PortfolioScreen portfolio = TestGame.Create<PortfolioScreen>();
        portfolio.ShowModelCLothesList(null);
        // The portfolio list's bottom button asks before archiving; closing that popup instead of
        // pressing OK archives nothing.
        App.Controller.currentLayeredList.OnBottomButtonClickDelegate(null, null);
        Assert.Equal("Make Collection?", BasicPopup.CurrentPopup.Title);
        BasicPopup.CurrentPopup.Close();
        Assert.Empty(Model.ArhiveManager.GetCollections());
        Assert.Equal(2, Model.PortfolioManager.GetItems().Count);

        App.Controller.currentLayeredList.OnBottomButtonClickDelegate(null, null);
        TestGame.PressOk();
        // After OK, a naming popup offers Collection 1; accepting it moves both designs, in
        // creation order, into the collection and leaves the portfolio and its groups empty.
        Assert.Equal("Collection 1", BasicPopup.CurrentPopup.Message);
        TestGame.PressOk();
        ArchivedCollection collection = Assert.Single(Model.ArhiveManager.GetCollections());
        Assert.Equal("Collection 1", collection.GetCollectionName());
        Assert.Equal(new[] { first, tee }, collection.GetItems());
        Assert.True(Model.PortfolioManager.isEmpty);
        Assert.Empty(Model.PortfolioManager.GetAllGroups());
    }

    [Fact]
    public void J21_ACollectionIsBrowsedAndDeleted()
    {
        TestGame.SceneUI ui = TestGame.LoadWithApp();
        PortfolioScreen portfolio = TestGame.Create<PortfolioScreen>();
        portfolio.ShowCollectionsList(null);
        Assert.Equal("No archived collections", BasicPopup.CurrentPopup.Title);
        BasicPopup.CurrentPopup.Close();

        TestGame.Design("Old");
        // Designing between the two AddCollection calls gives each collection its own design.
        Model.ArhiveManager.AddCollection("Winter");
        TestGame.Design("Newer");
        Model.ArhiveManager.AddCollection("Spring");
        portfolio.ShowCollectionsList(null);
        Assert.Equal("ListScreen", ui.ScreensAsked.Last());
        LayeredList list = App.Controller.currentLayeredList;
        Assert.Equal(new[] { "Winter", "Spring" }, list.Categories.Select(c => c.Title));
        // The bottom button with the first category's item targets Winter; after the confirmation
        // only Spring is left.
        list.OnBottomButtonClickDelegate(list.Categories[0].Item, null);
        Assert.Equal("Are you sure?", BasicPopup.CurrentPopup.Title);
        TestGame.PressOk();
        Assert.Equal("Spring", Assert.Single(Model.ArhiveManager.GetCollections()).GetCollectionName());
    }

    [Fact]
    public void J22_RestoringAnArchivedDesignCostsTwoGiftCards()
    {
        TestGame.LoadWithApp();
        DesignedClothesItem design = TestGame.Design("Old");
        Model.ArhiveManager.AddCollection("Winter");
        PortfolioScreen portfolio = TestGame.Create<PortfolioScreen>();
        portfolio.ShowCollectionsList(null);
        // Selecting a design from the collections list puts the controller in the Archive confirm
        // type.
        App.Controller.currentLayeredList.OnSelectedItemInLayeredListDelegate(design, null);
        Assert.Equal(ConfirmClothesScreenType.Archive, App.Controller.GetCurrentConfirmClothesScreenType());
        // As ConfirmClothesModelScreen.Start takes the archive's current item.
        ConfirmClothesModelScreen confirm = TestGame.Create<ConfirmClothesModelScreen>("_designedClothesItem", Model.ArhiveManager.GetCurrentItem());

        // The cast makes params build an array holding one null argument; a bare null would be
        // taken as the argument array itself.
        TestGame.Send(confirm, "OnRestore", (object)null);
        TestGame.PressOk();
        // One card against a price of 2: the restore is refused, the message names the cost, and
        // neither the balance nor the portfolio changes.
        Assert.Equal("No enough Gift Cards", BasicPopup.CurrentPopup.Title);
        Assert.Contains("It costs 2 Gift Cards", BasicPopup.CurrentPopup.Message);
        Assert.Equal(1, Model.PlayerProgress.GiftCards);
        Assert.True(Model.PortfolioManager.isEmpty);

        // 1 + 2 = 3 cards, and the restore leaves 3 − 2 = 1; the same design instance comes back,
        // and Winter, now empty, is dropped.
        Model.PlayerProgress.AddGiftCards(2);
        TestGame.Send(confirm, "OnRestore", (object)null);
        TestGame.PressOk();
        Assert.Equal(1, Model.PlayerProgress.GiftCards);
        Assert.Same(design, Assert.Single(Model.PortfolioManager.GetItems()));
        Assert.Empty(Model.ArhiveManager.GetCollections());

        // Archived again alone, then with another design: restoring it empties the first
        // collection and takes it out of the next one too.
        Model.ArhiveManager.AddCollection("Spring");
        // AddItem puts the design straight back into the portfolio, so Summer can archive it again
        // alongside Other.
        Model.PortfolioManager.AddItem(design);
        DesignedClothesItem other = TestGame.Design("Other");
        Model.ArhiveManager.AddCollection("Summer");
        Model.ArhiveManager.RestoreDesign(design);
        Assert.Equal(new[] { other }, Assert.Single(Model.ArhiveManager.GetCollections()).GetItems());
    }
}
