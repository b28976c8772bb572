/*
 * Shows a confirmation view for one clothing model or one saved design, its mode read in Start
 * from the controller's confirm-screen type. Start wires the one action button per mode: select or
 * confirm a model (buying it first when priced), delete a portfolio design, or restore an archived
 * one for gift cards; purchase mode shows no button. The Show*Dialog methods fill the preview,
 * name and line-wrapped traits and size the panels to the screen width, and _largeThumbnail keeps
 * the image used so OnDestroy can free its cached texture.
 */
using UnityEngine;
using Fashion;
using System.Linq;
public class ConfirmClothesModelScreen : GenericScreen {

	public GameObject confirmScreenModelPreview;
	public GameObject confirmScreenModelTraits;
	public GameObject confirmScreenModelName;
	public GameObject BackGroundModelPreview;
	public GameObject BottomPanel;
	public GameObject UpperPanel;
	
	[SerializeField]
	public GameObject _priceCoins;
	[SerializeField]
	private Button _confirmButton0;
	[SerializeField]
	private Button _confirmButton1;
	[SerializeField]
	private Button _confirmButton2;
	
	/// <summary>
	/// Set in the client-request, purchase and default modes; stays null in portfolio and archive
	/// modes, where _designedClothesItem is used instead.
	/// </summary>
	private ClothesModel _clothesModel = null;
	private ConfirmClothesScreenType _currentConfirmClothesScreenType;
	private DesignedClothesItem _designedClothesItem = null;
	private exSpriteFont _select0;
	private exSpriteFont _select1;
	private exSpriteFont _select2;
	private GenericImage _largeThumbnail = null;
	
	/// <summary>
	/// Set by ShowPrice; when true, confirming goes through a purchase before the design screen
	/// opens.
	/// </summary>
	private bool _isPriced = false;
	
	/// <summary>
	/// Acts only for a model that is not yet active and has a price: shows the coin cost and
	/// relabels the action button to Buy.
	/// </summary>
	private void ShowPrice(ClothesModel model) {
		if (!model.Active && model.IsPriced()) {
			_priceCoins.SetActive(true);
			
			_priceCoins.gameObject.GetComponentInChildren<exSpriteFont>().text = model.PurchaseCost.ToString();
			
			
			_confirmButton1.label = "Buy";
			
			_isPriced = true;
		}
	}
	
	protected override void OnDestroy() {
		if (_largeThumbnail != null)
			_largeThumbnail.DestroyCachedTexture(false);
		
		// Reading renderer.material gives the renderer its own material instance, which Unity does
		// not free along with the object, so it is destroyed here.
		Object.Destroy(confirmScreenModelPreview.renderer.material);
		base.OnDestroy();
	}
	
	public override void Start()
	{
		// The mode must be read before the switch below; all three buttons start hidden and only
		// _confirmButton1 is shown again, never in purchase mode.
		_currentConfirmClothesScreenType = App.Controller.GetCurrentConfirmClothesScreenType();
		_isPriced = false;
		_confirmButton0.Hide();
		_confirmButton1.Hide();
		_confirmButton2.Hide();
		
		ScreenID = "ConfirmClothesModelScreen";
		
		setScreenName(ScreenNames.CONFIRM_CLOTHES_MODEL_SCREEN);
		
		base.Start();
		
		_priceCoins.SetActive(false);
		
		switch (_currentConfirmClothesScreenType) 
		{
			case ConfirmClothesScreenType.ClientRequest:
				
				_confirmButton1.label = "Confirm";
				_confirmButton1.onClick += OnConfirmCreateDesignButton;
				_confirmButton1.ShowAndEnable();
				
				_clothesModel = App.Controller.DesignWizard.GetCurrentClothesModel();
				ShowPrice(_clothesModel);
				ShowClothesItemDialog();
				break;
				
			case ConfirmClothesScreenType.Portfolio:
				
				_confirmButton1.label = "Delete";
				_confirmButton1.onClick += OnDeleteButton;
				_confirmButton1.ShowAndEnable();
				
				PortfolioManager portfolioManager = AppModel.Instance.PortfolioManager;
				_designedClothesItem = portfolioManager.GetCurrentItem();
				setScreenName(ScreenNames.CONFIRM_PORTFOLIO_MODEL_SCREEN);
				ShowDesignItemDialog();
				break;
			case ConfirmClothesScreenType.Archive:
				_confirmButton1.label = "Restore";
				_confirmButton1.onClick += OnRestore;
				_confirmButton1.ShowAndEnable();
				ArchiveManager archiveManager = AppModel.Instance.ArhiveManager;
				_designedClothesItem = archiveManager.GetCurrentItem();
				ShowDesignItemDialog();
				break;
			case ConfirmClothesScreenType.Purchase:
				// Purchase mode takes its model from the controller's additional item and names
				// the screen after the model's package.
				_clothesModel = (Fashion.ClothesModel)App.Controller.GetAdditionalItem();
				setScreenName(_clothesModel.Package.Name);
				ShowClothesItemDialog();
				break;
			
			default:
				
				_confirmButton1.label = "Select";
				_confirmButton1.onClick += OnConfirmCreateDesignButton;
				_confirmButton1.ShowAndEnable();
				
				_clothesModel = App.Controller.DesignWizard.GetCurrentClothesModel();
				ShowPrice(_clothesModel);
				ShowClothesItemDialog();
				
				setHint((int)HintManager.HintType.Design);
				break;
		}
		
	}
	
