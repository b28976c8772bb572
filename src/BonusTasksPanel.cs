/*
 * Shows the three current goals in a grid of GoalUI slots and drives the flow of finishing one. A
 * goal that is finished with Gift Cards, or whose reward is collected, opens a tap-rewards screen.
 * When that screen reports Done, a goal-complete screen opens, the goal is collected from
 * GoalsManager and the slots are refilled. Slots are matched to goals by index, both in
 * UpdateGoals and when GoalsManager raises GoalCompleted.
 */
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

public class BonusTasksPanel : GenericPanel {
    [SerializeField]
    private Grid _goalGrid;
    /// <summary>
    /// Filled in Start in hierarchy order; slot i shows CurrentGoals[i].
    /// </summary>
    private GoalUI[] _goalUIs;
    /// <summary>
    /// The goal whose tap-rewards screen is open, kept until that screen's Done event reaches
    /// OnRewardsCollected.
    /// </summary>
    private Goal _goal;

    public override string Name {
        get {
            return "Bonus Tasks";
        }
    }

    private void Start() {
        _goalUIs = _goalGrid.GetComponentsInChildren<GoalUI>();
        foreach (GoalUI goalUi in _goalUIs) {
            goalUi.CompletedForGC += OnTaskCompletedForGC;
            goalUi.RewardCollected += OnTaskRewardCollected;
        }
        UpdateGoals();
        AppModel.Instance.GoalsManager.GoalCompleted += OnGoalCompleted;
    }

    private void OnTaskCompletedForGC(Goal goal) {
        // The cost is read once, so the amount charged on Yes is the same one shown in the prompt.
        int gc = goal.GetTotalCostToRush();
        Popup.Show("Complete Task",
            string.Format("Would you like to spend {0} Gift Cards to instantly complete this task?", gc),
            "No", "Yes", null,
            () => {
                // Nothing is rushed unless the spend succeeds; otherwise the player is offered
                // more Gift Cards.
                if (AppModel.Instance.PlayerProgress.SpendGiftCards(gc)) {
                    goal.RushComplete();

                    ShowGoalTapRewardsScreen(goal);
                } else {
                    App.Controller.MarketController.ShowGetMorePopup(
                        MarketController.GetMoreType.GiftCards,
                        "You do not have enough Gift Cards to complete this task.");
                }
            });
    }

    private void OnTaskRewardCollected(Goal goal) {
        ShowGoalTapRewardsScreen(goal);
    }

    private void UpdateGoals() {
        ReadOnlyCollection<Goal> goals = AppModel.Instance.GoalsManager.CurrentGoals;
        // Exactly three goals are expected, one per slot; any other count is logged and leaves the
        // slots unchanged.
        if (goals.Count != 3) {
            Debug.LogError("Invalid goals count: " + goals.Count);
            return;
        }

        for (int i = 0; i < goals.Count; i++) {
            _goalUIs[i].Init(goals[i]);
        }
    }

    private void ShowGoalTapRewardsScreen(Goal goal) {
        App.Controller.AudioController.PlaySound(SoundCode.StartSales);

        _goal = goal;
        GoalTapRewardsScreen tapRewardsScreen =
            (GoalTapRewardsScreen) App.UI.ScreensManager.CreateScreenPopup("Goal Tap Rewards Screen");
        // SingleOrDefault returns null when no slot shows this goal.
        GoalUI goalUI = _goalUIs.SingleOrDefault(x => x.Goal == goal);
        if (goalUI == null) {
            Debug.LogError("Invalid goalUI");
            return;
        }
        tapRewardsScreen.Init(goal, goalUI.SpawnPosition);
        tapRewardsScreen.Done += OnRewardsCollected;
    }

    private void ShowGoalCompleteScreen(Goal goal) {
        GoalCompleteScreen goalCompleteScreen =
            (GoalCompleteScreen) App.UI.ScreensManager.CreateScreenPopup("Goal Complete Screen");
        goalCompleteScreen.Init(goal);

        // Collecting before UpdateGoals lets the refill pick up whatever goals GoalsManager now
        // lists.
        AppModel.Instance.GoalsManager.CollectGoal(goal);
        UpdateGoals();
    }

    private void OnRewardsCollected() {
        ShowGoalCompleteScreen(_goal);
    }

    private void OnGoalCompleted(Goal goal) {
        _goalUIs[AppModel.Instance.GoalsManager.IndexOf(goal)].Init(goal);
    }

    private void OnDestroy() {
        // GoalsManager hangs off the AppModel singleton, so the handler is removed here to stop
        // calls into a destroyed panel.
        AppModel.Instance.GoalsManager.GoalCompleted -= OnGoalCompleted;
    }
}
