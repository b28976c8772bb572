/*
 * Goal to use decorations or materials in created designs. SetupRandomElements picks the kind and,
 * when possible, a specific item with an image not yet used in any portfolio design, storing the
 * kind in _primaryTag and the name in the secondary tags; TestForDesignGoalComplete then counts
 * matching items in each new design.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

using Fashion;

public class UseGoal : Goal{
	
	
	public override string Description {
		get { return "Make a design using the " + _secondaryTags + " " + _primaryTag; }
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
		// Once completed, further designs add no progress.
		if (Completed)
		{
			return;
		}

		// With no secondary tags, every decoration or material of the tagged kind counts: a design
		// with three decorations adds 3.
		if (_secondaryTags.Equals(string.Empty)) //for filler goals
		{
			if (_primaryTag.Equals("Decoration"))
			{
				QuantityCompleted += design.DecorationsUsed.Count;
			}
			if (_primaryTag.Equals("Material"))
			{
				QuantityCompleted += design.MaterialsUsed.Count;
			}
		}
		else
		{
			List<string> desiredMaterialsArray = GetSecondaryTagsArray();
			
			// Each used item whose name is listed adds one, so repeats in a design count each
			// time.
			foreach (ClothesDecoration deco in design.DecorationsUsed)
			{
				if (desiredMaterialsArray.Contains(deco.Name))
				{
					QuantityCompleted++;
				}
			}
			
			foreach (ClothesMaterial mat in design.MaterialsUsed)
			{
				if (desiredMaterialsArray.Contains(mat.Name))
				{
					QuantityCompleted++;
				}
			}
		}
		// The counts were already added above, so 0 is passed here.
		base.TestForComplete(0);
	}
	
	public override void SetupRandomElements()
	{
		Quantity = 1;
		// Range with int bounds returns 0 to 99; a tag already set to Decoration or Material, in
		// any case, forces that branch, and otherwise each is picked half the time.
		int random = UnityEngine.Random.Range(0, 100);
		if (string.Equals(_primaryTag, "Decoration", StringComparison.OrdinalIgnoreCase))
		{
			random = 1;
		}
		else if (string.Equals(_primaryTag, "Material", StringComparison.OrdinalIgnoreCase))
		{
			random = 99;
		}
		if (random < 50)
		{
			_primaryTag = "Decoration";
			// The unused pool starts as a copy of the editable decorations, then drops every
			// decoration found in any portfolio design.
			List<ClothesDecoration> allDeco = AppModel.Instance.DecorationsManager.GetEditableDecorations(true, false);
			List<ClothesDecoration> decsToUse = new List<ClothesDecoration>(allDeco.Count);
			allDeco.ForEach(item => decsToUse.Add(item));
			
			
			List<DesignedClothesItem> allItems = AppModel.Instance.PortfolioManager.GetItemsFullAccess();
			foreach (DesignedClothesItem item in allItems)
			{
				foreach (ClothesDecoration deco in item.DecorationsUsed)
				{
					if (decsToUse.Contains(deco))
					{
						decsToUse.Remove(deco);
					}
				}
			}
			ClothesDecoration randomDec = null;
			// Items with no image are skipped. Once the unused pool is empty it draws from every
			// item; if none has an image or the list is empty, no tag is added.
			while (randomDec == null && allDeco.Exists(item => item.Image != null))
			{
				if (decsToUse.Count > 0)
				{
					int j = UnityEngine.Random.Range(0, decsToUse.Count);
					randomDec = decsToUse[j];
					if (randomDec.Image != null)
					{
						break;
					}
					else
					{
						// An imageless pick is dropped from the pool so it is not drawn again.
						decsToUse.Remove(randomDec);
						randomDec = null;
						continue;
					}
				}
				else //if all thumbnails are taken, or there are none, etc.
				{
					int j = UnityEngine.Random.Range(0, allDeco.Count);
					randomDec = allDeco[j];
					if (randomDec.Image != null)
					{
						break;
					}
					else
					{
						// The full list is not shrunk, so imageless items can be drawn again; the
						// loop ends because at least one item has an image.
						randomDec = null;
						continue;
					}
				}
			}
			if (randomDec != null)
			{
				AddSecondaryTag(randomDec.Name);
			}
		}
		else
		{
			_primaryTag = "Material";
			List<ClothesMaterial> allMaterials = AppModel.Instance.MaterialsManager.GetEditableMaterials(true, false);
			List<ClothesMaterial> matsToUse = new List<ClothesMaterial>(allMaterials.Count);
			allMaterials.ForEach(item => matsToUse.Add(item));
			
			
			List<DesignedClothesItem> allItems = AppModel.Instance.PortfolioManager.GetItemsFullAccess();
			foreach (DesignedClothesItem item in allItems)
			{
				foreach (ClothesMaterial mat in item.MaterialsUsed)
				{
					if (matsToUse.Contains(mat))
					{
						matsToUse.Remove(mat);
					}
				}
			}
			
			ClothesMaterial randomMat = null;
			// Picks a material the same way as the decoration branch, using ThumbnailImage as the
			// image check.
			while (randomMat == null && allMaterials.Exists(item => item.ThumbnailImage != null))
			{
				if (matsToUse.Count > 0)
				{
					int j = UnityEngine.Random.Range(0, matsToUse.Count);
					randomMat = matsToUse[j];
					if (randomMat.ThumbnailImage != null)
					{
						break;
					}
					else
					{
						matsToUse.Remove(randomMat);
						randomMat = null;
						continue;
					}
				}
				else
				{
					int j = UnityEngine.Random.Range(0, allMaterials.Count);
					randomMat = allMaterials[j];
					if (randomMat.ThumbnailImage != null)
					{
						break;
					}
					else
					{
						randomMat = null;
						continue;
					}
				}
			}
			if (randomMat != null)
			{
				AddSecondaryTag(randomMat.Name);
			}
		}
	}
}