	protected override void OnFocus() {
		base.OnFocus();
		setCleared(true);
	}

	void ShowClothesItemDialog()
	{
		// Just use the large if it has one.
		Texture2D preview = _clothesModel.LargeThumbnailImage.GetTexture();
		// Tracks the image whose texture is actually used; it is switched to the small thumbnail
		// below when the large one has no texture.
		_largeThumbnail = _clothesModel.LargeThumbnailImage;
		
		if (preview == null) {
			preview = _clothesModel.ThumbnailImage.GetTexture();
			_largeThumbnail = _clothesModel.ThumbnailImage;
		}
		
		ShowClothesPreview(preview);
		
		confirmScreenModelName.GetComponent<exSpriteFont>().SetWrappedText(_clothesModel.Name, 650);
		BackGroundModelPreview.GetComponent<exSprite>().width = MainCamera.Instance.ScreenRect.width/ 2;
		BottomPanel.GetComponent<exSprite>().width =  MainCamera.Instance.ScreenRect.width;
		UpperPanel.GetComponent<exSprite>().width =  MainCamera.Instance.ScreenRect.width;
		SetTraitsText(_clothesModel.GetModelTraits().ToArray());
	}
	
	/// <summary>
	/// Builds a comma-separated list and starts a new line whenever the next name plus its
	/// two-character separator would push the line past 22 characters. Example: Casual(6),
	/// Elegant(7), Sporty(6) counts 8, then 17, then 17+8=25, which is over 22, so Sporty goes on a
	/// new line after "Casual, Elegant, ". At least one trait is needed, because the last one is
	/// read with Last().
	/// </summary>
	private void SetTraitsText(Trait[] traits)
	{
		string traitsText = string.Empty;
		int charCount = 0;

		for(int i = 0; i < traits.Length - 1; i++)
		{
			Trait currentTrait = traits[i];

			if(charCount + currentTrait.Name.Length + 2 > 22)
			{
				traitsText += "\n";
				charCount = 0;
			}
			traitsText += currentTrait.Name + ", ";
			charCount += currentTrait.Name.Length + 2;
		}
		
		Trait lastTrait = traits.Last();
		
		if(charCount + lastTrait.Name.Length + 2 > 22)
		{
			traitsText += "\n";
			charCount = 0;
		}
		
		traitsText += lastTrait.Name;
		
		confirmScreenModelTraits.GetComponent<exSpriteFont>().text = traitsText;
	}
	
	void ShowClothesPreview(Texture2D previewTexture) {

		// Second fallback: when the chosen image has no texture, the small thumbnail of the
		// clothes model is used, or of the design's model when no clothes model is set.
		if(previewTexture == null){
			ClothesModel model = _clothesModel ?? _designedClothesItem.Model;
			previewTexture = model.ThumbnailImage.GetTexture();
			_largeThumbnail = model.ThumbnailImage;
		}
		
		CustomSprite confirmScreenModelPreviewSprite = confirmScreenModelPreview.GetComponent<CustomSprite>();
		// Fits the texture size, scaled by the global texture scale, into the sprite's current
		// size, allowing enlargement.
		confirmScreenModelPreviewSprite.Size = TextureTools.GetSizeInBounds(previewTexture.GetSize() * GlobalVars.GlobalTextureScale, confirmScreenModelPreviewSprite.Size, scaleUp : true);
		confirmScreenModelPreviewSprite.renderer.material.mainTexture = previewTexture;
	}
	
