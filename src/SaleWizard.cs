/*
 * Runs one rack's stock-and-sell cycle. The player picks a design and production level from the
 * portfolio list and pays the production cost, waits out production, then clicks the rack to start
 * selling, earning cash and experience as a pile of nine items shrinks over the sale time. Create
 * instantiates the prefab and calls Init, which either opens the portfolio list for an empty rack
 * or resumes the SaleProcessModel already stored on the rack. Update compares epoch time against
 * the model's start times each frame, while rack clicks, sale-popup buttons and reward-box clicks
 * change the same model. Every teardown path ends in the private Destroy, which unhooks events,
 * clears the rack's SaleProcess and removes the views.
 */
using System;

using UnityEngine;
using Object = UnityEngine.Object;


public class SaleWizard : MonoBehaviour
{
	public static event Action OnRushPurchase;
	public static event Action<ProductionLevel> OnStockWithProductionLevel;

	[SerializeField] private ClothProductionView _clothProductionViewPrefab;
	private bool _isRackHighLighted;

	private GenericScreen _portfolioForSaleScreen;
	/// <summary>
	/// Pile count already paid for; UpdateSoldPiles compares the live count against it so each sold
	/// item is rewarded once.
	/// </summary>
	private int _prevPileClothCount;
	private ClothProductionView _productionProgressView;
	private RewardBox _rewardBox;
	[SerializeField] private RewardBox _rewardBoxPrefab;
	[SerializeField] private SaleProcess _saleProcessPrefab;

	private bool _isDestroyed;
	private SaleProcess _saleProcessView;
	/// <summary>
	/// Starts true, so Show does nothing until Hide has been called.
	/// </summary>
	private bool _isVisible = true;
	private GenericImage _clothImage;

	private bool isProducing => saleProcess.state == SaleProcessState.Production;
	private bool isFinishedProducing => saleProcess.state == SaleProcessState.ProductionFinished;
	private bool isSelling => saleProcess.state == SaleProcessState.Selling;
	private int remainPileClothCount => GetRemainPileClothCount(saleProgress);
	private double saleProgress => GetSaleProgress(TimeHelper.epochTime);

	/// <summary>
	/// Seconds left, counted from the moment the sale or rush began; a rushed sale runs on a fixed
	/// 10-unit clock from rushSaleStartTime. Example: SalesTime 60 and a sale started 45 ago gives
	/// 15. Goes negative once overdue.
	/// </summary>
	private double remainingSaleTime
	{
		get
		{
			if (saleProcess.isSaleRushed)
				return 10 - (TimeHelper.epochTime - saleProcess.rushSaleStartTime);
			return saleProcess.productionLevel.SalesTime - (TimeHelper.epochTime - saleProcess.saleStartTime);
		}
	}

	/// <summary>
	/// Returns early when the value is unchanged, so resetting it to false in Hide or Destroy
	/// touches nothing, including a null _saleProcessView. Turning it on shows the sale popup and
	/// switches the sale view to its timer; turning it off restores the pile.
	/// </summary>
	private bool isRackHighlighted
	{
		get { return _isRackHighLighted; }
		set
		{
			if (_isRackHighLighted == value)
				return;
			_isRackHighLighted = value;
			if (_isRackHighLighted)
			{
				salePanel.Show();
				rackView.Highlight();
				_saleProcessView.state = SaleProcess.State.Timer;
			}
			else
			{
				salePanel.Hide();
				_saleProcessView.state = SaleProcess.State.Pile;
				rackView.Unhighlight();
			}
		}
	}

	private ClothesRack rack { get; set; }
	private RackView rackView { get; set; }
	private SaleProcessModel saleProcess { get; set; }
	private bool isInited { get; set; }
	private ISalePopup salePanel { get; set; }

	/// <summary>
	/// The supported way to build a wizard; Start destroys the component if Init never ran.
	/// </summary>
	public static SaleWizard Create(ClothesRack rack, RackView rackView, ISalePopup salePanel)
	{
		var saleWizard =
			((GameObject) Object.Instantiate(ResourceHolder.Instance.SaleWizardPrefab)).GetComponent<SaleWizard>();
		saleWizard.Init(rack, rackView, salePanel);
		return saleWizard;
	}

