/*
 * Keeps one current goal for each of the short, medium and long terms and chooses the goal that
 * follows a collected one. For each term, ParsePlistForGoals loads an ordered list of usual goal
 * entries and a pool of random ones; these must be loaded before Setup or Deserialize creates
 * goals, because both can index them by term. Usual entries are taken in order, tracked by
 * _latestCompletedGoalIndex, and once they run out each new goal is drawn from the random pool.
 * Goal events are forwarded through GoalCompleted and GoalSkipped, and the state is saved and
 * restored through Serialize and Deserialize.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

public class GoalsManager : IPlistSerializable
{
  /// <summary>
  /// Per term, the ordered list of usual goal entries; goals are given in this order.
  /// </summary>
  protected Dictionary<GoalTerm, List<object>> _usualGoalsConfig;
  protected Dictionary<GoalTerm, List<object>> _ranmdomGoalsConfig;
  protected Dictionary<GoalTerm, Goal> _currentGoals;
  /// <summary>
  /// Per term, the index of the last usual entry taken; −1 means none has been taken, so the next
  /// goal comes from entry 0.
  /// </summary>
  protected Dictionary<GoalTerm, int> _latestCompletedGoalIndex;

  public event Action<Goal> GoalCompleted;
  public event Action<Goal> GoalSkipped;
  public event Action GoalCollected;

  public ReadOnlyCollection<Goal> CurrentGoals
  {
    get
    {
      // Returns a snapshot that later goal replacement does not change; its order is the
      // dictionary's Values order, which IndexOf also uses.
      return new List<Goal>(_currentGoals.Values).AsReadOnly();
    }
  }

  public bool IsAnyGoalComplete
  {
    get
    {
      return (_currentGoals.Values.FirstOrDefault(g => g.Completed) != null);
    }
  }

  public GoalsManager()
  {
    _usualGoalsConfig = new Dictionary<GoalTerm, List<object>>();
    _ranmdomGoalsConfig = new Dictionary<GoalTerm, List<object>>();
    _currentGoals = new Dictionary<GoalTerm, Goal>();
    _latestCompletedGoalIndex = new Dictionary<GoalTerm, int>();
    // All three keys are seeded, with null and −1, so that later indexer reads for any term find
    // an entry.
    _currentGoals[GoalTerm.ShortTerm] = null;
    _currentGoals[GoalTerm.MediumTerm] = null;
    _currentGoals[GoalTerm.LongTerm] = null;
    _latestCompletedGoalIndex[GoalTerm.ShortTerm] = -1;
    _latestCompletedGoalIndex[GoalTerm.MediumTerm] = -1;
    _latestCompletedGoalIndex[GoalTerm.LongTerm] = -1;
  }

  public void ParsePlistForGoals(string usualPlistFilename, string randomPlistFilename, GoalTerm term)
  {
    // Each file's root must be a dictionary holding a "goals" list of goal entries; calling this
    // again for a term replaces that term's lists.
    Dictionary<string, object> usualDict = (Dictionary<string, object>)PlistCS.Plist.readPlistSource(DiskTools.LoadTextFileFromResources(usualPlistFilename));
    Dictionary<string, object> randomDict = (Dictionary<string, object>)PlistCS.Plist.readPlistSource(DiskTools.LoadTextFileFromResources(randomPlistFilename));

    _usualGoalsConfig[term] = (List<object>)usualDict["goals"];
    _ranmdomGoalsConfig[term] = (List<object>)randomDict["goals"];
  }

  public void Setup()
  {
    SetupTerm(GoalTerm.ShortTerm);
    SetupTerm(GoalTerm.MediumTerm);
    SetupTerm(GoalTerm.LongTerm);
  }

  private void SetupTerm( GoalTerm goalTerm )
  {
    UnityEngine.Debug.Log("Setup Goal type "+goalTerm);
    // Resetting the index restarts the usual list from its first entry, and the old goal is
    // unsubscribed so it stops counting events before it is dropped.
    _latestCompletedGoalIndex[goalTerm] = -1;
    if (_currentGoals[goalTerm] != null)
    {
      _currentGoals[goalTerm].Unsubscribe();
    }
    _currentGoals[goalTerm] = null;
    ReplaceCompletedGoalByNewOrCreate(goalTerm);
  }

  public Dictionary<string, object> Serialize()
  {
    Dictionary<string, object> result = new Dictionary<string, object>();
    // Every term must hold a goal at this point, because Serialize is called on each one without a
    // null check; offsets are saved under separate "-offset" keys.
    result.Add("short-term", _currentGoals[GoalTerm.ShortTerm].Serialize());
    result.Add("medium-term", _currentGoals[GoalTerm.MediumTerm].Serialize());
    result.Add("long-term", _currentGoals[GoalTerm.LongTerm].Serialize());
    result.Add("short-term-offset", _latestCompletedGoalIndex[GoalTerm.ShortTerm]);
    result.Add("medium-term-offset", _latestCompletedGoalIndex[GoalTerm.MediumTerm]);
    result.Add("long-term-offset", _latestCompletedGoalIndex[GoalTerm.LongTerm]);
    return result;
  }

  public void Deserialize(Dictionary<string, object> data)
  {
    // Each term is restored on its own. A term missing from the save gets a fresh goal, while a
    // term that is present also needs its "-offset" entry.
    if (data.ContainsKey("short-term"))
    {
      DeserializeGoal((Dictionary<string, object>)data["short-term"], GoalTerm.ShortTerm);
      _latestCompletedGoalIndex[GoalTerm.ShortTerm] = (int)data["short-term-offset"];
    }
    else
    {
      SetupTerm(GoalTerm.ShortTerm);
    }
    if (data.ContainsKey("medium-term"))
    {
      DeserializeGoal((Dictionary<string, object>)data["medium-term"], GoalTerm.MediumTerm);
      _latestCompletedGoalIndex[GoalTerm.MediumTerm] = (int)data["medium-term-offset"];
    }
    else
    {
      SetupTerm(GoalTerm.MediumTerm);
    }
    if (data.ContainsKey("long-term"))
    {
      DeserializeGoal((Dictionary<string, object>)data["long-term"], GoalTerm.LongTerm);
      _latestCompletedGoalIndex[GoalTerm.LongTerm] = (int)data["long-term-offset"];
    }
    else
    {
      SetupTerm(GoalTerm.LongTerm);
    }
  }

  private void DeserializeGoal(Dictionary<string,object> data, GoalTerm term)
  {
    // The restored goal subscribes to game events inside Goal.Deserialize, so only the completion
    // and skip handlers are attached here. Without a "type" key, the current goal is left as it
    // is.
    if (data.ContainsKey("type"))
    {
      Goal goal = _currentGoals[term];
      if (goal != null)
      {
        goal.Unsubscribe();
      }
      // A type CreateGoal does not know is replaced by a random goal, so the term is not left null.
      goal = CreateGoal((string)data["type"], term);
      if (goal != null)
      {
        goal.Deserialize(data);
        goal.OnCompleted += OnGoalCompleted;
        goal.OnSkipped += OnGoalSkipped;
      }
      _currentGoals[term] = goal;
      if (goal == null)
      {
        CreateNextGoalWithTerm(term, true);
      }
    }
    else
    {
      UnityEngine.Debug.LogWarning(string.Format("Couldn't deserialize {0} goal. Leaving default one.", term));
    }
  }

  public void CollectGoal(Goal goal)
  {
    // Goals are matched by reference. A goal that is not completed stays in place, but
    // GoalCollected still fires.
    foreach (KeyValuePair<GoalTerm, Goal> g in _currentGoals)
    {
      if (g.Value == goal)
      {
        ReplaceCompletedGoalByNewOrCreate(g.Key);
        if (GoalCollected != null)
        {
          GoalCollected();
        }
        return;
      }
    }
    UnityEngine.Debug.LogError("Goal not found in collection");
  }

  private void ReplaceCompletedGoalByNewOrCreate(GoalTerm term)
  {
    if (_currentGoals.ContainsKey(term))
    {
      Goal goal = _currentGoals[term];
      // Only an empty or completed slot gets a new goal, so calling this for a term with an active
      // goal does nothing.
      if (goal == null || goal.Completed)
      {
        CreateNextGoalWithTerm(term, false);
        _currentGoals[term].PrintToDebugLog();
      }
    }
  }

  private void ReplaceCompletedGoalsByNewOrCreate()
  {
    ReplaceCompletedGoalByNewOrCreate(GoalTerm.ShortTerm);
    ReplaceCompletedGoalByNewOrCreate(GoalTerm.MediumTerm);
    ReplaceCompletedGoalByNewOrCreate(GoalTerm.LongTerm);
  }

  protected void CreateNextGoalWithTerm(GoalTerm term, bool forcedRandom)
  {
    Goal goal;
    // Usual entries are used in order until they run out, and after that every goal comes from the
    // random pool. Example: with 3 usual entries and an index of 2, 3 ≥ 3, so a random entry is
    // chosen.
    if (forcedRandom || _latestCompletedGoalIndex[term] + 1 >= _usualGoalsConfig[term].Count)
    {
      // Range's upper bound is exclusive, so every random entry can be picked. The engine's
      // generator goes on between calls, so a retry draws again.
      int randGoalIndex = UnityEngine.Random.Range(0, _ranmdomGoalsConfig[term].Count);
      goal = CreateGoalFromDictionary(_ranmdomGoalsConfig[term][randGoalIndex] as Dictionary<string, object>, true, term);
    }
    else
    {
      // The index advances before the goal is created, so a rejected usual entry is skipped for
      // good and the retry below takes the next entry.
      _latestCompletedGoalIndex[term]++;
      goal = CreateGoalFromDictionary(_usualGoalsConfig[term][_latestCompletedGoalIndex[term]] as Dictionary<string, object>, false, term);
    }

    // A rejected entry is retried by recursion with the same forcedRandom flag, and this repeats
    // until some entry yields a goal.
    if (goal == null)
    {
      CreateNextGoalWithTerm(term, forcedRandom);
      return;
    }

    Goal oldGoal = _currentGoals[term];
    if (oldGoal != null)
    {
      oldGoal.Unsubscribe();
    }

    // These handlers route the new goal's events to GoalCompleted and GoalSkipped; the goal
    // already subscribed to game events in CreateGoalFromDictionary.
    goal.OnCompleted += OnGoalCompleted;
    goal.OnSkipped += OnGoalSkipped;
    _currentGoals[term] = goal;
  }

  /// <summary>
  /// The steps run in order: build the goal by type, call InitFromDictionary, for random goals
  /// check PreconditionsMetForRandomization and call SetupRandomElements, then check
  /// PreconditionsMetForCreation. This order means the creation check sees the randomized Quantity,
  /// and any rejection returns null.
  /// </summary>
  protected Goal CreateGoalFromDictionary(Dictionary<string, object> dict, bool random, GoalTerm term)
  {
    Goal goal = null;
    string type = (string)dict["type"];
    UnityEngine.Debug.Log("Goal type = " + type);
    goal = CreateGoal(type,term);

    if (goal != null)
    {
      goal.InitFromDictionary(dict, random);
    }
    if (goal != null && random && !goal.PreconditionsMetForRandomization())
    {
      UnityEngine.Debug.LogWarning("PreconditionsMetForRandomization == false");
      goal.PrintToDebugLog();
      goal = null;
    }
    if (goal != null && random)
    {
      goal.SetupRandomElements();
    }
    if (goal != null && !goal.PreconditionsMetForCreation())
    {
      UnityEngine.Debug.LogWarning("PreconditionsMetForCreation == false");
      goal.PrintToDebugLog();
      goal = null;
    }
    // Only a supported goal is subscribed, so the null returned for an unsupported one listens to
    // nothing.
    if (goal != null && goal.Supported)
    {
      goal.Subscribe();
    }
    if (goal == null || !goal.Supported)
    {
      if (goal != null)
      {
        goal.PrintToDebugLog();
        UnityEngine.Debug.LogWarning("Goal do not supported.");
      }
      else
      {
        UnityEngine.Debug.LogWarning(type + "Goal hasn't been created.");
      }
      return null;
    }
    return goal;
  }

  /// <summary>
  /// Maps a config type string to a new goal carrying the given term; CreateOutfit,
  /// FacebookCommission and unknown types give null, which callers treat as a rejection.
  /// </summary>
  protected Goal CreateGoal(string type, GoalTerm term)
  {
    Goal result = null;
    if (type.Equals("PurchaseBoutiqueFloor"))
    {
      result = new PurchaseBoutiqueFloorGoal();
    }
    else if (type.Equals("Tutorial"))
    {
      result = new TutorialGoal();
    }
    else if (type.Equals("BuyClothesRack"))
    {
      result = new BuyClothesRackGoal();
    }
    else if (type.Equals("Complete"))
    {
      result = new CompleteGoal();
    }
    else if (type.Equals("Coin"))
    {
      result = new CoinsGoal();
    }
    else if (type.Equals("DesignNewPieces"))
    {
      result = new DesignNewPiecesGoal();
    }
    else if (type.Equals("CreateOutfit"))
    {
      result = null; // not supported
    }
    else if (type.Equals("StockWithProductionLevel"))
    {
      result = new StockWithProductionLevelGoal();
    }
    else if (type.Equals("LevelUp"))
    {
      result = new LevelUpGoal();
    }
    else if (type.Equals("MeetClient"))
    {
      result = new MeetClientGoal();
    }
    else if (type.Equals("FacebookCommission"))
    {
      result = null; //not supported
    }
    else if (type.Equals("PremiumCommission"))
    {
      result = new PremiumCommissionGoal();
    }
    else if (type.Equals("Use"))
    {
      result = new UseGoal();
    }
    else if (type.Equals("BuySpecificDesign"))
    {
      result = new BuySpecificDesigneGoal();
    }
    else if (type.Equals("Rush"))
    {
      result = new RushGoal();
    }
    else if (type.Equals("Purchase"))
    {
      result = new PurchaseGoal();
    }
    else if (type.Equals("DesignUsingDecorations"))
    {
      result = new DesignUsingDecorationsGoal();
    }
    else if (type.Equals("Design"))
    {
      result = new DesignGoal();
    }
    else if (type.Equals("Tip"))
    {
      result = new TipGoal();
    }
    else if (type.Equals("StylePoints"))
    {
      result = new StylePointsGoal();
    }
    else if (type.Equals("ClientRequestForUniqueClients"))
    {
      result = new ClientRequestForUniqueClientsGoal();
    }
    else if (type.Equals("UseForClient"))
    {
      result = new UseForClientGoal();
    }
    else
    {
      UnityEngine.Debug.LogWarning("Goal not implemented: " + type);
    }
    if (result != null)
    {
      result.Term = term;
    }
    return result;
  }

  private void OnGoalCompleted(Goal goal)
  {
    if (GoalCompleted != null)
      GoalCompleted(goal);
  }

  private void OnGoalSkipped(Goal goal)
  {
    if (GoalSkipped != null)
      GoalSkipped(goal);
  }

  /// <summary>
  /// Goals are matched with Equals. After the slot is cleared, ReplaceCompletedGoalsByNewOrCreate
  /// fills it and also replaces any other term whose goal is completed.
  /// </summary>
  public void CancelGoal(Goal goal)
  {
    foreach (KeyValuePair<GoalTerm, Goal> g in _currentGoals)
    {
      if (g.Value.Equals(goal))
      {
        _currentGoals[g.Key].Unsubscribe();
        _currentGoals[g.Key] = null;
        ReplaceCompletedGoalsByNewOrCreate();
        break;
      }
    }
  }

  /// <summary>
  /// Returns the index within the same Values order that CurrentGoals lists, or −1 if the goal is
  /// not current.
  /// </summary>
  public int IndexOf(Goal goal)
  {
    return new List<Goal>(_currentGoals.Values).IndexOf(goal);
  }
}
