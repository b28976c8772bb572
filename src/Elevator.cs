/*
 * Runs the boutique elevator. The up and down arrows move currentFloorNumber within 0 to 4 and
 * start an Open animation: the bars slide in, then two loading panels meet at the screen centre.
 * At that point LoadFloor applies the new floor and raises FloorChanged. Close then pulls the
 * panels apart and slides the bars off, raises DoorOpened and re-enables input. The static events
 * let screens react to each phase. Tapping a floor that is not purchased offers to buy it with
 * coins or gift cards through popups. Every child object is found in links by its ElevatorChild
 * index, so the inspector order must match that enum.
 */
using System;
using UnityEngine;

public class Elevator : MonoBehaviour
{
	Boutique _boutique;
	public CurrentAnimation _currentAnimation;
	/// <summary>
	/// In Open, false is the bars phase and true is the panels phase; in Close, true is the panels
	/// phase and false is the bars phase.
	/// </summary>
	bool _curtain;

	[SerializeField]
	Button _downButton;
	[SerializeField]
	Button _floorForSale;
	[SerializeField]
	bool _floorIsLoaded = true;

	public GameObject[] links;

	/// <summary>
	/// Set just before currentFloorNumber changes, so FloorChanged can report both floors.
	/// </summary>
	int _previousFloorNumber = -1;
	float _timer;
	[SerializeField]
	Button _upButton;
	float _width;
	/// <summary>
	/// Screen left edge, captured during Open and reused by Close.
	/// </summary>
	float _x;

	public static event Action<int> FloorChange;
	public static event Action<int, int> FloorChanged;
	public static event Action<int> DoorOpened;
	public static event Action FloorPurchased;
	
	public bool IsAnimationPlaying { get; private set; }

	void Awake()
	{
		IsAnimationPlaying = false;
	}
	void Start()
	{
		_boutique = AppModel.Instance.Boutique;
		_currentAnimation = CurrentAnimation.None;
		DeactivateAnimObjects();
		SetData();
		_floorForSale.onClick += FloorForSale_onClick;
		_upButton.onClick += UpButton_onClick;
		_downButton.onClick += DownButton_onClick;
	}
	

	public void SetData()
	{
		_curtain = false;
		_floorIsLoaded = false;
		_width = MainCamera.Instance.ScreenRect.width;
		// Starting layout, for example with width 800 and the elevator at x 0: panel R at 800 and
		// panel L at -400, each 400 wide, and the bars at -800, so all of them start off screen.
		links[(int)ElevatorChild.LoadingR].GetComponent<exSprite>().width = _width/2;
		links[(int)ElevatorChild.LoadingL].GetComponent<exSprite>().width = _width/2;
		links[(int)ElevatorChild.ElevatorBars].GetComponent<exSprite>().width = _width;
		links[(int)ElevatorChild.FloorForSale].GetComponent<exSprite>().width = _width;
		links[(int)ElevatorChild.FloorForSale].SetActive(false);
		links[(int)ElevatorChild.GreyScreen].transform.localPosition = new Vector3(_width,links[(int)ElevatorChild.GreyScreen].transform.localPosition.y,
			links[(int)ElevatorChild.GreyScreen].transform.localPosition.z);
		links[(int)ElevatorChild.GreyScreen].SetActive(false);
		links[(int)ElevatorChild.ElevatorBars].transform.position = new Vector3(gameObject.transform.position.x - _width,
			links[(int)ElevatorChild.ElevatorBars].transform.position.y, links[(int)ElevatorChild.ElevatorBars].transform.position.z);
		links[(int)ElevatorChild.FloorForSale].transform.position = new Vector3(gameObject.transform.position.x,
			links[(int)ElevatorChild.FloorForSale].transform.position.y, links[(int)ElevatorChild.FloorForSale].transform.position.z);
		links[(int)ElevatorChild.LoadingR].transform.position = new Vector3(_width + gameObject.transform.position.x,
			links[(int)ElevatorChild.LoadingR].transform.position.y, links[(int)ElevatorChild.LoadingR].transform.position.z);
		links[(int)ElevatorChild.LoadingL].transform.position = new Vector3(-_width/2 + gameObject.transform.position.x,
			links[(int)ElevatorChild.LoadingL].transform.position.y, links[(int)ElevatorChild.LoadingL].transform.position.z);
	}

