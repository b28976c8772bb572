/*
 * Runs the dress design step of a clothing wizard. The screen shows the dress layers, a silhouette
 * and one flattened decorations image, and lets the player place a material or decoration over the
 * dress before baking it into a texture. Almost all design state lives in
 * App.Controller.DesignWizard. Each focus redraws from the wizard: OnFocus leads to
 * DrawCurrentDressWithWizardSettings and LoadWizardData, which enter fitting mode when the wizard
 * has a layer or decoration selected. Apply and Cancel bake the fitted item by rendering it
 * through _renderCameraOrnament (DressMaterial or DressDecoration), and Done charges for the
 * items, asks for a name and builds the final, preview and pile images in SaveBeforeFinish.
 */
using System;
using System.Collections.Generic;
using Fashion;
using UnityEngine;

public class DesignScreen : GenericScreen
{
    private const int SectionCount = 2;
    
    [SerializeField]
    private Button _applyButton;

    [SerializeField]
    private Button _cancelButton;

    [SerializeField]
    private Button _clearButton;

    [SerializeField]
    private Button _colorPickerButon;

    [SerializeField]
    private Button _section1Button;

    [SerializeField]
    private Button _section2Button;

    [SerializeField]
    private Button _decorationButton;

    [SerializeField]
    private Button _doneButton;

    [SerializeField] 
    private Button _freeGiftCardsButton;

    [SerializeField]
    private DesignScreenBottomPanel _bottomPanel;

    [SerializeField]
    private GameObject _price;

    [SerializeField]
    private exSpriteFont _priceText;

    [SerializeField]
    private Button _nextButton;

    /// <summary>
    /// Material texture being fitted: either the layer's cached material finalImageTexture or a
    /// fresh blend made in LayerFitting.
    /// </summary>
    private Texture2D _ornamentTexture;
    /// <summary>
    /// Cloned from the model type's silhouette on the first draw and reused after that; its cached
    /// texture is released in OnDestroy.
    /// </summary>
    private GenericImage _silhouetteTexture;

    [SerializeField]
    private CustomSprite _decorationSprite;

    [SerializeField]
    private CustomSprite _silhouetteSprite;

    /// <summary>
    /// One sprite per dress layer, indexed like the wizard's layers, so it needs at least as many
    /// entries as the wizard has layers.
    /// </summary>
    [SerializeField]
    private List<CustomSprite> _dressSprites = new List<CustomSprite>();

    /// <summary>
    /// Copy of the drag sprite that sits in view of _renderCameraOrnament; SetRenderTextureParams
    /// copies the drag sprite's placement onto it before each bake.
    /// </summary>
    [SerializeField]
    private CustomSprite _textureDragRender;

    /// <summary>
    /// Sprite the player moves over the dress while fitting; _multiTouch drives it and
    /// SetDragTextureMovable turns that off.
    /// </summary>
    [SerializeField]
    private CustomSprite _textureDragSprite;

    /// <summary>
    /// Renders into a temporary RenderTexture in DressMaterial and DressDecoration; its
    /// orthographicSize is set to half the dress texture height before each render.
    /// </summary>
    [SerializeField]
    private Camera _renderCameraOrnament;

    [SerializeField]
    private TouchInputTransformProcessor _multiTouch;

    private TextureRenderer _textureRenderer;
    
    [SerializeField]
    private TextureRenderer _textureRendererPrefab;

    /// <summary>
    /// When true, the next LoadWizardData shows the bare template textures instead of the baked
    /// layer textures; set in Start and after Clear.
    /// </summary>
    private bool _firstLaunch;

    /// <summary>
    /// Template textures of the clothes model layers, one per layer, loaded in
    /// LoadClearDressImagesAndShow.
    /// </summary>
    private readonly List<Texture2D> _dressTextures = new List<Texture2D>();
    /// <summary>
    /// Texture shown on each layer sprite. An entry is either a baked texture or the very same
    /// object as the template in _dressTextures, so entries are destroyed only when they differ
    /// from the template.
    /// </summary>
    private readonly List<Texture2D> _finalDressTextures = new List<Texture2D>();

    /// <summary>
    /// Both prefabs are passed to TextureTools.ShootImages to flatten a list of textures into one
    /// image.
    /// </summary>
    public GameObject layersShootPrefab;
    public GameObject shootTexturePrefab;

    [SerializeField]
    private Material _textureDragSpriteMaterial;

    [SerializeField]
    private ClientProfilePanel _clientProfilePanelPrefab;

    private ClientProfilePanel _clientProfilePanel;

    /// <summary>
    /// Set when the player confirms the cancel popup; only then does OnDestroy hide the drag
    /// sprites and clear the wizard.
    /// </summary>
    private bool _isClosedByBack;

    private List<Texture> _bottomPanelTextures;    
    
    /// <summary>
    /// Disables the section and decoration buttons before base.Start; ShowNextOrClearDoneButtons
    /// turns them back on at focus time. Every button routes to OnClick, which dispatches on the
    /// button's tag. The screen makes its own TextureRenderer, registers it with the wizard and
    /// destroys it in OnDestroy.
    /// </summary>
    public override void Start()
    {
        _section1Button.IsEnabled = false;
        _section2Button.IsEnabled = false;
        _decorationButton.IsEnabled = false;

        base.Start();
        
        this.onClosedByBack += OnClosedByBack;
        
        this.ScreenID = "DesignScreen"; 
        setScreenName(ScreenNames.DESIGN_SCREEN);
        setHint((int)HintManager.HintType.Design);
        // Showing Next also hides the color/cancel/apply and clear/done groups, so the screen
        // starts with only Next visible.
        ShowNextButton();
        
        _firstLaunch = true;

        for (int i = 0; i < _dressSprites.Count; i++)
        {
            _dressSprites[i].gameObject.SetActive(false);
        }

        _textureDragSprite.gameObject.SetActive(false);

        this._applyButton.onClick += this.OnClick;
        this._section1Button.onClick += this.OnClick;
        this._section2Button.onClick += this.OnClick;
        this._decorationButton.onClick += this.OnClick;
        this._colorPickerButon.onClick += this.OnClick;
        this._doneButton.onClick += this.OnClick;
	    this._nextButton.onClick += this.OnClick;
	    this._clearButton.onClick += this.OnClick;
        this._cancelButton.onClick += this.OnClick;
	    this._freeGiftCardsButton.onClick += this.OnClick;

        this._bottomPanel.EditTexture += OnEditBottomItem;
        this._bottomPanel.DeleteTexture += OnDeleteBottomItem;

	    // Blending and dress-texture work below goes through this instance.
	    _textureRenderer = Instantiate(_textureRendererPrefab) as TextureRenderer;

	    IDesignWizard wiz = App.Controller.DesignWizard;
	    wiz.SetCurrentTextureRenderer(_textureRenderer);
	    _freeGiftCardsButton.Hide();
	    _textureDragSprite.transform.localScale = Vector3.one * GlobalVars.GlobalTextureScale;
    }

