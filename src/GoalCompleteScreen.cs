/*
 * Shows a completed goal as a popup with its final description and image, and turns on the coin or
 * gift-card particle emitter that matches the reward type. The close button destroys the popup
 * through the screens manager, and destroying it unloads unused assets.
 */
using UnityEngine;

public class GoalCompleteScreen : GenericScreenBase
{
    [SerializeField] private Button _closeButton;
    [SerializeField] private exSprite _prizeIcon;
    [SerializeField] private exSpriteFont _prizeLabel;
    [SerializeField] private GameObject _coinEmitter;
    [SerializeField] private GameObject _gcEmitter;
    [SerializeField] private exAtlas _atlas;

	private void Awake() 
	{
        _closeButton.onClick += b => App.UI.ScreensManager.DestroyScreenPopup();
	}

    public void Init(Goal goal)
    {
        _prizeLabel.text = goal.FinalDescription;
        _prizeIcon.SetSprite(_atlas, goal.FinalImage);

        // Any other reward type leaves both emitters in their serialized state.
        if (goal.RewardType == GoalRewardType.CoinsReward)
        {
            _coinEmitter.SetActive(true);
        }
        else if (goal.RewardType == GoalRewardType.GiftCardReward)
        {
            _gcEmitter.SetActive(true);
        }
    }

	void OnDestroy() 
    {
        Resources.UnloadUnusedAssets();
	}
}