	/// <summary>
	/// Brings back the views that match the current state. It does nothing after Destroy or while
	/// already visible.
	/// </summary>
	public void Show()
	{
		if (_isDestroyed)
			return;

		if (_isVisible)
			return;

		if (isSelling)
		{
			_saleProcessView.Show();
			rackView.Dress(saleProcess.designedClothesItem, _clothImage, false);
		}
		if (isProducing || isFinishedProducing)
			_productionProgressView.Show();

		_isVisible = true;
	}

	/// <summary>
	/// The reward box is destroyed here for good; Show does not recreate it.
	/// </summary>
	public void Hide()
	{
		if (_isDestroyed)
		{
			Debug.LogError("Sale wizard is destroyed");
			return;
		}

		if (!_isVisible)
		{
			print("already hidden");
			return;
		}

		rackView.Undress();
		isRackHighlighted = false;
		salePanel.Hide();
		if (_rewardBox != null)
		{
			_rewardBox.Destroy();
			_rewardBox = null;
		}
		if (isSelling)
			_saleProcessView.Hide();
		if (isProducing || isFinishedProducing)
			_productionProgressView.Hide();

		_isVisible = false;
	}

	/// <summary>
	/// The four handlers subscribed here are the same four that Destroy unsubscribes. The rack's
	/// existing SaleProcess decides between a fresh start and a resume.
	/// </summary>
	private void Init(ClothesRack rack, RackView rackView, ISalePopup panel)
	{
		this.rack = rack;
		this.rackView = rackView;
		salePanel = panel;

		if (rackView == null)
			throw new ArgumentNullException("rackView");

		panel.onCancel += salePanel_onCancel;
		panel.onClearRack += salePanel_onClearRack;
		panel.onRushSale += salePanel_onRushSale;
		rackView.onClick += rackView_onClick;
		if (rack.SaleProcess == null)
			InitNew();
		else
			InitAlreadyStarted();
		isInited = true;
	}

	/// <summary>
	/// With an empty portfolio it warns and destroys the wizard at once. Otherwise the chosen
	/// design arrives in SelectedItemInLayeredList, and backing out arrives in
	/// SaleWizard_onClosedByBack. The new model is not put on the rack until a design is picked.
	/// </summary>
	private void InitNew()
	{
		PortfolioManager portfolioManager = AppModel.Instance.PortfolioManager;

		if (portfolioManager.isEmpty)
		{
			Popup.ShowWarning("No Designs",
				"You don't have any designs. Create a design so you can put it on the mannequin.",
				string.Empty, null, true);
			Destroy();
			return;
		}

		LayeredList list = ListGenerator.CreateAdditionalList(portfolioManager.GetAllGroups());
		list.OnSelectedItemInLayeredListDelegate = SelectedItemInLayeredList;
		_portfolioForSaleScreen = App.Controller.ShowLayeredList(list, ListScreenType.Boutique_PortfolioForSale);
		_portfolioForSaleScreen.onClosedByBack += SaleWizard_onClosedByBack;
		saleProcess = new SaleProcessModel();
		saleProcess.state = SaleProcessState.SelectingClothForSale;
	}

	/// <summary>
	/// Both production states go through StartProduction, which resets the state to Production.
	/// Update then recomputes progress from productionStartTime and ends production again if it has
	/// already elapsed. A saved sale resumes with back-pay. Any other saved state throws.
	/// </summary>
	private void InitAlreadyStarted()
	{
		saleProcess = rack.SaleProcess;
		switch (saleProcess.state)
		{
			case SaleProcessState.Production:
			case SaleProcessState.ProductionFinished:
				StartProduction();
				break;
			case SaleProcessState.Selling:
				StartSales(true);
				break;
			default:
				throw new InvalidOperationException();
		}
	}

	private void Start()
	{
		if (!isInited)
		{
			Debug.LogError("Create SaleWizard via SaleWizard.Create method");
			Destroy(this);
			return;
		}
	}