	public void Animation(CurrentAnimation animation)
	{
		// Only sets state and activates the moving objects; Update moves them each frame.
		_currentAnimation = animation;
		links[(int)ElevatorChild.ElevatorBars].SetActive(true);
		links[(int)ElevatorChild.LoadingR].SetActive(true);
		links[(int)ElevatorChild.LoadingL].SetActive(true);
	}

	public void DeactivateAnimObjects()
	{
		links[(int)ElevatorChild.ElevatorBars].SetActive(false);
		links[(int)ElevatorChild.LoadingR].SetActive(false);
		links[(int)ElevatorChild.LoadingL].SetActive(false);
	}

	public void LoadFloor()
	{
		// A floor that is not purchased shows the for-sale overlay; otherwise FloorPurchased is
		// raised before FloorChanged.
		SetCurrentFloorLocked(!AppModel.Instance.Boutique.boutiqueFloors[_boutique.currentFloorNumber].Purchased);
		links[(int)ElevatorChild.FloorForSale].GetComponent<exSprite>().width = _width;
		UpdateFloorLabel(_boutique.currentFloorNumber);
		FloorChanged(_previousFloorNumber, _boutique.currentFloorNumber);
	}

	void Update()
	{
		var animTime = 2f;
		switch (_currentAnimation)
		{
			case CurrentAnimation.Open:
				_x = MainCamera.Instance.ScreenRect.x;
				_timer += Time.deltaTime;

				if (!_curtain)
				{
					// The lerp starts from the bars' current x each frame, so they ease toward x
					// 20. After 0.3 s the panels phase starts with the timer reset.
					links[(int)ElevatorChild.ElevatorBars].transform.position = new Vector3(Mathf.Lerp(links[(int)ElevatorChild.ElevatorBars].transform.position.x,
						20, _timer * animTime), links[(int)ElevatorChild.ElevatorBars].transform.position.y,
						links[(int)ElevatorChild.ElevatorBars].transform.position.z);
					if (_timer > 0.3f)
					{
						_curtain = true;
						_timer = 0;
					}
				}
				else
				{
					// t = timer * 2, so both panels reach the centre x + width / 2 after 0.5 s.
					// With x 0 and width 800, both end at 400.
					links[(int)ElevatorChild.LoadingR].transform.position = new Vector3(Mathf.Lerp(_width,
						_x + _width/2, _timer * animTime),
						links[(int)ElevatorChild.LoadingR].transform.position.y, links[(int)ElevatorChild.LoadingR].transform.position.z);
					links[(int)ElevatorChild.LoadingL].transform.position = new Vector3(Mathf.Lerp(_x,
						_x + _width/2, _timer * animTime),
						links[(int)ElevatorChild.LoadingL].transform.position.y, links[(int)ElevatorChild.LoadingL].transform.position.z);
					if (Mathf.RoundToInt(links[(int)ElevatorChild.LoadingL].transform.position.x) == Mathf.RoundToInt(_x + _width/2))
					{
						// Even after the panels meet, the floor loads only once the timer passes 1
						// s, which holds the closed doors on screen briefly.
						if (_timer > 1)
							_floorIsLoaded = true;

						if (_floorIsLoaded)
						{
							LoadFloor();
							// The switch to Close happens in the same frame as the load, so the
							// panels start reopening on the next Update.
							_currentAnimation = CurrentAnimation.Close;
							_timer = 0;
							_curtain = true;
							App.Controller.AudioController.PlaySound(SoundCode.ElevatorDoorOpen);
						}
					}
				}
				break;
			case CurrentAnimation.Close:
				_timer += Time.deltaTime;
				if (_curtain)
				{
					// The panels return from the centre to the edges. When panel L is within 0.005
					// of the left edge, the bars phase begins.
					links[(int)ElevatorChild.LoadingR].transform.position = new Vector3(Mathf.Lerp(_x + _width/2, _width + _x,
						_timer * animTime), links[(int)ElevatorChild.LoadingR].transform.position.y,
						links[(int)ElevatorChild.LoadingR].transform.position.z);
					links[(int)ElevatorChild.LoadingL].transform.position = new Vector3(Mathf.Lerp(_x + _width/2, _x,
						_timer * animTime), links[(int)ElevatorChild.LoadingL].transform.position.y,
						links[(int)ElevatorChild.LoadingL].transform.position.z);
					if (links[(int)ElevatorChild.LoadingL].transform.position.x <= _x + 0.005f)
					{
						_curtain = false;
						_timer = 0;
					}
				}
				else
				{
					links[(int)ElevatorChild.ElevatorBars].transform.position = new Vector3(Mathf.Lerp(_x, -_width - 100, _timer * animTime),
						links[(int)ElevatorChild.ElevatorBars].transform.position.y, links[(int)ElevatorChild.ElevatorBars].transform.position.z);
					// Lerp's t reaches 1 after 0.5 s at animTime 2; the small tolerance lets the bars
					// count as out even if rounding keeps the Lerp off the target.
					if (links[(int)ElevatorChild.ElevatorBars].transform.position.x <= -_width - 100 + 0.005f)
					{
						_currentAnimation = CurrentAnimation.None;
						_timer = 0;
						_floorIsLoaded = false;
						DeactivateAnimObjects();
						// Invoked without a null check. The GUI and the arrows are re-enabled only
						// at the end of the whole animation.
						DoorOpened(_boutique.currentFloorNumber);
						IsAnimationPlaying = false;
						SetButtonsLocked(false);
						App.UI.MainGuiManager.IsActive = true;
					}
				}
				break;
		}
	}

