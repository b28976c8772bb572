using System;
using UnityEngine;

/// <summary>
/// Popup screen of a collected goal's reward items, scattered around the goal; each tap pays one
/// item. When all are taken the popup goes and Done is raised.
/// </summary>
public class GoalTapRewardsScreen : GenericScreenBase
{
    /// <summary>
    /// One item prefab per GoalRewardType, in the enum's order.
    /// </summary>
    [SerializeField]
    private Button[] _rewardItemPrefabs;
    /// <summary>
    /// Items are scattered up to this far from the spawn position on each axis.
    /// </summary>
    [SerializeField]
    private float _spread = 150f;

    public event Action Done;

    private Goal _goal;
    private int _itemsLeft;

    public override float ZPosition
    {
        get { return -80; }
    }

    public void Init(Goal goal, Vector3 spawnPosition)
    {
        _goal = goal;
        _itemsLeft = goal.RewardItemCount;
        for (int i = 0; i < _itemsLeft; i++)
        {
            Button item = Spawner.Instantiate(_rewardItemPrefabs[(int)goal.RewardType], transform, new Vector3(spawnPosition.x + UnityEngine.Random.Range(-_spread, _spread),
                spawnPosition.y + UnityEngine.Random.Range(-_spread, _spread), transform.position.z), false);
            item.onClick += Item_Click;
        }
    }

    private void Item_Click(Button item)
    {
        item.Destroy();
        App.Controller.AudioController.PlaySound(SoundCode.CollectAwards);
        _goal.GiveRewardForItem();
        _itemsLeft--;
        if (_itemsLeft == 0)
        {
            // The popup is removed before listeners run, so they may open the next one.
            App.UI.ScreensManager.DestroyScreenPopup();
            if (Done != null)
            {
                Done();
            }
        }
    }
}