	/// <summary>
	/// Production always advances. A sale that is not rushed advances only after the tutorial is
	/// finished. After EndProduction disables the component, Update stays idle until the rack click
	/// re-enables it.
	/// </summary>
	private void Update()
	{
		if (isProducing)
		{
			UpdateProductionProcess();
			return;
		}

		if (isSelling)
		{
			if (AppModel.Instance.Tutorial.IsFinished || saleProcess.isSaleRushed)
				UpdateSaleProcess();
		}
	}

	/// <summary>
	/// Maps progress to a remaining count out of nine, rounding up. Progress 0 gives 9, 0.01 gives
	/// ceil(8.91) = 9, 0.5 gives ceil(4.5) = 5, and anything at or above 1 gives 0.
	/// </summary>
	private int GetRemainPileClothCount(double fromProgress)
	{
		float progress = Mathf.Clamp01((float) fromProgress);
		int remain = Mathf.CeilToInt(9*(1f - progress));
		return remain;
	}

	/// <summary>
	/// Unclamped fraction of the sale elapsed at toTime. Example: 30 into a 60-long sale gives 0.5.
	/// A rushed sale measures against 10 from rushSaleStartTime.
	/// </summary>
	private double GetSaleProgress(double toTime)
	{
		if (saleProcess.isSaleRushed)
			return (toTime - saleProcess.rushSaleStartTime)/10;

		return (toTime - saleProcess.saleStartTime)/saleProcess.productionLevel.SalesTime;
	}

	/// <summary>
	/// item is the design and additionalItem its production level; the list screen is closed before
	/// production starts.
	/// </summary>
	private void SelectedItemInLayeredList(object item, object additionalItem)
	{
		if (item == null) throw new ArgumentNullException("item");
		if (additionalItem == null) throw new ArgumentNullException("additionalItem");
		App.UI.ScreensManager.BackScreen(false);
		DesignedClothesItemSelected((DesignedClothesItem) item, (ProductionLevel) additionalItem);
	}

	/// <summary>
	/// Stops listening for back so this closed list no longer destroys the wizard. The model is put
	/// on the rack and the cost is paid before production starts on both the model and the view.
	/// </summary>
	private void DesignedClothesItemSelected(DesignedClothesItem cloth, ProductionLevel productionLevel)
	{
		_portfolioForSaleScreen.onClosedByBack -= SaleWizard_onClosedByBack;
		
		saleProcess.designedClothesItem = cloth;
		saleProcess.productionLevel = productionLevel;
		saleProcess.productionStartTime = TimeHelper.epochTime;
		rack.SaleProcess = saleProcess;
		AppModel.Instance.PlayerProgress.SpendCash(productionLevel.ProductionCost);
		rack.SaleProcess.StartProduction();
		
		StartProduction();

		if (OnStockWithProductionLevel != null)
			OnStockWithProductionLevel(productionLevel);

		App.Controller.AdsController.StockRack();
		App.Controller.AudioController.PlaySound(SoundCode.StockRack);
	}

	/// <summary>
	/// Ignored without a model, while hidden, or once the sale is rushed. During selling it toggles
	/// the sale popup. Once production is finished it starts the sale; during production a click
	/// does nothing.
	/// </summary>
	private void rackView_onClick(RackView rackView)
	{
		if (saleProcess == null)
			return;

		if (!_isVisible)
			return;

		if (saleProcess.isSaleRushed)
			return;

		if (isSelling)
		{
			isRackHighlighted = !isRackHighlighted;
			App.Controller.AudioController.PlaySound(SoundCode.ClickOnRackWhenSale);
			return;
		}

		if (saleProcess.state == SaleProcessState.ProductionFinished)
		{
			// Re-enables Update, which EndProduction turned off.
			enabled = true;
			Destroy(_productionProgressView.gameObject);
			_productionProgressView = null;
			saleProcess.saleStartTime = TimeHelper.epochTime;
			StartSales();
			return;
		}
	}