	void UpdateFloorLabel(int floorNumber)
	{
		// Floors are stored from 0, so floor 0 is shown as "1".
		links[(int)ElevatorChild.FloorText].GetComponent<exSpriteFont>().text = (floorNumber + 1).ToString();
	}

	void SetButtonsLocked(bool locked)
	{
		// Turning off the arrow colliders stops taps from reaching the arrows while an animation
		// runs.
		links[(int)ElevatorChild.ArrowUP].collider.enabled = links[(int)ElevatorChild.ArrowDown].collider.enabled = !locked;
	}

	void SetCurrentFloorLocked(bool locked)
	{
		links[(int)ElevatorChild.FloorForSale].SetActive(locked);
		links[(int)ElevatorChild.GreyScreen].SetActive(locked);
		// Raised on every unlock, so it also fires each time a floor that was already purchased is
		// loaded.
		if (!locked && FloorPurchased != null)
		{
			FloorPurchased();
		}
	}

	void TryToPurchaseFloor(MarketController.GetMoreType currencyType, int currencyNumber)
	{
		bool purchased = false;
		string marketText = string.Empty;
		if (currencyType == MarketController.GetMoreType.Coins)
		{
			// The spend call's result decides success. On failure, the prepared text goes to the
			// get-more popup; any other currency type leaves purchased false and the text empty.
			purchased = AppModel.Instance.PlayerProgress.SpendCash(currencyNumber);
			marketText = string.Format("You do not have enough Coins to purchase this floor. It costs {0} Coins.",
				currencyNumber);
		}
		else if (currencyType == MarketController.GetMoreType.GiftCards)
		{
			purchased = AppModel.Instance.PlayerProgress.SpendGiftCards(currencyNumber);
			marketText = string.Format("You do not have enough Gift Cards to purchase this floor. It costs {0} Gift Cards.",
				currencyNumber);
		}

		if (!purchased)
		{
			App.Controller.MarketController.ShowGetMorePopup(currencyType, marketText);
		}
		else
		{
			// The floor is marked unlocked and purchased before the overlay is removed, so
			// FloorPurchased listeners see a bought floor.
			AppModel.Instance.Boutique.currentFloor.Unlocked = true;
			AppModel.Instance.Boutique.currentFloor.Purchased = true;
			SetCurrentFloorLocked(false);
		}
	}
	
