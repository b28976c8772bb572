/*
 * Tracks a goal of buying one named design, whose name is stored in _secondaryTags. Randomizing
 * picks the cheapest design that is unlocked, not active, priced and not in a premium package.
 * Creation then requires that design to still be unlocked, inactive and priced. Each purchase
 * event for a model of that name counts one toward completion.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Fashion;

public class BuySpecificDesigneGoal : Goal
{
    public override string Description
    {
        get
        {
            return "Buy the " + _secondaryTags + " design!";
        }
    }

    public override bool PreconditionsMetForCreation()
    {
        if (!base.PreconditionsMetForCreation())
            return false;

        var model = AppModel.Instance.ClothesModelManager.GetModelByName(_secondaryTags, autocreate: false);

        if (model == null || model.Active || !model.Unlocked || !model.IsPriced())
        {
            return false;
        }

        return true;
    }

    public override void Subscribe()
    {
        AppModel.Instance.ClothesModelManager.OnClothesModelPurchased += TestForBuySpecificDesigneGoalComplete;
    }

    public override void Unsubscribe()
    {
        AppModel.Instance.ClothesModelManager.OnClothesModelPurchased -= TestForBuySpecificDesigneGoalComplete;
    }

    public void TestForBuySpecificDesigneGoalComplete(ClothesModel clothesModel)
    {
        // The match is by name, so purchases of any other design are ignored.
        if (_secondaryTags.Equals(clothesModel.Name))
        {
            this.TestForComplete(1);
        }
    }

    public override bool PreconditionsMetForRandomization()
    {
        bool result = true;

        var outfitManager = AppModel.Instance.ClothesModelManager;

        var models = outfitManager.GetClothesModels(false);
        var validModels = GetNotPremiumUnlockedNotPurchasedClothesModels(models);

        if (validModels.Count == 0)
        {
            return false;
        }

        return result;
    }

    public override void SetupRandomElements()
    {
        var outfitManager = AppModel.Instance.ClothesModelManager;
        var models = outfitManager.GetClothesModels(false);

        var validModels = GetNotPremiumUnlockedNotPurchasedClothesModels(models);

        if (validModels.Count == 0)
        {
            Debug.LogWarning("There are no available designs.");
            // When nothing qualifies, _secondaryTags keeps whatever value it already had.
            return;
        }

        // Sorting by PurchaseCost ascending puts the cheapest candidate at index 0. For costs 300,
        // 120 and 500, the 120 design is chosen.
        validModels.Sort((x, y) => x.PurchaseCost.CompareTo(y.PurchaseCost));

        var modelName = validModels[0].Name;

        _secondaryTags = modelName;
    }

    List<ClothesModel> GetNotPremiumUnlockedNotPurchasedClothesModels(IList<ClothesModel> models)
    {
        List<ClothesModel> viableModels = new List<ClothesModel>();
        foreach (var model in models)
        {
            // Skips models that are locked, already active or unpriced. Models with no package
            // pass the premium check.
            if (!model.Unlocked || model.Active || !model.IsPriced())
                continue;

            if(model.Package != null && model.Package.IsPremium)
                continue;

            viableModels.Add(model);
        }

        return viableModels;
    }
}