	/// <summary>
	/// Each collected reward-box item grants 10 cash or 10 experience.
	/// </summary>
	private void rewardBox_onItemClick(RewardType reward)
	{
		App.Controller.AudioController.PlaySound(SoundCode.CollectAwards);
		if (reward == RewardType.Coin)
			AppModel.Instance.PlayerProgress.AddCash(10);
		else
			AppModel.Instance.PlayerProgress.AddExperience(10);
	}

	/// <summary>
	/// The list closed without a choice; nothing was paid and the rack holds no model, so the
	/// wizard is simply torn down.
	/// </summary>
	private void SaleWizard_onClosedByBack()
	{
		_portfolioForSaleScreen.onClosedByBack -= SaleWizard_onClosedByBack;
		Destroy();
	}

	/// <summary>
	/// Works only while the rack is highlighted. The cost depends on the time left, and RushSale
	/// recomputes it when the player confirms with "Yes!".
	/// </summary>
	private void salePanel_onRushSale()
	{
		if (!isRackHighlighted)
			return;
		int gc = saleProcess.productionLevel.GetRushCost(remainingSaleTime);
		if (AppModel.Instance.PlayerProgress.GiftCards < gc)
		{
			string message = "You don't have enough Gift\nCards, you should get some!";
			App.Controller.MarketController.ShowGetMorePopup(MarketController.GetMoreType.GiftCards, message);
			return;
		}
		string confirmMessage = string.Format("Do you want to spend {0} gift card\nto rush the sale of this item?", gc);
		Popup.Show("Rush sale", confirmMessage, "No", "Yes!", null,
			RushSale);
	}

	/// <summary>
	/// Works only while the rack is highlighted. Destroy clears the rack's model, so items still in
	/// the pile are never paid.
	/// </summary>
	private void salePanel_onClearRack()
	{
		if (!isRackHighlighted)
			return;

		if(_saleProcessView != null)
			_saleProcessView.DestroyAnimated();

		Destroy();
	}

	private void salePanel_onCancel()
	{
		App.Controller.AudioController.PlaySound(SoundCode.PopupIsShown);
		isRackHighlighted = false;
	}

	/// <summary>
	/// Spawns the progress bar under the rack's pivot and enables Update to drive it.
	/// </summary>
	private void StartProduction()
	{
		saleProcess.state = SaleProcessState.Production;
		_productionProgressView = (ClothProductionView) Object.Instantiate(_clothProductionViewPrefab);
		_productionProgressView.SetParent(rackView.saleViewPivot, true);
		enabled = true;
	}

	/// <summary>
	/// Progress is measured over ProductionTime, or over 3 while the tutorial is unfinished.
	/// Example: 1.5 into the tutorial's 3 gives 0.5 on the bar.
	/// </summary>
	private void UpdateProductionProcess()
	{
		double currentTime = TimeHelper.epochTime;
		double progress = (currentTime - saleProcess.productionStartTime)/
		                  (AppModel.Instance.Tutorial.IsFinished ? (double) saleProcess.productionLevel.ProductionTime : 3);
		_productionProgressView.progress = Mathf.Clamp01((float) progress);
		if (progress >= 1f)
			EndProduction();
	}

	/// <summary>
	/// Stops Update; selling waits for the player's rack click.
	/// </summary>
	private void EndProduction()
	{
		saleProcess.state = SaleProcessState.ProductionFinished;
		enabled = false;
	}