    /// <summary>
    /// ClearAllTexturesBeforeExit runs first because it reads the wizard's layers and decorations,
    /// which ClearWizard would empty. With its default argument it also clears the design and
    /// unloads unused assets.
    /// </summary>
    protected override void OnDestroy()
    {
	    ClearAllTexturesBeforeExit();

	    this.onClosedByBack -= OnClosedByBack;

	    if (null != _textureRenderer)
	    {
		    _textureRenderer.Destroy();
	    }

        if (_silhouetteTexture != null)
        {
            _silhouetteTexture.DestroyCachedTexture(false);
        }

        // The decoration sprite's texture is the composite made in DrawDecorationsLayer, which
        // this screen owns, so it is destroyed here.
        if (_decorationSprite != null && _decorationSprite.renderer.sharedMaterial.mainTexture != null)
        {
			DestroyImmediate(_decorationSprite.renderer.sharedMaterial.mainTexture);
        }

        _bottomPanel.EditTexture -= OnEditBottomItem;
        _bottomPanel.DeleteTexture -= OnDeleteBottomItem;

	    // Only a confirmed back-cancel wipes the wizard; leaving by finishing a design keeps the
	    // wizard's state.
	    if (_isClosedByBack)
	    {
		    HideDragAndRenderSprites();
		    App.Controller.DesignWizard.ClearWizard();
	    }

        base.OnDestroy();
    }

	/// <summary>
	/// Returns false on both paths, so the screen never closes here directly. An open client
	/// profile panel is closed first. Otherwise touch is frozen and a popup asks for confirmation:
	/// "No" runs OnCloseCancel to unfreeze, and "Yes" runs OnClosedByBack.
	/// </summary>
	protected override bool OnBack()
	{
		if (_clientProfilePanel != null)
		{
			HideClientPanel();
			return false;
		}
		SetDragTextureMovable(false);
		Popup.Show("Cancel", "Do you want to cancel this design?", "No", "Yes", OnCloseCancel, OnClosedByBack);
		return false;
	}

    private void OnCloseCancel()
    {
        SetDragTextureMovable(true);
    }

	/// <summary>
	/// The flag is set before BackScreen so that OnDestroy, when it runs, knows the close was a
	/// confirmed cancel.
	/// </summary>
	private void OnClosedByBack()
	{
		_isClosedByBack = true;
		App.UI.ScreensManager.BackScreen(false);
	}

    private void HideDragAndRenderSprites()
    {
        _textureDragSprite.gameObject.SetActive(false);
        _textureDragRender.gameObject.SetActive(false);
    }

	/// <summary>
	/// Shows the client profile button only when the design answers a client request; OnLostFocus
	/// unsubscribes and hides it again.
	/// </summary>
	public override void OnPreFocus()
	{
		base.OnPreFocus();
		ClientRequest req = App.Controller.DesignWizard.GetCurrentClientRequest();
		if (req != null)
		{
			App.UI.MainGuiManager.IsClientProfileButtonVisible = true;
			App.UI.MainGuiManager.ClientProfileButtonClicked += MainGuiManager_ClientProfileButtonClicked;
		}
	}

    /// <summary>
    /// OnEditBottomItem and OnDeleteBottomItem also call this directly to redraw everything from
    /// the wizard.
    /// </summary>
    protected override void OnFocus()
    {
        base.OnFocus();
		_bottomPanel.OnFocus();

        IDesignWizard dw = App.Controller.DesignWizard;
        // With no selection the Next or Clear/Done group is chosen here; in fitting mode
        // LayerFitting or DecorationFitting shows Color/Cancel/Apply instead.
        if (dw.GetCurrentWizardSelection() == WizardCurrentSelection.None)
        {
            ShowNextOrClearDoneButtons();
        }

        // A one-layer model never gets a second section.
        if (dw.GetLayersCount() < 2)
        {
            _section2Button.IsEnabled = false;
        }
        DrawCurrentDressWithWizardSettings();

        SetDragTextureMovable(true);
    }

    public override void OnLostFocus()
    {
        base.OnLostFocus();
        _bottomPanel.OnLostFocus();
        SetDragTextureMovable(false);
		App.UI.MainGuiManager.ClientProfileButtonClicked -= MainGuiManager_ClientProfileButtonClicked;
		App.UI.MainGuiManager.IsClientProfileButtonVisible = false;
    }

	/// <summary>
	/// Ignores clicks while a panel is already open. Touch is frozen until the panel reports
	/// Destroyed, and all buttons are disabled globally. The background-tap handler is attached
	/// only once the slide-in callback runs; HideClientPanel undoes these steps.
	/// </summary>
	private void MainGuiManager_ClientProfileButtonClicked()
	{
		if (_clientProfilePanel != null)
		{
			return;
		}

		SetDragTextureMovable(false);
		// The panel reads GetCurrentClientRequest, which OnPreFocus checked for null before
		// showing the button that leads here.
		_clientProfilePanel = Spawner.Instantiate(_clientProfilePanelPrefab, null);
		_clientProfilePanel.Init(App.Controller.DesignWizard.GetCurrentClientRequest().RequestingClient, true);
		_clientProfilePanel.Destroyed += () => SetDragTextureMovable(true);
		Action callback = () =>
		{
			App.UI.BackgroundButton.onClick += BackgroundButton_onClick;
		};
		_clientProfilePanel.SlideAppear(callback);
		Button.DisableAllButtonsExcept();
	}

	private void BackgroundButton_onClick(Button obj)
	{
		HideClientPanel();
	}

	/// <summary>
	/// Reverses MainGuiManager_ClientProfileButtonClicked: re-enables the buttons, detaches the
	/// background handler and slides the panel out.
	/// </summary>
	private void HideClientPanel()
	{
		Button.ResetDisabledGloballyButtons();
		App.UI.BackgroundButton.onClick -= BackgroundButton_onClick;
		_clientProfilePanel.SlideHide(null);
	}

