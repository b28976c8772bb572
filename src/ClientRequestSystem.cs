/*
 * Loads client-request tuning (rewards, minimum-choice settings and per-level progression) from a
 * parsed plist dictionary, keeps a pool of candidate designs, scales a request's rewards by how
 * many client tastes the submitted design matches, and builds commission requests.
 * ParseClientRequestsFrom has to run first: it fills the reward fields and subscribes the pool
 * refresh to level-ups. When the user finishes, UserDone reads the current request from the design
 * wizard, rewrites its XP and cash rewards, marks it completed or not and raises the completion
 * events.
 */
using UnityEngine;
using System.Collections.Generic;
using Fashion;
using System;

public class ClientRequestProgression
{
	/// <summary>
	/// Unlike percentB and percentC, this and the other level fields are read from every
	/// progression entry without a presence check.
	/// </summary>
	public int cashReward;
	public int level;
	/// <summary>
	/// Stays 0 when the level's entry has no "percentB" key; percentC works the same way.
	/// </summary>
	public int percentB;
	public int percentC;
	public int spReward;
}

public class ClientRequestSystem
{
	public float DiscoverTasteReward;
	public List<ClothesModel> DesignPossibilities = new List<ClothesModel>();
	public float Match1TasteReward;
	public float Match2TastesReward;
	public float Match3TastesReward;
	public int MaxRequests;
	public int MinimumChoices;
	public int MinimumChoicesStartingLevel;
	public List<ClientRequestProgression> Progression = new List<ClientRequestProgression>();
	public event Action<ClientRequest> onClientRequestCompleted;
	public event Action onPremiumClientRequestCompleted;

	// Called during initialization. If this returns false, then the load process will be aborted.
	public bool ParseClientRequestsFrom(System.Object clientsRequestsFromPlist)
	{
		if (clientsRequestsFromPlist == null)
		{
			Debug.LogError("ParceClientRequestsFrom failed");
			return false;
		}

		// The plist root must be a string-keyed dictionary whose numbers unbox as int, or these
		// casts throw.
		var plistAsDictionary = (Dictionary<string, System.Object>) clientsRequestsFromPlist;
		MaxRequests = (int) plistAsDictionary["maxRequests"];
		var count = 0;
		// Only the first three values are used, as percentages for one, two or three matched
		// tastes; extra values are ignored, and any not supplied leave their field at 0.
		foreach (int reward in (List<System.Object>) plistAsDictionary["tastesMatchedRewards"])
		{
			if (count < 1)
				Match1TasteReward = reward;
			else if (count < 2)
				Match2TastesReward = reward;
			else if (count < 3)
				Match3TastesReward = reward;
			count++;
		}
		DiscoverTasteReward = (int) plistAsDictionary["discoverTasteReward"];
		MinimumChoices = (int) plistAsDictionary["minimumChoices"];
		MinimumChoicesStartingLevel = (int) plistAsDictionary["minimumChoicesStartingLevel"];

		// Entries are appended in file order, and level lookups later return the first entry with
		// a matching level.
		foreach (Dictionary<string, System.Object> levelDict in (List<System.Object>) plistAsDictionary["progression"])
		{
			var newClientRequestProgression = new ClientRequestProgression();
			newClientRequestProgression.cashReward = (int) levelDict["cashReward"];
			newClientRequestProgression.spReward = (int) levelDict["spReward"];
			newClientRequestProgression.level = (int) levelDict["level"];
			if (levelDict.ContainsKey("percentB"))
				newClientRequestProgression.percentB = (int) levelDict["percentB"];
			if (levelDict.ContainsKey("percentC"))
				newClientRequestProgression.percentC = (int) levelDict["percentC"];
			Progression.Add(newClientRequestProgression);
		}

		// From now on the design pool is rebuilt on each level-up.
		AppModel.Instance.PlayerProgress.onLevelUp += refreshRandomDesigns;

		return true;
	}