	void ShowDesignItemDialog() {
		ShowClothesPreview(_designedClothesItem.Preview.GetTexture());
		// Set after ShowClothesPreview, so it replaces any fallback image chosen there with the
		// design preview.
		_largeThumbnail = _designedClothesItem.Preview;
		confirmScreenModelName.GetComponent<exSpriteFont>().text = _designedClothesItem.Name;

		Debug.Log("Utilites.ScreenRect().width)" + MainCamera.Instance.ScreenRect.width);
		BackGroundModelPreview.GetComponent<exSprite>().width = MainCamera.Instance.ScreenRect.width/ 2;
		BottomPanel.GetComponent<exSprite>().width =  MainCamera.Instance.ScreenRect.width;
		UpperPanel.GetComponent<exSprite>().width =  MainCamera.Instance.ScreenRect.width;
		SetTraitsText(_designedClothesItem.GetTraits().ToArray());
	}

	public void OnConfirmCreateDesignButton(Button button) {
		// Finds the portfolio group with the same name as the model's group; a group already
		// holding 8 items blocks a new design.
		DesignedClothesGroup dcg = AppModel.Instance.PortfolioManager.GetGroups().FirstOrDefault(g => g.Name == _clothesModel.Group.Name);
		
		if (dcg != null && dcg.GetClothesItems().Count == 8){
			Popup.Show("Too Many Designs", "You already have the maximum designs of this type. You need to delete a design or archive your portfolio to make room for a new one.",
				       "Okay", "Portfolio", null, 
				       () => {
					// The Portfolio choice calls setCleared(false) before opening the portfolio
					// screen; OnFocus sets it back to true.
					setCleared(false);
					App.UI.ScreensManager.CreateScreen("PortfolioScreen");
				});			
		} else {

			if(_isPriced) {
				// ShowDesignScreen is passed as the callback, so the design screen opens after the
				// purchase call rather than right away.
				App.Controller.MarketController.PurchaseClothes(_clothesModel, ShowDesignScreen);
			} else {
				ShowDesignScreen();
			}
		}
	}
	
	private void ShowDesignScreen()
	{
		App.UI.ScreensManager.DestroyPreviousScreens(1);	
		App.UI.ScreensManager.CreateScreen("DesignScreen");	
	}
	
	public void OnDeleteButton(Button button) {
		Popup.Show("Are you sure?", "Do you really want to delete this design? You will never be able to recover it.", "No", "Delete", null, OnPopupDeleteSelection);
	}
	
	public void OnPopupDeleteSelection() {
		PortfolioManager portfolioManager = AppModel.Instance.PortfolioManager;
		// Re-reads the current portfolio item before removing it, then drops one earlier screen
		// and goes back.
		_designedClothesItem = portfolioManager.GetCurrentItem();
		portfolioManager.RemoveItem(_designedClothesItem);
		App.UI.ScreensManager.DestroyPreviousScreens(1);
		App.UI.ScreensManager.BackScreen(false);
	}
	
	public void OnPhotoButton(Button button)
	{
	}
	
	private void OnRestore(Button button) {
		Popup.Show("Restore Design", "Restore this design to your\nportfolio for 2 giftcards!", "No", "Restore", null, OnRestoreApply);
	}
	
	private void OnRestoreApply() {
		// Restoring costs 2 gift cards; if SpendGiftCards returns false, nothing is restored and
		// the get-more popup is shown.
		if (!AppModel.Instance.PlayerProgress.SpendGiftCards(2)) {
			App.Controller.MarketController.ShowGetMorePopup( MarketController.GetMoreType.GiftCards,
			                                                  string.Format("You do not have enough Gift Cards to restore this design. It costs {0} Gift Cards", 2));
		} else {
			AppModel.Instance.ArhiveManager.RestoreDesign(_designedClothesItem);
			App.UI.ScreensManager.DestroyPreviousScreens(1);
			App.UI.ScreensManager.BackScreen(false);
		}
	}
	
	protected override bool OnBack()
	{
		// Disposes the clothes model when one was loaded; the design modes leave it null. Returns
		// true in every case.
		if (_clothesModel != null)
		{
			_clothesModel.Dispose();
		}
		return true;
	}
				
}