    /// <summary>
    /// Puts the drag sprite at identity rotation, unit local scale and world origin, keeping its z
    /// for depth, and hides it. Callers that need the placement later save it with
    /// SaveDragSpriteParameters first.
    /// </summary>
    private void ResetDragSpriteSettings()
    {
        Transform t = _textureDragSprite.transform;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;

        Vector3 pos = Vector3.zero;
        pos.z = t.position.z;
        t.position = pos;
        _textureDragSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// The three button groups (Next, Color/Cancel/Apply, Clear/Done) exclude each other: showing
    /// one hides the other two. Hiding a group touches nothing else, so the calls never recurse
    /// past one level.
    /// </summary>
    private void ShowNextButton(bool visible = true)
    {
		if (visible)
        {
            _nextButton.ShowAndEnable();
        }
        else
        {
            _nextButton.Hide();
        }
        if (visible)
        {
            ShowColorCancelApplyButtons(false);
            ShowClearDoneButtons(false);
        }
    }

    /// <summary>
    /// The color picker is offered only when the current layer has materials whose color may
    /// change.
    /// </summary>
    private bool IsColorButtonPermitted()
    {
        IDesignWizard dw = App.Controller.DesignWizard;
        return dw.IsCurrentLayerContainNonFixedMaterials();
    }

    /// <summary>
    /// Showing this group also disables the section and decoration buttons for the duration of
    /// fitting; ShowNextOrClearDoneButtons enables them again.
    /// </summary>
    private void ShowColorCancelApplyButtons(bool visible = true)
    {
	    if (visible)
        {
            if (IsColorButtonPermitted())
            {
                _colorPickerButon.ShowAndEnable();
            }
            _cancelButton.ShowAndEnable();
            _applyButton.ShowAndEnable();
        }
        else
        {
            _colorPickerButon.Hide();
            _cancelButton.Hide();
            _applyButton.Hide();
        }
        if (visible)
        {
            ShowNextButton(false);
            ShowClearDoneButtons(false);

            _section1Button.IsEnabled = false;
            _section2Button.IsEnabled = false;
            _decorationButton.IsEnabled = false;
        }
    }

    /// <summary>
    /// True when every layer has a baked finalImageTexture; decorations are not checked. With zero
    /// layers the loop never runs and the result is true.
    /// </summary>
    private bool IsEverythingReady()
    {
        IDesignWizard dw = App.Controller.DesignWizard;
        for (int i = 0; i < dw.GetLayersCount(); i++)
        {
            LayerData layer = dw.GetLayerByIndex(i);

            if (layer.finalImageTexture == null)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Example with two layers: if both are baked, Clear/Done show and all three section buttons
    /// are on. If only layer 0 is baked, Next shows, section 2 is on and decoration is off. If
    /// neither is baked, section 2 is off too. The else branch reads layer 0, which is safe because
    /// zero layers make IsEverythingReady true.
    /// </summary>
    private void ShowNextOrClearDoneButtons()
    {
	    if (IsEverythingReady())
        {
            ShowClearDoneButtons(true);
			_section1Button.IsEnabled = true;
			_section2Button.IsEnabled = (App.Controller.DesignWizard.GetLayersCount() > 1);
			_decorationButton.IsEnabled = true;
		}
        else
        {
            ShowNextButton(true);
            LayerData firstLayer = App.Controller.DesignWizard.GetLayerByIndex(0);

			_section1Button.IsEnabled = true;
			_section2Button.IsEnabled = (App.Controller.DesignWizard.GetLayersCount() > 1) && (firstLayer.finalImageTexture != null);
			_decorationButton.IsEnabled = false;
		}
    }

    private void ShowClearDoneButtons(bool visible)
    {
	    if (visible)
        {
            _clearButton.ShowAndEnable();
            _doneButton.ShowAndEnable();
        }
        else
        {
            _clearButton.Hide();
            _doneButton.Hide();
        }
        if (visible)
        {
            ShowNextButton(false);
            ShowColorCancelApplyButtons(false);
        }
    }

    /// <summary>
    /// Sizes every dress sprite from the model type's offset width and height. The silhouette
    /// sprite gets the cloned silhouette texture, sized at its pixel size times GlobalTextureScale.
    /// LoadWizardData runs even when no clothes model is set.
    /// </summary>
    private void DrawCurrentDressWithWizardSettings()
    {
	    ClothesModel clothesModel = App.Controller.DesignWizard.GetCurrentClothesModel();
        if (clothesModel != null)
        {
	        ClothesModelType type = clothesModel.ModelType;
	        for (int i = 0; i < _dressSprites.Count; i++)
	        {
		        _dressSprites[i].Size = new Vector2((float)type.OffsetWidth, (float)type.OffsetHeight);
	        }
            if (_silhouetteTexture == null)
            {
                _silhouetteTexture = type.SilhouetteImage.Clone();
            }
            if (_silhouetteTexture != null)
            {
                _silhouetteSprite.renderer.sharedMaterial.mainTexture = _silhouetteTexture.GetTexture();
                _silhouetteSprite.Size = _silhouetteTexture.GetTexture().GetSize() * GlobalVars.GlobalTextureScale;
            }
        }
        LoadWizardData();
    }

    /// <summary>
    /// Template textures are shown only on the first load (and after Clear); later loads show baked
    /// layers. Decorations are processed on every call.
    /// </summary>
    private void LoadWizardData()
    {
        if (_firstLaunch)
        {
            LoadClearDressImagesAndShow();
            _firstLaunch = false;
        }
        else
        {
            LoadLayersWizardData();
        }
        LoadDecorationsWizardData();
    }

    /// <summary>
    /// Materials are fitted at half alpha so the dress shows through, while DecorationFitting
    /// passes false to keep decorations opaque.
    /// </summary>
    private void SetDragSpriteBlended(bool blended = true)
    {
	    Color c = _textureDragSprite.Color;
        if (blended)
        {
            c.a = 0.5f;
        }
        else
        {
            c.a = 1.0f;
        }
        _textureDragSprite.Color = c;
    }

    /// <summary>
    /// Templates are reloaded only while the cached list is shorter than the model's layer count.
    /// On i == 0 the old textures are destroyed and the list cleared, then one texture is appended
    /// per layer. Example with a two-layer model and an empty list: i=0 clears and adds layer 0,
    /// i=1 sees 1 &lt; 2 and adds layer 1. On the next call the count is 2, so the list is reused.
    /// </summary>
    private void LoadClearDressImagesAndShow()
    {
        IDesignWizard dw = App.Controller.DesignWizard;
        for (int i = 0; i < dw.GetLayersCount(); i++)
        {
	        if (_dressTextures.Count < dw.GetCurrentClothesModel().layers.Count)
            {
                if (i == 0)
                {
                    _dressTextures.ForEach(t => DestroyImmediate(t));
                    _dressTextures.Clear();
                }
                _dressTextures.Add(dw.GetCurrentClothesModel().layers[i].GetTexture());
            }

            _dressSprites[i].renderer.sharedMaterial.mainTexture = _dressTextures[i];
            _dressSprites[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// _finalDressTextures is padded with null so index i exists. A new baked texture from the
    /// wizard replaces the shown one, and the old one is destroyed unless it is the template. A
    /// layer with no baked texture, or one flagged Editing, shows its bare template so the material
    /// can be placed again. The selected layer then enters fitting mode.
    /// </summary>
    private void LoadLayersWizardData()
    {
        IDesignWizard dw = App.Controller.DesignWizard;
	    for (int i = 0; i < dw.GetLayersCount(); i++)
	    {
		    LayerData layer = dw.GetLayerByIndex(i);

		    Texture2D finalTexture = layer.finalImageTexture;
		    if (_finalDressTextures != null && _finalDressTextures.Count <= i)
		    {
			    _finalDressTextures.Add(null);
		    }
			if (null != finalTexture && _finalDressTextures[i] != finalTexture)
			{
				if(_finalDressTextures[i] != _dressTextures[i])
				{
					Destroy(_finalDressTextures[i]);
				}
				_finalDressTextures[i] = finalTexture; 
			}

			if(_finalDressTextures[i] == null || finalTexture == null || layer.Editing)
			{
				_finalDressTextures[i] = _dressTextures[i];
			}

			_dressSprites[i].renderer.sharedMaterial.mainTexture = _finalDressTextures[i];

		    if (dw.GetCurrentWizardSelection() == WizardCurrentSelection.Layer && i == dw.GetCurrentLayerIndex())
		    {
                LayerFitting(layer);
		    }
	    }
    }

    /// <summary>
    /// Uses the material's cached final texture when there is one. Otherwise each material image is
    /// tinted with the color at the same index (images and colors are parallel lists, and images[0]
    /// sets the output size); the result is cached in the wizard and the source images are
    /// released. If no texture results, the selection falls back to None and fitting is skipped.
    /// Otherwise the drag sprite takes the texture at pixel size and the layer's stored placement.
    /// </summary>
    private void LayerFitting(LayerData layer)
    {
        IDesignWizard dw = App.Controller.DesignWizard;

        if (null != layer.materialData.finalImageTexture)
        {
            _ornamentTexture = layer.materialData.finalImageTexture;
        }
        else
        {
            List<TextureToBlend> texturesToBlend = new List<TextureToBlend>();

            for(int i = 0; i < layer.materialData.images.Count; i++)
            {
                texturesToBlend.Add(
                    new TextureToBlend(
                        layer.materialData.images[i].GetTexture(), 
                        layer.materialData.colors[i]));
            }

            Texture2D mainTexture = layer.materialData.images[0].GetTexture();

            _textureRenderer.BlendTextures(
                texturesToBlend, 
                mainTexture.width, mainTexture.height);

            _ornamentTexture = _textureRenderer.GetFinalTexture();

			for(int i = 0; i < layer.materialData.images.Count; i++)
			{
				layer.materialData.images[i].DestroyCachedTexture();
			}
            dw.SetFinalMaterialImageTexture(layer, _ornamentTexture);
        }

        if (null == _ornamentTexture)
        {
            dw.SetCurrentWizardSelection(WizardCurrentSelection.None);
            return;
        }
        _textureDragSprite.Color = new Color(1, 1, 1, 1);

        _textureDragSprite.Size = new Vector2(_ornamentTexture.width, _ornamentTexture.height);

		LoadDragSpriteSettingsFromDragParameters(_textureDragSprite, layer);

        _textureDragSprite.renderer.sharedMaterial.mainTexture = _ornamentTexture;
        SetDragSpriteBlended();
        _textureDragSprite.gameObject.SetActive(true);

        UpdateControlsWhenFitting();
    }

    /// <summary>
    /// Preview taps are disabled while fitting so another item cannot be picked halfway through a
    /// fit.
    /// </summary>
    private void UpdateControlsWhenFitting()
    {
        UpdateBottomPanel();

        _bottomPanel.SetTexturePreviewsEnabled(false);
        ShowColorCancelApplyButtons();
    }

    /// <summary>
    /// Each decoration without a final texture is tinted with its color through the renderer once,
    /// and the result is cached in the wizard so later loads skip this step. Decorations share
    /// GetCurrentLayerIndex with layers for their selected index. The decoration sprite is shown
    /// whether or not any decoration exists.
    /// </summary>
    private void LoadDecorationsWizardData()
    {
        IDesignWizard dw = App.Controller.DesignWizard;

        for (int i = 0; i < dw.GetDecorationsCount(); i++)
        {
            DecorationData decoration = dw.GetDecorationByIndex(i);
            
            if (null == decoration.FinalImageTexture)
            {
                Texture2D t = decoration.image.GetTexture();

                List<TextureToBlend> texturesToBlend = new List<TextureToBlend>();
                TextureToBlend textureToBlend = new TextureToBlend(t, decoration.color);
                texturesToBlend.Add(textureToBlend);
                _textureRenderer.BlendTextures(texturesToBlend, t.width, t.height);
                Texture2D finalTexture = _textureRenderer.GetFinalTexture();

                dw.SetDecorationFinalImageTexture(decoration, finalTexture);
                
				decoration.image.DestroyCachedTexture();
            }

	        if (dw.GetCurrentWizardSelection() == WizardCurrentSelection.Decoration && i == dw.GetCurrentLayerIndex())
	        {
                DecorationFitting(decoration);
	        }
	        
        }
        _decorationSprite.gameObject.SetActive(true);
    }

    /// <summary>
    /// Same steps as LayerFitting but for a decoration's cached final texture, drawn fully opaque.
    /// </summary>
    private void DecorationFitting(DecorationData decoration)
    {
        _textureDragSprite.Color = Color.white;

        _textureDragSprite.Size = new Vector2(decoration.FinalImageTexture.width, decoration.FinalImageTexture.height);

		LoadDragSpriteSettingsFromDragParameters(_textureDragSprite, decoration);

        _textureDragSprite.renderer.sharedMaterial.mainTexture = decoration.FinalImageTexture;
        SetDragSpriteBlended(false);
        _textureDragSprite.gameObject.SetActive(true);

        UpdateControlsWhenFitting();
    }

    /// <summary>
    /// The gift cards button appears only for a positive total that the player cannot cover by
    /// credit card purchase. totalPrice is an int, so the 0.005 threshold means any price of 1 or
    /// more; a price of 0 hides the button.
    /// </summary>
    private void ShowPrice()
    {
        IDesignWizard dw = App.Controller.DesignWizard;

        int totalPrice = dw.GetTotalPrice();
        _priceText.text = totalPrice.ToString();
        _price.SetActive(true);

	    PlayerProgress playerProgress = AppModel.Instance.PlayerProgress;
	    if (totalPrice > 0.005f && !playerProgress.CanAffordCreditCardPurchase(totalPrice))
	    {
		    _freeGiftCardsButton.ShowAndEnable();
	    }
	    else
	    {
		    _freeGiftCardsButton.Hide();
	    }
    }

    private void RotateRightClick()
    {
        _textureDragSprite.transform.Rotate(new Vector3(0, 0, 5));
    }

    private void RotateLeftClick()
    {
        _textureDragSprite.transform.Rotate(new Vector3(0, 0, -5));
    }

    private void ScaleLarger()
    {
        Vector3 scale = _textureDragSprite.transform.localScale;
        scale.x += 0.1f;
        scale.y += 0.1f;
        _textureDragSprite.transform.localScale = scale;
    }

    private void ScaleLess()
    {
        Vector3 scale = _textureDragSprite.transform.localScale;
        scale.x -= 0.1f;
        scale.y -= 0.1f;
        _textureDragSprite.transform.localScale = scale;
    }

    /// <summary>
    /// Dispatches on the Unity tag of the clicked button, not on which field it is. The sound plays
    /// for every click, including tags that fall to default. Section1 maps to layer 0 and Section2
    /// to layer 1.
    /// </summary>
    private void OnClick(Button button)
    {
        App.Controller.AudioController.PlaySound(SoundCode.PopupIsShown);
        switch (button.tag)
        {
            case "ApplyButton":
                    OnApplyButton();
                    break;
            case "DoneButton":
                    OnDoneButton();
                    break;
            case "ColorPickerButon":
                    OnColorPickerButton();
                    break;
            case "Section1":
                    ChangeToSection(0);
                    break;
            case "Section2":
                    ChangeToSection(1);
                    break;
            case "Decoration":
                    SelectDecoration();
                    break;
            case "NextButton":
                    OnNextButton();
                    break;
            case "ClearButton":
                    OnClearButton();
                    break;
            case "CancelButton":
                    OnCancelButton();
                    break;
	        case "FreeGiftCards":
		            OnFreeGiftCards();
		            break;
            default:
                    break;
        }
    }

	private void OnFreeGiftCards()
	{
		App.Controller.MarketController.OnFreeGiftCards();
	}

    /// <summary>
    /// First calls the wizard's purchase check with true (OnPopupSaveText later calls it with
    /// false). If the check fails, nothing is baked and the screen stays as it is. Otherwise any
    /// pending fit is baked and the naming popup opens, prefilled with the model name.
    /// </summary>
    private void OnDoneButton()
    {
        IDesignWizard dw = App.Controller.DesignWizard;
        if (!dw.TryPurchaseDesignScreenItems(true))
        {
            return;
        }

		DressMaterialOrDecoration();

        string namingString = dw.GetCurrentClothesModel().Name;
        ShowTextInputPopup(namingString);
    }

    /// <summary>
    /// The second callback shows a "Text missing" warning whose OK reopens this popup, so the
    /// prompt repeats until OnPopupSaveText receives a name.
    /// </summary>
    private void ShowTextInputPopup(string modelName)
    {
        Popup.ShowTextInput("Choose name for a new design", modelName, OnPopupSaveText, 
            () =>
            {
				Popup.ShowWarning("Text missing", "Please enter some text", "Ok", () =>
				                                                                   {
				                                                                       ShowTextInputPopup(App.Controller.DesignWizard.GetCurrentClothesModel().Name);
				                                                                   }, true);
            });
    }

    /// <summary>
    /// SaveBeforeFinish must run before HideAllDressSprites and the wizard calls, because it reads
    /// the textures on the dress and decoration sprites. A user design goes back one screen. A
    /// client request marks the screen cleared and opens RequestResolutionScreen. The ads
    /// controller is told in both cases.
    /// </summary>
    public void OnPopupSaveText(string text)
    {
        IDesignWizard dw = App.Controller.DesignWizard;
	    SaveBeforeFinish();
	    HideAllDressSprites();
        dw.TryPurchaseDesignScreenItems(false);
        dw.Finish(text);

        if (dw.GetWizardType() == DesignWizardType.UserDesign)
        {
            App.UI.ScreensManager.BackScreen(false);
        }
        else if (dw.GetWizardType() == DesignWizardType.ClientRequest)
        {
	        setCleared(true);
			App.Controller.AudioController.PlaySound(SoundCode.RequestResoluition);
            App.UI.ScreensManager.CreateScreen("RequestResolutionScreen");
        }
		App.Controller.AdsController.DesignComplete();
    }

    /// <summary>
    /// Copies the drag sprite's texture scale, sprite scale, local scale, rotation and world
    /// position into the selected layer or decoration, both found through GetCurrentLayerIndex.
    /// Does nothing when the selection is None.
    /// </summary>
    private void SaveDragSpriteParameters()
    {
        IDesignWizard dw = App.Controller.DesignWizard;
	    int layerIndex = dw.GetCurrentLayerIndex();
	    if (dw.GetCurrentWizardSelection() == WizardCurrentSelection.Layer)
	    {
		    LayerData layer = dw.GetLayerByIndex(layerIndex);
			layer.textureScaling = _textureDragSprite.renderer.sharedMaterial.mainTextureScale;
			layer.scaling = _textureDragSprite.Scale;
		    layer.localScaling = _textureDragSprite.transform.localScale;
		    layer.rotation = _textureDragSprite.transform.rotation;
		    layer.position = _textureDragSprite.transform.position;
		}
	    else if (dw.GetCurrentWizardSelection() == WizardCurrentSelection.Decoration)
	    {
		    DecorationData decoration = dw.GetDecorationByIndex(layerIndex);
			decoration.textureScaling = _textureDragSprite.renderer.sharedMaterial.mainTextureScale;
			decoration.scaling = _textureDragSprite.Scale;
		    decoration.localScaling = _textureDragSprite.transform.localScale;
		    decoration.rotation = _textureDragSprite.transform.rotation;
		    decoration.position = _textureDragSprite.transform.position;
	    }
    }

    /// <summary>
    /// Reverses SaveDragSpriteParameters. Only x and y are taken for the scales and the position,
    /// so the sprite keeps its own z and its depth does not change; rotation is copied whole.
    /// </summary>
    private void LoadDragSpriteSettingsFromDragParameters(CustomSprite sprite, DragParameters parameters)
    {
        Vector3 v3 = sprite.renderer.sharedMaterial.mainTextureScale;
        v3.x = parameters.textureScaling.x;
        v3.y = parameters.textureScaling.y;
        sprite.renderer.sharedMaterial.mainTextureScale = v3;

        v3 = sprite.Scale;
        v3.x = parameters.scaling.x;
        v3.y = parameters.scaling.y;
        sprite.Scale = v3;

        v3 = sprite.transform.localScale;
        v3.x = parameters.localScaling.x;
        v3.y = parameters.localScaling.y;
        sprite.transform.localScale = v3;

        v3 = sprite.transform.position;
        v3.x = parameters.position.x;
        v3.y = parameters.position.y;
        sprite.transform.position = v3;

        sprite.transform.rotation = parameters.rotation;
    }

    /// <summary>
    /// Placement is saved before the reset, so when this screen refocuses, LayerFitting can restore
    /// the material where the player left it.
    /// </summary>
    private void OnColorPickerButton()
    {
        SaveDragSpriteParameters();
        ResetDragSpriteSettings();

        App.UI.ScreensManager.CreateScreen("ColorPickerScreen");
    }

    /// <summary>
    /// Order matters here. Price and drag parameters are recorded first. DressMaterialOrDecoration
    /// bakes from the drag sprite's current transform and sets the selection to None.
    /// ResetDragSpriteSettings runs only after baking, because it zeroes that transform.
    /// </summary>
    private void OnApplyButton()
    {
        ShowPrice();
        SaveDragSpriteParameters();
        SetEditingIsDone();

        DressMaterialOrDecoration();

        UpdateBottomPanel();
        ResetDragSpriteSettings();
        ShowNextOrClearDoneButtons();
    }

    /// <summary>
    /// Clears the Editing flag on every layer and decoration, so LoadLayersWizardData and
    /// DrawSortedDecorationsLayer show their baked textures again.
    /// </summary>
    private void SetEditingIsDone()
    {
        IDesignWizard dw = App.Controller.DesignWizard;

        dw.Layers.ForEach(layer => layer.Editing = false, true);
        dw.Decorations.ForEach(decoration => decoration.Editing = false, true);
        _bottomPanel.SetTexturePreviewsEnabled(true);
    }

    /// <summary>
    /// Opens the material step for the first layer that has no baked texture; does nothing when all
    /// layers are baked.
    /// </summary>
    private void OnNextButton()
    {
        IDesignWizard dw = App.Controller.DesignWizard;
        for (int i = 0; i < dw.GetLayersCount(); i++)
        {
            LayerData layer = dw.GetLayerByIndex(i);
            if (layer.finalImageTexture == null)
            {
                ChangeToSection(i);
                return;
            }
        }
    }

    /// <summary>
    /// Only the "Yes" path has a callback; "No" just closes the popup.
    /// </summary>
    private void OnClearButton()
    {
        Popup.Show("Clear", "Do you want to clear all layers?", "No", "Yes", null, OnClearButtonOk);
    }

    /// <summary>
    /// Destroys baked layer textures but keeps the templates (withTemplates false), empties the
    /// wizard's design and sets _firstLaunch. LoadWizardData then reshows the bare templates, and
    /// the decoration composite is redrawn from the emptied list. The second reset hides the drag
    /// sprite again in case reloading showed it.
    /// </summary>
    private void OnClearButtonOk()
    {
        ResetDragSpriteSettings();

        IDesignWizard dw = App.Controller.DesignWizard;
	    ClearAllTexturesBeforeExit(false);
	    dw.ClearDesign();

        ShowPrice();
        _firstLaunch = true;
        LoadWizardData();
        DrawSortedDecorationsLayer();

        ResetDragSpriteSettings();
        UpdateBottomPanel();

        ShowNextOrClearDoneButtons();
    }

    /// <summary>
    /// When every layer is baked, the item being edited is put back at the last saved placement
    /// from the wizard and re-baked the way Apply does. Otherwise the wizard drops the current
    /// edit, the drag sprite is hidden and the previews are re-enabled, with no bake.
    /// </summary>
    private void OnCancelButton()
    {
        if (IsEverythingReady())
        {
			LoadDragSpriteSettingsFromDragParameters(_textureDragSprite, App.Controller.DesignWizard.GetLastEditableDragParameters());
		    
            ShowPrice();
            SetEditingIsDone();

	        DressMaterialOrDecoration();

            UpdateBottomPanel();
            ResetDragSpriteSettings();
            ShowNextOrClearDoneButtons();
        }
        else
        {
            Debug.Log("Not everything is ready");
			_textureDragSprite.gameObject.SetActive(false);
            App.Controller.DesignWizard.CancelCurrentEditing();
            ShowNextOrClearDoneButtons();
            _bottomPanel.SetTexturePreviewsEnabled(true);
        }
    }


    /// <summary>
    /// The bottom panel always mirrors the wizard's current preview list.
    /// </summary>
    private void UpdateBottomPanel()
    {
        IDesignWizard dw = App.Controller.DesignWizard;
        
        _bottomPanel.SetTextures(dw.GetFinalPreviewTexturesList().ToArray());
    }

    /// <summary>
    /// The wizard marks the component at index as being edited. OnFocus then redraws and enters
    /// fitting for it. The decoration composite is redrawn without it, since Editing items are
    /// skipped, and the drag sprite gets the component's last saved placement.
    /// </summary>
    private void OnEditBottomItem(int index)
    {
        IDesignWizard dw = App.Controller.DesignWizard;
        {
	        dw.EditDesignComponentByIndex(index);
	        UpdateBottomPanel();

	        OnFocus();
	        DrawSortedDecorationsLayer();
	        LoadDragSpriteSettingsFromDragParameters(_textureDragSprite, dw.GetLastEditableDragParameters());
												
	        ShowColorCancelApplyButtons();
			_bottomPanel.SetTexturePreviewsEnabled(false);
		}
    }

    /// <summary>
    /// Removes the component from the wizard, then redraws the dress and decorations, the bottom
    /// panel and the price from the remaining data.
    /// </summary>
    private void OnDeleteBottomItem(int index)
    {
        IDesignWizard dw = App.Controller.DesignWizard;
		dw.RemoveDesignComponentByIndex(index);

        OnFocus();
        DrawSortedDecorationsLayer();
        UpdateBottomPanel();
        ShowPrice();
    }

    /// <summary>
    /// Builds the texture list for the decorations composite: print decorations first, then the
    /// rest, each group in the dictionary's enumeration order. With entries in insertion order,
    /// print flags [false, true, false] give the order [1, 0, 2]. Decorations flagged Editing are
    /// left out, so while fitting one appears only as the drag sprite.
    /// </summary>
    private void DrawSortedDecorationsLayer()
    {
        IDesignWizard dw = App.Controller.DesignWizard;

        var isPrints = new Dictionary<int, bool>();
        for (int i = 0; i < dw.GetDecorationsCount(); i++)
        {
            isPrints.Add(i, dw.GetDecorationByIndex(i).isPrint);
        }

        var order = new List<int>();

        foreach (var pair in isPrints)
        {
            if (pair.Value)
            {
                order.Add(pair.Key);
            }
        }

        foreach (var pair in isPrints)
        {
            if (!pair.Value)
            {
                order.Add(pair.Key);
            }
        }

        List<Texture> textures = new List<Texture>();

        for (int i = 0; i < order.Count; i++)
        {
            DecorationData decor = dw.GetDecorationByIndex(order[i]);

            if (!decor.Editing)
            {
                textures.Add(decor.FinalImageTexture);
            }
        }

        DrawDecorationsLayer(textures);
    }

    /// <summary>
    /// Flattens the textures into one image; a null result is replaced by a clear texture the size
    /// of the first dress template, so _dressTextures must not be empty here. The previous
    /// composite is destroyed before it is replaced.
    /// </summary>
    private void DrawDecorationsLayer(List<Texture> testuresToAdd)
    {
        Texture2D resultTexture = 
            TextureTools.ShootImages(layersShootPrefab, shootTexturePrefab, testuresToAdd);
    
        if (null == resultTexture)
        {
            resultTexture = TextureTools.GetClearTexture(_dressTextures[0].width, _dressTextures[0].height);
        }

        if (_decorationSprite.renderer.sharedMaterial.mainTexture != null)
        {
            Destroy(_decorationSprite.renderer.sharedMaterial.mainTexture);
        }

        _decorationSprite.renderer.sharedMaterial.mainTexture = resultTexture;
        
        _decorationSprite.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the silhouette, every dress layer and the decorations composite, leaving the dress
    /// area empty once the design is saved.
    /// </summary>
    private void HideAllDressSprites()
    {
        _silhouetteSprite.gameObject.SetActive(false);
        for (int i = 0; i < _dressSprites.Count; i++)
        {
            _dressSprites[i].gameObject.SetActive(false);
        }
        _decorationSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// Baked layer textures are destroyed only when the list length matches the layer count, and
    /// only entries that differ from their template. With withTemplates it also releases the model
    /// templates, material images, decoration textures and images, dress templates and the ornament
    /// texture. It then empties the wizard's design and unloads unused assets.
    /// </summary>
    private void ClearAllTexturesBeforeExit(bool withTemplates = true)
    {
        IDesignWizard dw = App.Controller.DesignWizard;

	    for (int i = 0; _finalDressTextures.Count == dw.GetLayersCount() && i < dw.GetLayersCount(); i++)
	    {
			if(_dressTextures[i] != _finalDressTextures[i])
			{
				DestroyImmediate(_finalDressTextures[i]);
			}

	    }

		_finalDressTextures.Clear();
		if (withTemplates)
		{
			dw.GetCurrentClothesModel().layers.ForEach(layer => layer.DestroyCachedTexture(), true);
			dw.Layers.ForEach( layer => layer.materialData.images.ForEach( img => img.DestroyCachedTexture(), true), true);
			dw.Decorations.ForEach(decoration => DestroyImmediate(decoration.FinalImageTexture), true);
			dw.Decorations.ForEach(decoration => decoration.image.DestroyCachedTexture(), true);
			_dressTextures.ForEach(t => Destroy(t));
			_dressTextures.Clear();
			
			Destroy(_ornamentTexture);
			dw.ClearDesign();
			Resources.UnloadUnusedAssets();
		}

    }

    /// <summary>
    /// Passes the layer index to the wizard's material-choosing step.
    /// </summary>
    private void ChangeToSection(int layer)
    {
        IDesignWizard dw = App.Controller.DesignWizard;
        dw.NextStep_ChooseMaterial(layer);
    }

    private void SelectDecoration()
    {
        IDesignWizard dw = App.Controller.DesignWizard;
        dw.NextStep_ChooseDecoration();
    }

    /// <summary>
    /// Turned off whenever a popup or the profile panel covers the screen, so touches there do not
    /// move the drag sprite.
    /// </summary>
    private void SetDragTextureMovable(bool isEnabled)
    {
        _multiTouch.enabled = isEnabled;
    }

    /// <summary>
    /// Stacks the textures shown on the dress sprites, plus the decoration composite when
    /// decorations exist, into one image for SetFinalImage. The same image, laid over the
    /// silhouette, becomes the preview. The pile image combines the first layer's material texture
    /// with the clothing resource texture at factor 1.5. Each intermediate texture is destroyed
    /// right after it is handed to the wizard.
    /// </summary>
    private void SaveBeforeFinish()
    {
		IDesignWizard dw = App.Controller.DesignWizard;

        if (dw.GetLayersCount() <= 0)
        {
            // A design with no layers logs an error and saves nothing.
            Debug.LogError("Something is wrong");
            return;
        }

        List<Texture> texture2DList = new List<Texture>();
        for (int i = 0; i < _dressTextures.Count; i++)
        {
            texture2DList.Add(_dressSprites[i].renderer.sharedMaterial.mainTexture as Texture2D);
        }
        
        if (dw.GetDecorationsCount() > 0)
        {
            texture2DList.Add(_decorationSprite.renderer.sharedMaterial.mainTexture as Texture2D);
        }
        
        Texture2D texture2D = TextureTools.ShootImages(layersShootPrefab, shootTexturePrefab, texture2DList);
        dw.SetFinalImage(texture2D);
        
        // The decoration composite is destroyed here; OnPopupSaveText hides its sprite next.
        DestroyImmediate(_decorationSprite.renderer.sharedMaterial.mainTexture);

        CreateFinalPreviewImage(dw, texture2D);

        DestroyImmediate(texture2D);

        LayerData firstDressLayer = dw.GetLayerByIndex(0);

        Texture2D dressTextureNeed = firstDressLayer.materialData.finalImageTexture;
        Texture2D modelTexture = new GenericImage("boutique-saleprocess-clothing", GenericImage.ImageSource.Resource).GetTexture();
        Texture2D finalTexture = _textureRenderer.GetDressTexture(modelTexture, dressTextureNeed, 1.5f);
        dw.SetPileImage(finalTexture);

        DestroyImmediate(finalTexture);
    }

    /// <summary>
    /// The silhouette goes first in the blend list and the dress second, and the output takes the
    /// silhouette texture's width and height.
    /// </summary>
    private void CreateFinalPreviewImage(IDesignWizard dw, Texture2D dressTexture)
    {
		Texture t = _silhouetteSprite.renderer.sharedMaterial.mainTexture;
		List<TextureToBlend > texturesToBlend = new List<TextureToBlend> {
			new TextureToBlend(t),
			new TextureToBlend(dressTexture)
		};
		_textureRenderer.BlendTextures(texturesToBlend, t.width, t.height);
        Texture2D finalTexture = _textureRenderer.GetFinalTexture(false);
        dw.SetPreviewImage(finalTexture);
        DestroyImmediate(finalTexture);
    }

	/// <summary>
	/// Bakes whichever kind of item is selected; the selection becomes None in every case,
	/// including when nothing was selected.
	/// </summary>
	private void DressMaterialOrDecoration()
	{
        IDesignWizard dw = App.Controller.DesignWizard;
        if (dw.GetCurrentWizardSelection() == WizardCurrentSelection.Layer)
		{
			DressMaterial();
		}
		else if (dw.GetCurrentWizardSelection() == WizardCurrentSelection.Decoration)
		{
			DressDecoration();
		}
        dw.SetCurrentWizardSelection(WizardCurrentSelection.None);
	}

    /// <summary>
    /// The layer sprite is put back on its template first, so the bake starts from the bare layer
    /// rather than a previous bake. The render copy's size is the drag sprite's Size scaled by its
    /// texture scale and divided by GlobalTextureScale. For example, size (200, 100), texture scale
    /// (2, 2) and global scale 0.5 give (800, 400).
    /// </summary>
    private void DressMaterial()
    {
        IDesignWizard dw = App.Controller.DesignWizard;
        int material_layer = dw.GetCurrentLayerIndex();

        // Integer division: a height of 1024 gives 512, and 1023 gives 511.
        _renderCameraOrnament.orthographicSize = _dressTextures[material_layer].height / 2;
        _dressSprites[material_layer].renderer.sharedMaterial.mainTexture = _dressTextures[material_layer];

        Texture2D background = _dressSprites[material_layer].renderer.sharedMaterial.mainTexture as Texture2D;
        Texture2D texture2D = _textureDragSprite.renderer.sharedMaterial.mainTexture as Texture2D;

        _textureDragRender.renderer.sharedMaterial.mainTexture = texture2D;

        SetRenderTextureParams();

        _textureDragRender.Color = Color.white;

        _textureDragRender.Size = Vector2.Scale(_textureDragSprite.Size, _textureDragSprite.renderer.sharedMaterial.mainTextureScale) / GlobalVars.GlobalTextureScale;

        _textureDragSprite.gameObject.SetActive(false);

        // The render target matches the background's pixel size; it is destroyed once
        // GetDressTexture has combined it with the background.
        RenderTexture rt = TextureFactory.CreateRender(background.width, background.height);
        _renderCameraOrnament.targetTexture = rt;
        _renderCameraOrnament.Render();
        _renderCameraOrnament.targetTexture = null;

        Texture2D finalLayerTexture = _textureRenderer.GetDressTexture(background, rt, 1f);
        // Apply(false, true) uploads the texture without mipmaps and drops its CPU-side copy, so
        // its pixels can no longer be read back.
        finalLayerTexture.Apply(false, true);

        DestroyImmediate(rt);

        _dressSprites[material_layer].renderer.sharedMaterial.mainTexture = finalLayerTexture;

        dw.SetFinalLayerImageTextureByIndex(material_layer, finalLayerTexture);
    }

    /// <summary>
    /// Renders the selected decoration at the first dress template's size. During the render the
    /// drag sprite's material is swapped for _textureDragSpriteMaterial, and the previous material
    /// is put back afterwards. Print decorations are merged with the dress templates (the second
    /// template only when there are two or more), and the render target is then destroyed. A
    /// non-print keeps the render target itself as its final texture.
    /// </summary>
    private void DressDecoration()
    {
        IDesignWizard dw = App.Controller.DesignWizard;
        _renderCameraOrnament.orthographicSize = _dressTextures[0].height / 2;

        _textureDragRender.renderer.sharedMaterial.mainTexture = dw.GetCurrentDecorationLayer().FinalImageTexture;

        SetRenderTextureParams();

        _textureDragRender.Size = _textureDragSprite.Size / GlobalVars.GlobalTextureScale;

        _textureDragSprite.gameObject.SetActive(false);

        Material prevMaterial = _textureDragSprite.renderer.material;
        _textureDragSprite.renderer.material = _textureDragSpriteMaterial;

        RenderTexture rt = 
            TextureFactory.CreateRender(_dressTextures[0].width, _dressTextures[0].height);
        _renderCameraOrnament.targetTexture = rt;
        _renderCameraOrnament.Render();
	    _renderCameraOrnament.targetTexture = null;

        _textureDragSprite.renderer.material = prevMaterial;

        DecorationData decorData = dw.GetDecorationByIndex(dw.GetCurrentLayerIndex());

        Texture finalDecorTexture;
        if (decorData.isPrint)
        {
            if (_dressTextures.Count == 1)
            {
                finalDecorTexture = _textureRenderer.GetPrintDecorationTexture(rt, _dressTextures[0], null);
            }
            else
            {
                finalDecorTexture = _textureRenderer.GetPrintDecorationTexture(rt, _dressTextures[0], _dressTextures[1]);
            }
            DestroyImmediate(rt);
        }
        else
        {
            finalDecorTexture = rt;
        }
        // The composite sprite covers the first dress template's size, scaled like the other
        // sprites.
        _decorationSprite.Size = _dressTextures[0].GetSize() * GlobalVars.GlobalTextureScale;

		int index = dw.GetCurrentLayerIndex();
        dw.SetDecorationFinalImageTextureByIndex(index, finalDecorTexture);
	    DrawSortedDecorationsLayer();
    }

    /// <summary>
    /// Maps the drag sprite's world position into the render copy's local space with an offset of
    /// (-400, +640), then divides by GlobalTextureScale. With a scale of 1, a drag sprite at (400,
    /// -640) lands at local (0, 0). Rotation, local scale and texture scale are copied, and the
    /// copy's sprite Scale is reset to one.
    /// </summary>
    private void SetRenderTextureParams()
    {
        Vector3 pos = _textureDragRender.transform.localPosition;
        pos.x = _textureDragSprite.transform.position.x - 400f;
        pos.y = _textureDragSprite.transform.position.y + 640f;
        _textureDragRender.transform.localPosition = pos / GlobalVars.GlobalTextureScale;

        _textureDragRender.transform.rotation = _textureDragSprite.transform.rotation;
        _textureDragRender.transform.localScale = _textureDragSprite.transform.localScale;
        _textureDragRender.Scale = Vector2.one;
        _textureDragRender.renderer.sharedMaterial.mainTextureScale = _textureDragSprite.renderer.sharedMaterial.mainTextureScale;

		_multiTouch.Reset();
    }
}