	private void refreshRandomDesigns()
	{
		var cmm = AppModel.Instance.ClothesModelManager;
		// Every unlocked model starts in the pool, and models are then dropped where one primary
		// trait is over-represented.
		var availableModels = cmm.GetUnlockedClothesModels(true); // all unlocked models available
		var primaryTrats = new List<Trait>();
		foreach (var aModel in availableModels)
		{
			var primaryTrait = aModel.GetPrimaryTrait();
			primaryTrats.Add(primaryTrait);
		}
		var modelCount = availableModels.Count;
		// Integer division caps how often one primary trait may appear. For example, 7 unlocked
		// models allow at most 1 model per trait, as do fewer than 4 models.
		var primaryTraitMaxOccurence = Math.Max(1, modelCount/4);

		// The HashSet visits each distinct primary trait once, while the inner loop counts its
		// occurrences in the full list.
		foreach (var pt in new HashSet<Trait>(primaryTrats))
		{
			var traitOccurred = 0;
			foreach (var pt2 in primaryTrats)
			{
				if (pt2.Equals(pt))
					traitOccurred++;
			}
			// Now check for this trait, if occurences exceeds maximum, remove it
			while (traitOccurred > primaryTraitMaxOccurence)
			{
				traitOccurred--;
				// A model carrying the trait is picked at random from the manager's list, so the
				// trimmed pool varies between refreshes.
				var tmpModels = cmm.GetClothesModelsWithTrait(pt);
				// If none were found, don't do anything
				if (tmpModels == null || tmpModels.Count <= 0)
					continue;

				var index = UnityEngine.Random.Range(0, tmpModels.Count);
				var modelToRemove = tmpModels[index];
				availableModels.Remove(modelToRemove);
			}
		}

		// The pool is replaced wholesale; getRandomDesign then draws from it without replacement.
		DesignPossibilities = availableModels;
	}

	public ClothesModel getRandomDesign()
	{
		// The pool is rebuilt only once it is empty, so designs do not repeat until all have been
		// handed out.
		if (DesignPossibilities.Count == 0)
			refreshRandomDesigns(); // It usually refreshes when the user Levels up but since it's available at level 0 we call it before
		var possibilities = DesignPossibilities;
		var index = UnityEngine.Random.Range(0, possibilities.Count);
		var design = possibilities[index];
		DesignPossibilities.Remove(design);
		return design;
	}

	public ClientRequestProgression GetClientRequestProgressionByLevel(int level)
	{
		foreach (var aLevel in Progression)
		{
			if (aLevel.level == level)
				return aLevel;
		}

		// Returns null when no entry has this level, so callers must handle levels missing from
		// the progression data.
		return null;
	}

	public ClientRequestProgression GetCurrentRequestProgression()
	{
		var level = AppModel.Instance.PlayerProgress.Level;
		return GetClientRequestProgressionByLevel(level);
	}

	// Tastes Matched with your current choices
	public List<ClientTaste> GetTastesMatched(ClientRequest clientRequest)
	{
		var client = clientRequest.RequestingClient;
		// Returns null rather than an empty list when there is no client or the client has no
		// tastes.
		if (client == null || client.GetTastes().Count <= 0)
			return null;

		// The request must already have a current design, because it is dereferenced here.
		var currentTraits = clientRequest.GetCurrentDesign().GetTraits();
		var listOfTastes = new List<ClientTaste>();
		foreach (var clientTaste in client.GetTastes())
		{
			var tasteTrait = clientTaste.TasteTrait;
			if (currentTraits.Contains(tasteTrait))
				listOfTastes.Add(clientTaste);
		}

		return listOfTastes;
	}

	public List<ClientTaste> GetNewTastesMatched(ClientRequest clientRequest)
	{
		var client = clientRequest.RequestingClient;
		if (client == null || client.GetTastes().Count <= 0)
			return null;

		var currentTraits = clientRequest.GetCurrentDesign().GetTraits();
		var listOfTastes = new List<ClientTaste>();
		foreach (var clientTaste in client.GetTastes())
		{
			//if this one is new...
			if (!clientTaste.Revealed)
			{
				var tasteTrait = clientTaste.TasteTrait;
				if (currentTraits.Contains(tasteTrait))
					listOfTastes.Add(clientTaste);
			}
		}

		return listOfTastes;
	}