	/// <summary>
	/// Snapshots the pile count. A resumed sale pays for items sold while away, and if the sale
	/// already ran out it pays and ends without building views. A new sale gets a reward box
	/// instead.
	/// </summary>
	private void StartSales(bool continueSale = false)
	{
		App.Controller.AudioController.PlaySound(SoundCode.StartSales);
		saleProcess.state = SaleProcessState.Selling;
		_prevPileClothCount = remainPileClothCount;
		if (continueSale)
		{
			// Example: 7 items left at saleQuitTime and 4 left now pays for 3.
			int soldPilesFromLastStart = GetRemainPileClothCount(GetSaleProgress(saleProcess.saleQuitTime)) - remainPileClothCount;
			GiveSaleRewards(soldPilesFromLastStart);
			if (saleProgress >= 1f)
			{
				EndSaleProcess();
				return;
			}
		}
		else
		{
			_rewardBox = (RewardBox) Object.Instantiate(_rewardBoxPrefab);
			_rewardBox.SetParent(rackView.saleViewPivot, true);
			_rewardBox.Init(7, 7);
			_rewardBox.onItemClick += rewardBox_onItemClick;	
		}

		_saleProcessView = (SaleProcess) Object.Instantiate(_saleProcessPrefab);
		_saleProcessView.SetParent(rackView.saleViewPivot, true);
		_saleProcessView.Init(_prevPileClothCount, saleProcess.designedClothesItem.PileImage);
		// The cloned image dresses the rack; Destroy frees its cached texture.
		_clothImage = saleProcess.designedClothesItem.Image.Clone();
		rackView.Dress(saleProcess.designedClothesItem, _clothImage, false);
	}

	/// <summary>
	/// Pays for new sales, refreshes the timer, and ends the cycle once progress reaches 1.
	/// </summary>
	private void UpdateSaleProcess()
	{
		UpdateSoldPiles();
		_saleProcessView.SetRemainingTime(remainingSaleTime);
		if (saleProgress >= 1f)
			EndSaleProcess();
	}

	/// <summary>
	/// When several items sell in one frame, they are paid together as a single difference.
	/// </summary>
	private void UpdateSoldPiles()
	{
		if (remainPileClothCount == _prevPileClothCount)
			return;

		int soldPileClothCount = _prevPileClothCount - remainPileClothCount;
		_prevPileClothCount = remainPileClothCount;
		_saleProcessView.pileCount = _prevPileClothCount;
		
		GiveSaleRewards(soldPileClothCount);
	}

	/// <summary>
	/// Example: SalesPrice 5 and 3 items give 15 cash and 6 experience; a count of 0 adds nothing.
	/// </summary>
	private void GiveSaleRewards(int soldPileCount)
	{
		int cash = saleProcess.productionLevel.SalesPrice*soldPileCount;
		int exp = 2*soldPileCount;
		AppModel.Instance.PlayerProgress.AddCash(cash);
		AppModel.Instance.PlayerProgress.AddExperience(exp);
	}

	private void RushSale()
	{
		int gc = saleProcess.productionLevel.GetRushCost(remainingSaleTime);
		AppModel.Instance.PlayerProgress.SpendGiftCards(gc);
		// Back-dates the rush start so the 10-long clock keeps the current progress. Example:
		// progress 0.4 puts the start 4 in the past, so the sale finishes 6 later.
		saleProcess.rushSaleStartTime = TimeHelper.epochTime - 10*saleProgress;
		isRackHighlighted = false;
		// From here on, rack clicks are ignored and Update keeps the sale moving even during the
		// tutorial.
		saleProcess.isSaleRushed = true;
		if (OnRushPurchase != null)
			OnRushPurchase();
	}

	private void EndSaleProcess()
	{
		Destroy();
	}

	/// <summary>
	/// The flag makes repeat calls harmless. Clearing rack.SaleProcess lets the next wizard on this
	/// rack start fresh.
	/// </summary>
	private void Destroy()
	{
		if (_isDestroyed)
		{
			return;
		}

		_isDestroyed = true;
		salePanel.onCancel -= salePanel_onCancel;
		salePanel.onClearRack -= salePanel_onClearRack;
		salePanel.onRushSale -= salePanel_onRushSale;
		rackView.onClick -= rackView_onClick;

		rackView.Undress();
		rack.SaleProcess = null;
		isRackHighlighted = false;
		
		if (_rewardBox != null)
		{
			_rewardBox.Destroy();
			_rewardBox = null;
		}
		
		if (_productionProgressView != null)
			Destroy(_productionProgressView.gameObject);
		
		if (_saleProcessView != null)
			_saleProcessView.DestroyAnimated();

		if (_clothImage != null)
			_clothImage.DestroyCachedTexture(false);
		
		Destroy(gameObject);
	}
}