	void ShowPremiumPurchasePopup(MarketController.GetMoreType currencyType, int currencyNumber)
	{
		string currencyText = string.Empty;
		if (currencyType == MarketController.GetMoreType.Coins)
		{
			currencyText = " Coins";
		}
		else if (currencyType == MarketController.GetMoreType.GiftCards)
		{
			currencyText = " Gift Cards";
		}

		// With currencyNumber 50 and gift cards, the message reads "Do you want to buy a new
		// boutique floor for 50 Gift Cards?".
		Popup.ShowPurchase("Purchase Floor",
			string.Format("Do you want to buy a new boutique floor for {0}",
			currencyNumber) + currencyText + "?", null, () => { TryToPurchaseFloor(currencyType, currencyNumber); });
	}
	
	void DownButton_onClick(Button sender)
	{
		// The saved previous floor and the FloorChange event come before the number changes. The
		// timer and load flag are reset so that Open starts fresh.
		if (_boutique.currentFloorNumber > 0)
		{
			IsAnimationPlaying = true;
			App.UI.MainGuiManager.IsActive = false;
			SetButtonsLocked(true);
			App.Controller.AudioController.PlaySound(SoundCode.ElevatorDoorClose);
			_previousFloorNumber = _boutique.currentFloorNumber;
			FloorChange(_previousFloorNumber);
			_boutique.currentFloorNumber--;
			_timer = 0;
			_floorIsLoaded = false;
			Animation(CurrentAnimation.Open);
		}
	}

	void UpButton_onClick(Button sender)
	{
		// The upper bound of 4 keeps floor numbers within the five rows of the screen's sale
		// wizard grid.
		if (_boutique.currentFloorNumber < 4)
		{
			IsAnimationPlaying = true;
			App.UI.MainGuiManager.IsActive = false;
			SetButtonsLocked(true);
			App.Controller.AudioController.PlaySound(SoundCode.ElevatorDoorClose);
			_previousFloorNumber = _boutique.currentFloorNumber;
			FloorChange(_previousFloorNumber);
			_boutique.currentFloorNumber++;
			_timer = 0;
			_floorIsLoaded = false;
			Animation(CurrentAnimation.Open);
		}
	}

	void FloorForSale_onClick(Button sender)
	{
		// Taps are ignored while the elevator animates.
		if (_currentAnimation != CurrentAnimation.None)
		{
			return;
		}

		PlayerProgress progress = AppModel.Instance.PlayerProgress;
		BoutiqueFloor floor = AppModel.Instance.Boutique.boutiqueFloors[_boutique.currentFloorNumber];
		// Premium floors sell only for gift cards. A floor above the player's level can also be
		// bought early for gift cards after a confirmation. Otherwise the player chooses gift
		// cards or coins.
		if (floor.Premium)
		{
			ShowPremiumPurchasePopup(MarketController.GetMoreType.GiftCards, floor.CardCost);
		}
		else
		{
			if (progress.Level < floor.LevelRequired)
			{
				string message = String.Format("The Floor is locked until level {0}, but you may buy it now for {1} gift cards.",
					floor.LevelRequired, floor.CardCost);
				Popup.Show("Locked Floor", message, "No", "Yes", null,
					() => ShowPremiumPurchasePopup(MarketController.GetMoreType.GiftCards, floor.CardCost));
			}
			else
			{
				string message = String.Format("You may buy this floor for {0} gift cards or {1} coins.",
					floor.CardCost, floor.CoinCost);
				Popup.ShowPurchase("Purchase Floor", message, null,
					() => TryToPurchaseFloor(MarketController.GetMoreType.GiftCards, floor.CardCost),
					() => TryToPurchaseFloor(MarketController.GetMoreType.Coins, floor.CoinCost));
			}
		}
	}

	public enum CurrentAnimation
	{
		None,
		Open,
		Close
	}

	private enum ElevatorChild
	{
		/// <summary>
		/// Each value is an index into links.
		/// </summary>
		ArrowUP,
		ArrowDown,
		FloorText,
		ElevatorBars,
		LoadingL,
		LoadingR,
		FloorForSale,
		GreyScreen,
		Interface
	}
}