	public void UserDone()
	{
		var designSubmitted = false;

		var designWizard = App.Controller.DesignWizard;
		var clientRequest = designWizard.GetCurrentClientRequest();

		// Check if user actually has chosen a design. If he hasn't tell the client that the user failed him.
		if (clientRequest.GetCurrentDesign() != null)
		{
			designSubmitted = true; // User has actually submitted a design.
			var client = clientRequest.RequestingClient;
			if (client != null)
			{
				// Rewards change only when a design was submitted and the client has tastes;
				// otherwise they stay as they were.
				if (client.GetTastes().Count > 0)
				{
					//get how many hits (includes new hits)
					var hits = GetTastesMatched(clientRequest);

					var numberOfNewTastesRevealed = 0;
					var numberOfHits = hits.Count;
					foreach (var hit in hits)
						if (!hit.Revealed)
							numberOfNewTastesRevealed++;

					var multiplier = 1.0f;

					// Four or more hits earn the same bonus as three.
					numberOfHits = Math.Min(numberOfHits, 3);
					switch (numberOfHits)
					{
						case 1:
							multiplier += Match1TasteReward * 0.01f;
							break;
						case 2:
							multiplier += Match2TastesReward * 0.01f;
							break;
						case 3:
							multiplier += Match3TastesReward * 0.01f;
							break;
						default: // 0 taste hits
							break;
					}

					// Each newly revealed taste adds its bonus on top of the hit bonus. Example:
					// Match2TastesReward 20 and DiscoverTasteReward 10, with two hits of which one
					// is new, give 1 + 0.2 + 0.1 = 1.3.
					multiplier += numberOfNewTastesRevealed * DiscoverTasteReward * 0.01f;

					var xp = clientRequest.XPReward * multiplier;
					var cash = clientRequest.CashReward * multiplier;
					// The scaled values are truncated and then rounded down to a multiple of 5: XP
					// 100 × 1.3 = 130 stays 130, and cash 47 × 1.3 = 61.1 becomes 60.
					var xpAsInts = ((int) xp/5)*5;
					var cashAsInts = ((int) cash/5)*5;
					clientRequest.XPReward = xpAsInts;
					clientRequest.CashReward = cashAsInts;

				}
			}
		}

		// The completion event fires even when no design was chosen; listeners tell the two cases
		// apart by Completed.
		clientRequest.Completed = designSubmitted;
		if (onClientRequestCompleted != null)
			onClientRequestCompleted(clientRequest);

		// Only commission-type requests also raise the premium event, and they raise it after the
		// general one.
		if (clientRequest.RequestType == ClientRequest.ClientRequestType.CommissionRequest && onPremiumClientRequestCompleted != null)
			onPremiumClientRequestCompleted();
	}

	// Called by the CommissionSystem
	public CommissionClientRequest CreateCommission(Client client)
	{
		var cmm = AppModel.Instance.ClothesModelManager;
		// Models that are not active are preferred; all models are used only when none of those
		// exist.
		var premiumDesigns = cmm.GetNotActiveClothesModels(true);
		var cr = new CommissionClientRequest();
		cr.RequestingClient = client;
		cr.SetupRequest();

		if (premiumDesigns.Count > 0) // Get random premium design
		{
			var index = UnityEngine.Random.Range(0, premiumDesigns.Count);
			var premiumDesign = premiumDesigns[index];
			cr.SpecificDesign = premiumDesign;
		}
		else
		{
			Debug.Log("At ClientrequestSystem->CreateCommission, premiumDesigns.Count <= 0");
			// No Premium designs
			// All designs
			var allFashionStyles = cmm.GetClothesModels(true);
			Debug.LogError("allAvailablePremiumDesigns = " + allFashionStyles.Count);

			ClothesModel fashionStyle = null;
			if (allFashionStyles != null && allFashionStyles.Count != 0)
			{
				var index = UnityEngine.Random.Range(0, allFashionStyles.Count);
				fashionStyle = allFashionStyles[index];
			}

			if (fashionStyle != null)
			{
				cr.SetupRequest();
				cr.SpecificDesign = fashionStyle;
				return cr;
			}

			Debug.LogError("Error at ClientrequestSystem->CreateCommission, premiumDesigns.Count(included non premium) <= 0");
			// Returns null when the manager has no models at all, so the caller must check for it.
			return null;
		}

		return cr;
	}
}
