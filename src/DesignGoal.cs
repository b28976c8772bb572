/*
 * Sets a goal of designing a piece in a given clothing group, optionally with extra required
 * traits, and checks each newly created design against it. SetupRandomElements puts a random group
 * name in _primaryTag and, by player level, adds up to two traits to the comma list in
 * _secondaryTags. Description turns those tags into the sentence shown to the player. While
 * subscribed, TestForDesignGoalComplete runs on each new design and credits one unit when every
 * required tag is met; Quantity is set to 1, so one matching design finishes a randomized goal.
 */
using System;
using System.Collections.Generic;
using Fashion;
using UnityEngine;

public class DesignGoal : Goal
{
  public DesignGoal()
  {
  }

  public override string Description
  {
    get
    {
      string description = string.Empty;
      // Two group names are reworded for the sentence, so "outerwear" becomes "piece of outerwear"
      // and takes "a" rather than "an".
      string useTag = _primaryTag.ToLower();
      if (useTag.Equals("outerwear"))
      {
        useTag = "piece of outerwear";
      }
      else if (useTag.Equals("beach"))
      {
        useTag = "piece of beachwear";
      }
      // The article is "an" only when the first letter is a vowel; with secondary tags, the first
      // character of the whole comma list decides.
      string vowels = "aeiouAEIOU";
      if (_secondaryTags.Length == 0)
      {
				// Checked before useTag[0] is read, since indexing an empty tag would throw.
				if( _primaryTag.Length == 0 )
					return string.Empty;

        char c = useTag[0];
        if (vowels.Contains(Convert.ToString(c)))
        {
          description = "Design an " + useTag + "!";
        }
        else if (useTag.Equals("bottoms"))
        {
          description = "Design a skirt, pair of pants, or pair of shorts";
        }
        else
        {
          description = "Design a " + useTag + "!";
        }
      }
      else
      {
        char c = _secondaryTags[0];
        if (vowels.Contains(Convert.ToString(c)))
        {
          description = "Design an " + _secondaryTags.ToLower() + " " + _primaryTag.ToLower() + "!";
        }
        else
        {
          description = "Design a " + _secondaryTags.ToLower() + " " + _primaryTag.ToLower() + "!";
        }
      }
      return description;
    }
  }

  public override void Subscribe()
  {
    AppModel.Instance.PortfolioManager.OnDesignCreated += TestForDesignGoalComplete;
  }

  public override void Unsubscribe()
  {
    AppModel.Instance.PortfolioManager.OnDesignCreated -= TestForDesignGoalComplete;
  }

  public void TestForDesignGoalComplete(DesignedClothesItem design, ClientRequest clientRequest)
  {
    Debug.Log("TRY DESIGN GOAL");
    if (Completed)
    {
      return;
    }
    int addedCompleted = 1;
    List<string> keyTraits = GetSecondaryTagsArray();
    // A design whose group name equals the primary tag already meets it; otherwise the primary tag
    // must appear among the design's traits, like a secondary tag.
    if (!_primaryTag.Equals(design.Model.Group.Name) && _primaryTag.Length > 0)
    {
      keyTraits.Add(_primaryTag);
    }
    // Splitting an empty _secondaryTags yields one empty entry, which is dropped here. If the
    // group also matches, no key traits remain, count starts at 0 and any design completes the
    // goal.
    if (keyTraits.Count > 0 && keyTraits[0].Equals(string.Empty))
    {
      keyTraits.RemoveAt(0);
    }
    int count = keyTraits.Count;
    List<string> keyTraitsAdded = new List<string>();
    // Each distinct required trait that is found lowers count once, and repeats are ignored
    // through keyTraitsAdded; with keys A and B, count goes 2 → 1 → 0 and the loop stops early.
    foreach (Trait trait in design.GetTraits())
    {
      if (keyTraits.Contains(trait.Name) && !keyTraitsAdded.Contains(trait.Name))
      {
        keyTraitsAdded.Add(trait.Name);
        count--;
        if (count == 0)
        {
          break;
        }
      }
    }
    if (count == 0)
    {
      // Progress is raised here and capped at Quantity; TestForComplete(0) then only checks for
      // completion and does not add a second unit.
      QuantityCompleted = Mathf.Min(QuantityCompleted + addedCompleted, Quantity);
      TestForComplete(0);
    }
  }

  public override void SetupRandomElements()
  {
    _secondaryTags = string.Empty;
    Quantity = 1;
    QuantityCompleted = 0;    
    PlayerProgress playerProgress = AppModel.Instance.PlayerProgress;
    ClothesModelsManager complectTypeManager = AppModel.Instance.ClothesModelManager;
    int groupCount = complectTypeManager.GetGroupsCount();
    int rand = UnityEngine.Random.Range(0, groupCount);
    _primaryTag = complectTypeManager.GetGroupByIndex(rand).Name;

    // Integer division gives tiers: levels 0–11 add no trait, 12–23 add one model trait, and 24
    // and up also add a material trait (level 30 → 2).
    int level = playerProgress.Level / 12;
    if (level >= 1)
    {
      List<ClothesModelGroup> groups = complectTypeManager.GetAllGroupsBeginsWith(_primaryTag);
      List<Trait> traits = complectTypeManager.GetAllClothesModelsTraitsFromGroups(groups, true);
      if (traits.Count > 0)
      {
        rand = UnityEngine.Random.Range(0, traits.Count);
        AddSecondaryTag(traits[rand].Name);
      }
    }

    if (level >= 2)
    {
      ClothesMaterialsManager materialTypeManager = AppModel.Instance.MaterialsManager;
      List<Trait> materialTags = materialTypeManager.GetAllMaterialsTraits();
      if (materialTags.Count > 0)
      {
        rand = UnityEngine.Random.Range(0, materialTags.Count);
        AddSecondaryTag(materialTags[rand].Name);
      }
    }
  }
}
