/*
 * Runs the boutique screen: it builds one rack view per pivot, copies the current floor's rack
 * state onto them, and sends rack taps to unlock warnings, purchase prompts or sale wizards. Sale
 * wizards are stored per floor and rack, and the rack views are shared by every floor. Elevator
 * events disable the racks while a floor change runs, swap which floor's wizards are visible, and
 * re-enable the racks once the doors open on a purchased floor. The screen fades with the slide
 * menu position and shows a free gift cards button when every rack is dressed and the player
 * cannot afford a purchase of 4.
 */
using System;
using UnityEngine;

public class BoutiqueScreen : MainGenericScreen
{
	public static event Action OnRackPurchase;
	
	[SerializeField]
	SalePopup _salePopup;
	[SerializeField] Elevator _elevator;

	[SerializeField] RackView _rackPrefab;
	[SerializeField] Transform[] _rackPivots;
	RackView[] _rackViews = new RackView[3];
	ClothesRack _purchasingRack;
	
	/// <summary>
	/// Indexed [floor, rack]; a null slot means no sale wizard has been created for that rack.
	/// </summary>
	SaleWizard[,] _saleWizards = new SaleWizard[5, 3];

	float _prevAlpha;

	GameObject boutique;
	Boutique boutiqueModel;
	Transform sliderMenu;

	[SerializeField] Button _freeGiftCardsButton;
	bool _isRewardBoxOnScreen;

	public override bool AllowSwipe
	{
		get
		{
			return !_elevator.IsAnimationPlaying && !_isRewardBoxOnScreen;
		}
	}

	public override void Start()
	{
		boutiqueModel = AppModel.Instance.Boutique;
		AppModel.Instance.PlayerProgress.onLevelUp += BoutiqueScreen_LevelUp;
		
		Elevator.FloorChange += Elevator_FloorChange;
		Elevator.FloorChanged += Elevator_FloorChanged;
		Elevator.FloorPurchased += Elevator_FloorPurchased;
		Elevator.DoorOpened += Elevator_DoorOpened;

		_freeGiftCardsButton.onClick += OnFreeGiftCardsButton;
		_freeGiftCardsButton.Hide();

		ScreenID = "BoutiqueScreen";
		setScreenName(ScreenNames.BOUTIQUE_SCREEN);
		setHint(NewbieHintKey.BoutiqueScreenHint);
		SetShowGoods(true);
		SetShowExp(true);
		sliderMenu = GameObject.Find("SlideMenu").transform;
		gameObject.transform.position = gameObject.AlignPosition(AlignHorizontal.LEFT,
			AlignVertical.TOP);
		// Rack views must exist before RefreshView and RestoreSaleWizards, because both index
		// _rackViews.
		InstantiateRackViews();
		RefreshView();
		RestoreSaleWizards();
		RewardBox.onRewardBoxCountChanged += RewardBox_RewardBoxCountChanged;
		base.Start();
	}

	void LateUpdate()
	{
		UpdateAlpha();
	}

	protected override bool OnBack()
	{
		App.UI.SlideMenu.SlideToPrev();
		return false;
	}

