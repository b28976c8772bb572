using System;
using UnityEngine;

/// <summary>
/// One bonus task: its description, progress and reward, a button to finish it for gift cards and,
/// once it is complete, a button to collect the reward.
/// </summary>
public class GoalUI : MonoBehaviour
{
    [SerializeField]
    private exSpriteFont _descriptionLabel;
    [SerializeField]
    private exSpriteFont _progressLabel;
    [SerializeField]
    private exSpriteFont _rewardLabel;
    [SerializeField]
    private Button _completeForGCButton;
    [SerializeField]
    private Button _collectButton;
    /// <summary>
    /// Where the reward items fly out from when the reward is collected.
    /// </summary>
    [SerializeField]
    private Transform _rewardPivot;

    public event Action<Goal> CompletedForGC;
    public event Action<Goal> RewardCollected;

    public Goal Goal { get; private set; }

    public Vector3 SpawnPosition
    {
        get { return _rewardPivot.position; }
    }

    private void Awake()
    {
        _completeForGCButton.onClick += b =>
        {
            if (CompletedForGC != null)
            {
                CompletedForGC(Goal);
            }
        };
        _collectButton.onClick += b =>
        {
            if (RewardCollected != null)
            {
                RewardCollected(Goal);
            }
        };
    }

    public void Init(Goal goal)
    {
        Goal = goal;
        _descriptionLabel.text = goal.Description;
        _progressLabel.text = goal.QuantityCompleted + "/" + goal.Quantity;
        _rewardLabel.text = goal.FinalDescription;
        if (goal.Completed)
        {
            _completeForGCButton.Hide();
            _collectButton.ShowAndEnable();
        }
        else
        {
            _collectButton.Hide();
            _completeForGCButton.ShowAndEnable();
            _completeForGCButton.label = goal.GetTotalCostToRush().ToString();
        }
    }
}
