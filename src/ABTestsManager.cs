/*
 * Reads A/B-test and user-resource entries and picks which offer-wall provider the offer-wall
 * controller uses. Both public entry points walk a list of dictionaries and act only on items
 * whose "item_class" is "offerwall". A-test items carry a "diff" dictionary, checked in a fixed
 * provider order. User-resource items are read directly, and their first matching entry wins. If
 * nothing matches, the provider keeps its current value.
 */
using System;
using System.Collections.Generic;

public class ABTestsManager
{
	private const string UseTapjoy = "UseTapjoy";
	private const string UseSponsorpay = "UseSponsorpay";
	private const string UseW3i = "UseW3i";
	private const string resourceOn = "1";

	/// <summary>
	/// Each list element must be a Dictionary&lt;string, object&gt;, or the cast throws. The "diff"
	/// entry is read only for items whose "item_class" value equals the string "offerwall".
	/// </summary>
	public static void ApplyABTest(List<object> aBtestsList)
	{
		foreach (var aBtest in aBtestsList)
		{
			var test = (Dictionary<string, object>)aBtest;

			foreach (var kv in test)
			{
				if (kv.Key.Equals("item_class") && kv.Value.Equals("offerwall"))
				{
					OfferwallApplyABTest(test["diff"] as Dictionary<string, object>);
				}
			}
		}
	}

	/// <summary>
	/// Unlike ApplyABTest, this passes the whole item, not its "diff", so provider flags sit beside
	/// "item_class" in the same dictionary.
	/// </summary>
	public static void ApplyUserResources(List<object> aBtestsList)
	{
		foreach (var aBtest in aBtestsList)
		{
			var test = (Dictionary<string, object>)aBtest;

			foreach (var kv in test)
			{
				if (kv.Key.Equals("item_class") && kv.Value.Equals("offerwall"))
				{
					OfferwallApplyABUserResources(aBtest);
				}
			}
		}
	}

	/// <summary>
	/// The provider is chosen by dictionary enumeration order, not by a fixed order. The first key
	/// among the three whose value equals the string "1" wins. A boxed integer 1 does not equal
	/// "1", so it is ignored.
	/// </summary>
	private static void OfferwallApplyABUserResources(object resourceItem)
	{
		var offerwallController = App.Controller.OfferWallController;

		Dictionary<string, object> resource = (Dictionary<string, object>)resourceItem;

		foreach (var kv in resource)
		{
			if (kv.Key.Equals(UseTapjoy) && kv.Value.Equals(resourceOn))
			{
				offerwallController.OfferWallProvider = OfferWallProviderType.Tapjoy;
				return;
			}

			if (kv.Key.Equals(UseSponsorpay) && kv.Value.Equals(resourceOn))
			{
				offerwallController.OfferWallProvider = OfferWallProviderType.SponsorPay;
				return;
			}

			if (kv.Key.Equals(UseW3i) && kv.Value.Equals(resourceOn))
			{
				offerwallController.OfferWallProvider = OfferWallProviderType.W3i;
				return;
			}
		}
	}

	/// <summary>
	/// Expects a dictionary with a "new" entry. Convert.ToInt32 accepts numbers or numeric strings,
	/// so "1" or 1 gives true, and "0" or 2 gives false.
	/// </summary>
	private static bool GetNewTestValueAsBool(object diff)
	{
		var numberNew = Convert.ToInt32((diff as Dictionary<string, object>)["new"]);

		if (numberNew == 1)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Checks the keys in the order Tapjoy, Sponsorpay, W3i. If both UseTapjoy and UseW3i have
	/// "new" = 1, Tapjoy is chosen.
	/// </summary>
	private static void OfferwallApplyABTest(Dictionary<string, object> dict)
	{
		var offerwallController = App.Controller.OfferWallController;

		if (dict.ContainsKey(UseTapjoy) && GetNewTestValueAsBool(dict[UseTapjoy]))
		{
			offerwallController.OfferWallProvider = OfferWallProviderType.Tapjoy;
			return;
		}

		if (dict.ContainsKey(UseSponsorpay) && GetNewTestValueAsBool(dict[UseSponsorpay]))
		{
			offerwallController.OfferWallProvider = OfferWallProviderType.SponsorPay;
			return;
		}

		if (dict.ContainsKey(UseW3i) && GetNewTestValueAsBool(dict[UseW3i]))
		{
			offerwallController.OfferWallProvider = OfferWallProviderType.W3i;
			return;
		}
	}
}
