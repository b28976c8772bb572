/*
 * Goal advanced by one for each design purchase reported by the clothes model manager, with text
 * that pluralizes on Quantity.
 */
using Fashion;


public class PurchaseGoal : Goal {

	public override string Description {
		get {
			string desc = string.Empty;
			if (Quantity == 1)
			{
				desc = "Purchase a new design";
			}
			else
			{
				desc = "Purchase " + Quantity + " new designs";
			}
			return desc;		}
	}
	
	public override void Subscribe()
	{
		AppModel.Instance.ClothesModelManager.OnClothesModelPurchased += TestForPurchaseGoalComplete;
	}
	
	public override void Unsubscribe()
	{
		AppModel.Instance.ClothesModelManager.OnClothesModelPurchased  -= TestForPurchaseGoalComplete;
	}

	/// <summary>
	/// The purchased model is not inspected; any purchase counts.
	/// </summary>
	private void TestForPurchaseGoalComplete( ClothesModel clothesModel )
	{
		TestForComplete(1);
	}
}