	void RestoreSaleWizards()
	{
		// Rebuilds wizards for every rack that has a running SaleProcess. The views are shared
		// across floors, so wizards of other floors are hidden right away.
		for (int i = 0; i < boutiqueModel.boutiqueFloors.Count; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				ClothesRack rackModel = boutiqueModel.boutiqueFloors[i].clothesRacks[j];
				if (rackModel.SaleProcess != null)
				{
					_saleWizards[i, j] = SaleWizard.Create(rackModel, _rackViews[j], _salePopup);
					if (i != boutiqueModel.currentFloorNumber) _saleWizards[i, j].Hide();
				}
			}
		}
	}

	void InstantiateRackViews()
	{
		for (int i = 0; i < _rackPivots.Length; i++)
		{
			var rackView = (RackView)GameObject.Instantiate(_rackPrefab);
			rackView.number = i;
			rackView.SetParent(_rackPivots[i]);
			rackView.onClick += Rack_onClick;
			_rackViews[i] = rackView;
			rackView.Dressed += CheckShouldShowFreeGiftCardsButton;
		}
		
		_rackViews[0].GetComponentInChildren<Button>().ButtonTag = ButtonTag.Boutique_Mannequin;
	}

	void UpdateAlpha()
	{
		// With w as itemWidthWithGap, alpha = 1 - (4w + x) / w, so the slider at x = -4w gives 1
		// and at x = -3w gives 0.
		float alpha = 1 - ((GlobalVars.itemWidthWithGap * 4f) + sliderMenu.position.x) / GlobalVars.itemWidthWithGap;
		// Skipping unchanged values avoids re-applying alpha to every child on each frame.
		if (Mathf.Approximately(_prevAlpha, alpha))
			return;
		_prevAlpha = alpha;

		gameObject.SetAllExChildAlpha(alpha);
	}

	void RefreshView()
	{
		// Only the current floor is mirrored; rack i of any floor maps onto rack view i.
		var racks = boutiqueModel.currentFloor.clothesRacks;
		for (int i = 0; i < racks.Count; i++)
		{
			RackView rackView = _rackViews[i];
			ClothesRack rackModel = racks[i];
			rackView.isPurchased = rackModel.Purchased;
			rackView.isLocked = !rackModel.Unlocked;
		}
		
		CheckShouldShowFreeGiftCardsButton();
	}

	void Elevator_FloorPurchased()
	{
		App.Controller.AudioController.PlaySound(SoundCode.StockRack);
		foreach (RackView rackView in _rackViews)
		{
			rackView.IsEnabled = true;
		}
	}

	void Elevator_FloorChange(int currentFloor)
	{
		foreach (RackView rackView in _rackViews)
		{
			rackView.IsEnabled = false;
		}
	}

	void Elevator_FloorChanged(int previousFloor, int currentFloor)
	{
		RefreshView();
		// Racks stay disabled until the door opens. The previous floor's wizards are hidden and
		// the new floor's wizards are shown.
		for (int i = 0; i < 3; i++)
		{
			_rackViews[i].IsEnabled = false;
			if (_saleWizards[previousFloor, i] != null)
			{
				_saleWizards[previousFloor, i].Hide();
			}
			if (_saleWizards[currentFloor, i] != null)
			{
				_saleWizards[currentFloor, i].Show();
			}
		}
	}

	void Elevator_DoorOpened(int currentFloor)
	{
		foreach (RackView rackView in _rackViews)
		{
			// Racks on a floor that is not purchased stay disabled behind the for-sale overlay.
			rackView.IsEnabled = boutiqueModel.currentFloor.Purchased;
		}
	}

	void RewardBox_RewardBoxCountChanged(int count)
	{
		// A non-zero count blocks swiping and moves the buttons off screen. They only come back if
		// the level-up panel is not showing.
		_isRewardBoxOnScreen = count != 0;
		if (count == 0)
		{
			if (!App.UI.LevelUpPanel.IsVisible)
			{
				Button.SetChildrenOnScreen(this);
			}
		}
		else
		{
			Button.SetChildrenOffScreen(this);
		}
	}

	void Rack_onClick(RackView rackView)
	{
		CheckShouldShowFreeGiftCardsButton();
		
		int floorNumber = boutiqueModel.currentFloorNumber;
		int rackNumber = rackView.number;
		ClothesRack currentRackModel = boutiqueModel.currentFloor.clothesRacks[rackNumber];

		// Checks run in order: an active sale ignores the tap, a locked rack warns, an unbought
		// rack starts a purchase, and an empty portfolio warns. Only after all of these is a
		// wizard created, and only once per slot.
		if (currentRackModel.SaleProcess != null) return;
		if (!currentRackModel.Unlocked)
		{
			string message = string.Format("Rack will unlock at level {0}.", currentRackModel.LevelRequired);
			Popup.ShowWarning("Rack not unlocked", message);
			return;
		}

		if (!currentRackModel.Purchased)
		{
			PurchaseRack(currentRackModel);
			return;
		}
		if (AppModel.Instance.PortfolioManager.isEmpty)
		{
			Popup.ShowWarning("No Designs",
				"You don't have any designs. Create a design so you can put it on the mannequin.");
			return;
		}

		if (_saleWizards[floorNumber, rackNumber] == null)
		{
			_saleWizards[floorNumber, rackNumber] = SaleWizard.Create(currentRackModel, rackView, _salePopup);
		}
	}

	void BoutiqueScreen_LevelUp()
	{
		RefreshView();
	}

	void PurchaseRack(ClothesRack rackModel)
	{
		// Cash is checked before the confirmation, and the rack is kept in _purchasingRack because
		// the popup callback takes no arguments.
		if (rackModel.PurchaseCost > AppModel.Instance.PlayerProgress.Cash)
		{
			Popup.ShowWarning("Not enough currency", "You do not have 100 coins\nneeded to purchase this rack.");
			return;
		}
		_purchasingRack = rackModel;
		string msg = String.Format("Do you want to purchase this rack for {0} Coins?", rackModel.PurchaseCost);
		Popup.Show("Purchase Rack", msg, "No", "Yes", null, OnPurchaseConfirmed);
	}

	void OnPurchaseConfirmed()
	{
		App.Controller.AudioController.PlaySound(SoundCode.StockRack);
		AppModel.Instance.PlayerProgress.SpendCash(_purchasingRack.PurchaseCost);
		_purchasingRack.Purchased = true;
		// Listeners run after Purchased is set, so they see the rack as bought; RefreshView then
		// redraws it.
		if (OnRackPurchase != null) OnRackPurchase();
		RefreshView();
	}

	public override void OnLostFocus ()
	{
		// Only the current floor's wizards are visible, so only they need hiding here and showing
		// again in OnPreFocus.
		int floorNumber = boutiqueModel.currentFloorNumber;
		for (int i = 0; i < 3; i++)
		{
			SaleWizard wizard = _saleWizards[floorNumber, i];
			if (wizard != null) wizard.Hide();
		}

		base.OnLostFocus ();
	}

	public override void OnPreFocus ()
	{
		base.OnPreFocus ();
		int floorNumber = boutiqueModel.currentFloorNumber;
		for (int i = 0; i < 3; i++)
		{
			SaleWizard wizard = _saleWizards[floorNumber, i];
			if (wizard != null) wizard.Show();
		}
	}

	/// <summary>
	/// Also runs on every rack view's Dressed event and on each rack tap.
	/// </summary>
	void CheckShouldShowFreeGiftCardsButton()
	{
		PlayerProgress progress = AppModel.Instance.PlayerProgress;

		bool allRacksDressed = true;
		foreach (var rackView in _rackViews)
		{
			if (!rackView.IsDressed)
			{
				allRacksDressed = false;
			}
		}

		if (!progress.CanAffordCreditCardPurchase(4) && allRacksDressed)
		{
			_freeGiftCardsButton.ShowAndEnable();
		}
		else
		{
			_freeGiftCardsButton.Hide();
		}
	}

	void OnFreeGiftCardsButton(Button button)
	{
		App.Controller.MarketController.OnFreeGiftCards();
	}
}
