/*
 * Drives one clothes-design session. A clothes model is picked directly, from a catalogue or
 * through a client request; each model layer then gets a material, decorations are stacked on top,
 * and the result is saved into the portfolio. Layer state lives in _layers, with one LayerData per
 * model layer image, and decorations live in _decorations. _currentLayer indexes whichever of the
 * two lists _currentSelection names. Picker screens open through App.Controller and report back
 * through the private On...Selected callbacks, which apply the choice and go back a screen.
 * Rendered textures are passed in by callers, saved to disk under names sharing one GUID, and
 * released by ClearWizard, which Finish calls after saving.
 */
using System;
using Fashion;
using System.Collections.Generic;
using UnityEngine;
using System.Collections.ObjectModel;

/// <summary>
/// Класс мастера. Основной манипулятор сценой
/// </summary>
public class DesignWizard : IDesignWizard
{
    /// <summary>
    /// Selects which action PerformTaskDesignComponentByIndex runs on the component it finds.
    /// </summary>
    private enum TaskForDesignComponent { EDIT, DELETE }
    /// <summary>
    /// Stays null for a free user design. ClearWizard does not reset it; it only clears the
    /// request's in-progress flag.
    /// </summary>
    protected ClientRequest _currentClientRequest;
    protected Fashion.ClothesModel _currentClothesModel;
    /// <summary>
    /// Holds the last material and decoration picked, so the purchase callbacks can still apply
    /// them after the market screen returns.
    /// </summary>
    protected Fashion.ClothesMaterial _currentMaterial;
    protected Fashion.ClothesDecoration _currentDecoration;
    /// <summary>
    /// Shared suffix of every image file saved in this session. Start_ChooseClothesModel replaces
    /// it through GenerateCurrentGuidIdentifier.
    /// </summary>
    private Guid _currentGuid;
    /// <summary>
    /// Layer means _currentLayer points into _layers, and Decoration means it points into
    /// _decorations. None means nothing is being edited.
    /// </summary>
    private WizardCurrentSelection _currentSelection;

    /// <summary>
    /// Catalogue shown for picking a model. Its selection callback is set to OnClothesModelChoosed.
    /// </summary>
    protected LayeredList _currentLayeredList;

    /// <summary>
    /// Entries follow the model's layer images in order. ClearDesign releases their contents but
    /// keeps the entries in the list.
    /// </summary>
    private List<LayerData> _layers;
    /// <summary>
    /// Stays null until AddDecoration creates it, so readers check for null.
    /// </summary>
    private List<DecorationData> _decorations;

    /// <summary>
    /// Whether this indexes _layers or _decorations depends on _currentSelection. For decorations,
    /// a value equal to the count makes AddDecoration append.
    /// </summary>
    private int _currentLayer;

    /// <summary>
    /// Files written by SetFinalImage, SetPileImage and SetPreviewImage. SaveDesignedModel attaches
    /// them to the saved design.
    /// </summary>
    private GenericImage _finalDressImage;
    private GenericImage _pileImage;
    private GenericImage _previewDressImage;

    private TextureRenderer _textureRenderer;
    public DesignWizardType _wizardType;
    /// <summary>
    /// Decoration preview images loaded by GetFinalPreviewTexturesList. Their cached textures are
    /// destroyed on the next call or by ClearWizard.
    /// </summary>
    private List<GenericImage> _finalPreviewImagesForErase;
    /// <summary>
    /// Snapshot of the drag parameters taken when a component enters editing, so that cancelling
    /// can restore them.
    /// </summary>
    private LayerData _lastEditableDragParameters = new LayerData();
    /// <summary>
    /// Downscaled copy of the preview written by SetPreviewImage. It is stored as the design's
    /// SmallPreview.
    /// </summary>
    private GenericImage _finalSmallPreviewDressImage;

    /// <summary>
    /// _decorations is left null here; the first AddDecoration creates it.
    /// </summary>
    public DesignWizard()
    {
        _currentLayer = 0;
        _currentSelection = WizardCurrentSelection.None;
        _layers = new List<LayerData>();
    }

    /// <summary>
    /// The wrapper blocks adding or removing layers. LayerData is a reference type, since its
    /// fields are assigned through the list indexer, so callers can still change the entries
    /// themselves.
    /// </summary>
    public ReadOnlyCollection<LayerData> Layers
    {
        get
        {
            if (_layers == null)
                return null;
            return _layers.AsReadOnly();
        }
    }

    /// <summary>
    /// Returns null until the first decoration has been added.
    /// </summary>
    public ReadOnlyCollection<DecorationData> Decorations
    {
        get
        {
            if (_decorations == null)
                return null;
            return _decorations.AsReadOnly();
        }
    }

    public DesignWizardType GetWizardType()
    {
        return _wizardType;
    }

    public Fashion.ClothesModel GetCurrentClothesModel()
    {
        return _currentClothesModel;
    }

    public ClientRequest GetCurrentClientRequest()
    {
        return _currentClientRequest;
    }

    /// <summary>
    /// Выбор (изменение) декорации
    /// </summary>
    public void NextStep_ChooseDecoration()
    {
        // Entering decoration mode points _currentLayer one past the last decoration, so the
        // picked decoration is appended. If already in decoration mode, the index is kept and
        // AddDecoration replaces the decoration there. Example: with 2 decorations the index
        // becomes 2, and the new one lands at index 2.
        var currentLayerIsDecoration = GetCurrentWizardSelection() == WizardCurrentSelection.Decoration;
        if (!currentLayerIsDecoration)
        {
            SetCurrentLayerIndex(GetDecorationsCount());
            SetCurrentWizardSelection(WizardCurrentSelection.Decoration);
        }
        HierarchyList hierarchyList = ListGenerator.GetDecorationsList();
        hierarchyList.OnSelectedItemInHierarchyListDelegate = OnDecorationSelected;
        hierarchyList.OnCloseByBackDelegate = OnBackClickFromMaterialsOrDecorations;
        App.Controller.ShowHierarchyList(hierarchyList);
    }

    /// <summary>
    /// Выбор (изменение) материала
    /// </summary>
    public void NextStep_ChooseMaterial(int layerIndex = (-1))
    {
        // The default of -1 keeps the current selection and index, so the chosen material goes to
        // the layer already current. A non-negative index first switches to layer mode on that
        // layer.
        if (layerIndex >= 0)
        {
            SetCurrentWizardSelection(WizardCurrentSelection.Layer);
            SetCurrentLayerIndex(layerIndex);
        }

        HierarchyList hierarchyList = ListGenerator.GetMaterialsList();
        hierarchyList.OnSelectedItemInHierarchyListDelegate = OnMaterialSelected;
        hierarchyList.OnCloseByBackDelegate = OnBackClickFromMaterialsOrDecorations;
        App.Controller.ShowHierarchyList(hierarchyList);
    }

    public void Start_ChooseClothesModel(ClientRequest clientRequest = null)
    {
        // Releases the textures of any earlier session and clears its request's in-progress flag
        // before the new session begins.
        ClearWizard();

        // A fresh GUID gives this session's saved images file names different from the previous
        // session's.
        GenerateCurrentGuidIdentifier();

        if (clientRequest == null)
        {
            _wizardType = DesignWizardType.UserDesign;
            // For a free design, the catalogue is built from every model group.
            _currentLayeredList = ListGenerator.CreateListByModelGroups(AppModel.Instance.ClothesModelManager.GetAllGroups());
            _currentClientRequest = null;
        }
        else
        {
            // A commission request fixes the model, so the catalogue is skipped. Layers are filled
            // from that model and the design screen opens at once.
            if(clientRequest is CommissionClientRequest)
            {
                _currentClothesModel = ((CommissionClientRequest)clientRequest).SpecificDesign;
                FillWizardAccordingModelSelection();
                _wizardType = DesignWizardType.ClientRequest;
                _currentClientRequest = clientRequest;
                _currentClientRequest.InProgress = true;

                App.UI.ScreensManager.CreateScreen("DesignScreen");
                return;
            }

            if (!(clientRequest is CommissionFBClientRequest))
            {
                _wizardType = DesignWizardType.ClientRequest;
                _currentClientRequest = clientRequest;
                _currentClientRequest.InProgress = true;
                var models = clientRequest.designsForClientRequest();
                // While the tutorial is unfinished and the client requires it, the request's
                // models are replaced by three fixed models looked up by name.
                if(clientRequest.RequestingClient.NeedRequestForTutorial && !AppModel.Instance.Tutorial.IsFinished)
                {
                    List<ClothesModel> firstModels = new List<ClothesModel>();
                    ClothesModelsManager clothesModelsManager = AppModel.Instance.ClothesModelManager;
                    firstModels.Add(clothesModelsManager.GetModelByName("Classic Shift Dress", false));
                    firstModels.Add(clothesModelsManager.GetModelByName("Sleeveless Shift Dress", false));
                    firstModels.Add(clothesModelsManager.GetModelByName("3/4 Sleeve Shift Dress", false));
                    models = firstModels;
                }
                // Shows only the request's allowed models, grouped as categories.
                _currentLayeredList = ListGenerator.CreateListCategoriesOnly(models);
            }
        }



        // Picking an entry in the shown catalogue leads to OnClothesModelChoosed.
        _currentLayeredList.OnSelectedItemInLayeredListDelegate = OnClothesModelChoosed;

        App.Controller.ShowLayeredList(_currentLayeredList, ListScreenType.Design_CatalogueForCreation);
    }

    private void OnClothesModelChoosed(object item, object additionalItem = null)
    {
        _currentClothesModel = (ClothesModel)item;
        // A model from a premium package that is not active first opens the purchase list. Its
        // callback applies the model after the purchase, and backing out resets the selection. Any
        // other model is applied at once.
        if (_currentClothesModel.Package != null
            && _currentClothesModel.Package.IsPremium
            && !_currentClothesModel.Active)
        {
            App.Controller.MarketController.ShowPackageListToPurchase(_currentClothesModel.Package, OnPackageWithClothesSelectedOrPurchased, OnBackClickFromMaterialsOrDecorations);
        }
        else
            ApplyClothesModel();
    }

    public void SetCurrentWizardSelection(WizardCurrentSelection selection)
    {
        _currentSelection = selection;
    }

    public WizardCurrentSelection GetCurrentWizardSelection()
    {
        return _currentSelection;
    }

    public void SetCurrentTextureRenderer(TextureRenderer textureRenderer)
    {
        _textureRenderer = textureRenderer;
    }

    public TextureRenderer GetCurrentColorPickerTextureRenderer()
    {
        return _textureRenderer;
    }

    /// <summary>
    /// One index serves both layers and decorations, so callers set the matching selection
    /// alongside it.
    /// </summary>
    public void SetCurrentLayerIndex(int index)
    {
        _currentLayer = index;
    }

    public int GetCurrentLayerIndex()
    {
        return _currentLayer;
    }

    public DecorationData GetCurrentDecorationLayer()
    {
        // An index past the end gives null instead of throwing. NextStep_ChooseDecoration sets
        // exactly that state before a decoration is picked.
        if (_currentLayer >= _decorations.Count)
        {
            return null;
        }
        return _decorations[_currentLayer];
    }

    public bool SetColorsForLayerByIndex(int layerIndex, List<Color> colors)
    {
        // An index equal to the layer count appends a new layer. Anything larger returns false and
        // changes nothing; the other layer ...ByIndex setters follow the same rule.
        if (!AddLayerWithTestForIndex(layerIndex)) return false;
        _layers[layerIndex].materialData.colors = colors;
        return true;
    }

    public bool SetFinalLayerImageTextureByIndex(int layerIndex, Texture2D finalDressImage)
    {
        if (!AddLayerWithTestForIndex(layerIndex)) return false;
        _layers[layerIndex].finalImageTexture = finalDressImage;
        return true;
    }

    public void SetFinalLayerImageTexture(LayerData layer, Texture2D finalDressImage)
    {
        if (layer == null)
            return;

        layer.finalImageTexture = finalDressImage;
    }

    public bool SetFinalMaterialImageTextureByIndex(int layerIndex, Texture2D finalMaterialImage)
    {
        if (!AddLayerWithTestForIndex(layerIndex)) return false;
        _layers[layerIndex].materialData.finalImageTexture = finalMaterialImage;
        return true;
    }

    public void SetFinalMaterialImageTexture(LayerData layer, Texture2D finalMaterialImage)
    {
        if (layer == null)
            return;

        layer.materialData.finalImageTexture = finalMaterialImage;
    }

    public LayerData GetLayerByIndex(int layerIndex)
    {
        // Returns null for an index at or past the end.
        if (layerIndex >= _layers.Count)
        {
            return null;
        }
        return _layers[layerIndex];
    }

    public int GetLayersCount()
    {
        return _layers.Count;
    }

    public void SetFinalImage(Texture2D finalDressTexture)
    {
        // Every saved image uses the session GUID, so each kind has one file name per session and
        // a repeated call reuses it.
        string fileName = "Final_" + GetGuidIdentifier();
        DiskTools.SaveTextureToFile(finalDressTexture, fileName);
        // The GenericImage refers to the file by name; the texture passed in is neither kept nor
        // destroyed here.
        _finalDressImage = new GenericImage(fileName, GenericImage.ImageSource.FileSystem);
    }

    public GenericImage GetFinalImage()
    {
        return _finalDressImage;
    }

    public void SetPreviewImage(Texture2D previewDressTexture)
    {
        string fileName = "Preview_" + GetGuidIdentifier();
        DiskTools.SaveTextureToFile(previewDressTexture, fileName);
        _previewDressImage = new GenericImage(fileName, GenericImage.ImageSource.FileSystem);


        // The small preview is scaled to fit GlobalVars.ListPreviewSize and saved under its own
        // name. The scaled copy is destroyed right after saving, since only the file is kept.
        Vector2 newSize = TextureTools.GetSizeInBounds(new Vector2(previewDressTexture.width, previewDressTexture.height), GlobalVars.ListPreviewSize);
        Texture2D resizedTexture = TextureTools.ResizeTexture(previewDressTexture, newSize, Color.white);
        fileName = "Final_SmallPreview_" + GetGuidIdentifier();
        DiskTools.SaveTextureToFile(resizedTexture, fileName);
        UnityEngine.Object.DestroyImmediate(resizedTexture);
        _finalSmallPreviewDressImage = new GenericImage(fileName, GenericImage.ImageSource.FileSystem);
        
    }

    public GenericImage GetPreviewImage()
    {
        return _previewDressImage;
    }

    public void SetPileImage(Texture2D pileTexture)
    {
        string fileName = "Pile_" + GetGuidIdentifier();
        DiskTools.SaveTextureToFile(pileTexture, fileName);
        _pileImage = new GenericImage(fileName, GenericImage.ImageSource.FileSystem);
    }

    public GenericImage GetPileImage()
    {
        return _pileImage;
    }

    public void ClearDecorations()
    {
        if (_decorations == null)
            return;

        // Destroys each decoration's cached image texture and its rendered texture before the list
        // is emptied.
        foreach (var decorationData in _decorations)
        {
            decorationData.image.DestroyCachedTexture();
            UnityEngine.Object.Destroy(decorationData.FinalImageTexture);
        }

        _decorations.Clear();
    }

    public int GetDecorationsCount()
    {
        if (_decorations == null)
            return 0;

        return _decorations.Count;
    }

    public bool SetDecorationFinalImageTextureByIndex(int layerIndex, Texture finalDecorationImage)
    {
        // Unlike GetDecorationByIndex, this setter logs a warning for an out-of-range index.
        if (layerIndex >= _decorations.Count)
        {
            Debug.LogWarning("layerIndex >= _decorations.Count");
            return false;
        }
        // Destroys the previous rendered texture before storing the new one, so replacing a render
        // does not leave the old object alive.
        if (_decorations[layerIndex].FinalImageTexture != null)
        {
            UnityEngine.Object.Destroy(_decorations[layerIndex].FinalImageTexture);
        }
        _decorations[layerIndex].FinalImageTexture = finalDecorationImage;
        return true;
    }

    public void SetDecorationFinalImageTexture(DecorationData decoration, Texture finalDecorationImage)
    {
        if (decoration == null)
        {
            Debug.LogWarning("decoration == null");
            return;
        }
        // This setter only assigns the texture; callers such as ClearDecorationLayer destroy the
        // old texture first.
        decoration.FinalImageTexture = finalDecorationImage;
    }

    public bool SetDecorationColorByIndex(int layerIndex, Color color)
    {
        // An out-of-range index returns false and leaves every decoration unchanged.
        if (layerIndex >= _decorations.Count)
        {
            return false;
        }
        _decorations[layerIndex].color = color;
        return true;
    }

    public DecorationData GetDecorationByIndex(int layerIndex)
    {
        if (layerIndex >= _decorations.Count)
        {
            return null;
        }

        return _decorations[layerIndex];
    }

    public void GenerateCurrentGuidIdentifier()
    {
        _currentGuid = Guid.NewGuid();
    }

    public string GetGuidIdentifier()
    {
        return _currentGuid.ToString();
    }


    /// <summary>
    /// Saving has to come first: ClearWizard destroys textures and empties the decorations that
    /// SaveDesignedModel reads.
    /// </summary>
    public void Finish(string modelName = "")
    {
        SaveDesignedModel(modelName);
        ClearWizard();
        return;
    }

    #region NextStep Step - ModelChoose Levels

    private void OnBackClickFromMaterialsOrDecorations()
    {
        // Backing out of a picker, or out of a purchase list opened from one, leaves nothing
        // selected for editing.
        SetCurrentWizardSelection(WizardCurrentSelection.None);
    }

    #region NextStep Step - ModelChoose - Level 2 - Material Choose

    private void OnMaterialSelected(object item)
    {
        _currentMaterial = (Fashion.ClothesMaterial)item;
        // A material that is not active opens its package's purchase list, and the purchase
        // callback applies it afterwards. Active materials are applied right away.
        if (!_currentMaterial.Active)
        {
            App.Controller.MarketController.ShowPackageListToPurchase(_currentMaterial.Package, OnPackageWithMaterialSelectedOrPurchased, OnBackClickFromMaterialsOrDecorations);
        }
        else
        {
            App.UI.ScreensManager.DestroyPreviousScreens();

            ApplyMaterial();
        }
    }

    private void OnPackageWithMaterialSelectedOrPurchased(Package package)
    {
        App.UI.ScreensManager.DestroyPreviousScreens(2);
        ApplyMaterial();
    }

    private void ApplyMaterial()
    {
        // Applies the material to whichever layer index is current, as set by
        // NextStep_ChooseMaterial or by an earlier edit.
        SetMaterialForLayer(GetCurrentLayerIndex(), _currentMaterial);
        App.UI.ScreensManager.BackScreen(false);
    }

    #endregion

    #region NextStep Step - ModelChoose - Level 2 - Decoration Choose

    public void OnDecorationSelected(object item)
    {
        _currentDecoration = (Fashion.ClothesDecoration)item;
        // Works the same way as OnMaterialSelected: a decoration that is not active goes through
        // its package's purchase list first.
        if (!_currentDecoration.Active)
        {
            App.Controller.MarketController.ShowPackageListToPurchase(_currentDecoration.Package, OnPackageWithDecorationSelectedOrPurchased, OnBackClickFromMaterialsOrDecorations);
        }
        else
        {
            App.UI.ScreensManager.DestroyPreviousScreens();

            ApplyDecoration();
        }
    }

    private void OnPackageWithDecorationSelectedOrPurchased(Package package)
    {
        App.UI.ScreensManager.DestroyPreviousScreens(2);
        ApplyDecoration();
    }

    private void ApplyDecoration()
    {
        // AddDecoration appends or replaces depending on _currentLayer, as
        // NextStep_ChooseDecoration left it.
        AddDecoration(_currentDecoration);
        App.UI.ScreensManager.BackScreen(false);
    }

    #endregion

    #region NextStep Step - ModelChoose - Level 2 - Model Choose

    private void OnPackageWithClothesSelectedOrPurchased(Package package)
    {
        App.UI.ScreensManager.DestroyPreviousScreens();

        ApplyClothesModel();
    }

    private void ApplyClothesModel()
    {
        // Builds the layer list for the chosen model, then asks for confirmation of the choice.
        FillWizardAccordingModelSelection();
        App.Controller.ShowConfirmationClothesModelScreen(ConfirmClothesScreenType.DesignChooseForCreate);
    }

    #endregion
    #endregion


    #region Wizard Information Operations

    protected void FillWizardAccordingModelSelection()
    {
        // Drops the old entries without destroying their textures; Start_ChooseClothesModel has
        // already run ClearWizard by this point.
        _layers.Clear();

        // Creates one LayerData per model layer image and sets imagePath to that image's name;
        // SetMaterialForLayer fills in materials later. Example: a model with 3 layer images
        // yields layers 0 to 2.
        for(int i = 0; i < _currentClothesModel.GetLayersImages().Count; i++)
        {
            AddLayer();
            _layers[i].imagePath = _currentClothesModel.GetLayersImages()[i].ImageName;
        }
    }

    private bool AddLayer()
    {
        // Each layer starts with an empty MaterialData, so the material setters have an object to
        // write into.
        LayerData layerData = new LayerData();
        MaterialData materialData = new MaterialData();
        layerData.materialData = materialData;

        _layers.Add(layerData);
        return true;
    }

    private bool AddLayerWithTestForIndex(int layerIndex)
    {
        // Returns true for an existing index, and appends a layer and returns true for an index
        // equal to the count. Any larger index returns false. Example: with 3 layers, 2 gives
        // true, 3 appends a fourth, and 5 gives false.
        if (layerIndex == _layers.Count)
        {
            return AddLayer();
        }
        else if (layerIndex > _layers.Count)
        {
            return false;
        }
        return true;
    }

    #region Layers Operations

    public bool SetMaterialForLayer(int layerIndex, Fashion.ClothesMaterial material)
    {
        if (!AddLayerWithTestForIndex(layerIndex)) return false;
        // Resets the layer's rendered material texture reference to null. This call does not
        // destroy the old texture object.
        SetFinalMaterialImageTextureByIndex(layerIndex, null);
        if (material == null)
        {
            Debug.LogError("GetModelByName error at SetMaterialForLayer");
            return false;
        }

        // Copies each material layer's image name, color and fixed flag into parallel lists.
        // Position i in images, colors and isFixed always refers to the same material layer.
        ReadOnlyCollection<ClothesMaterial.Layer> layers = material.Layers;
        List<string> imagePaths = new List<string>();
        List<Color> colors = new List<Color>();
        List<bool> fixedFlags = new List<bool>();
        for (int i = 0; i < layers.Count; i++)
        {
            imagePaths.Add(layers[i].image.ImageName);
            colors.Add(layers[i].color);
            fixedFlags.Add(layers[i].isFixed);
        }

        _layers[layerIndex].materialData.images = new List<GenericImage>();

        for (int i = 0; i < imagePaths.Count; i++)
        {
            // Each image is loaded by name from the Expansion source under "Materials".
            _layers[layerIndex].materialData.images.Add(new GenericImage(imagePaths[i], GenericImage.ImageSource.Expansion, "Materials"));
        }

        _layers[layerIndex].materialData.colors = colors;
        _layers[layerIndex].materialData.name = material.Name;
        _layers[layerIndex].materialData.isFixed = fixedFlags;

        _layers[layerIndex].clothesMaterial = material;
        // Resets the drag parameters, so a newly applied material starts from them.
        _layers[layerIndex].ResetDragParameters();
        return true;
    }

    public bool IsCurrentLayerContainNonFixedMaterials()
    {
        // Outside layer mode the answer is true. In layer mode it is true only if the current
        // layer exists and at least one of its material layers is not fixed.
        bool isLayerOperation = GetCurrentWizardSelection() == WizardCurrentSelection.Layer;
        if (isLayerOperation)
        {
            LayerData layer = GetLayerByIndex(GetCurrentLayerIndex());
            bool isContainNonFixed = layer != null && layer.materialData.isFixed.Contains(false);
            if (layer != null && isContainNonFixed)
                return true;

            return false;
        }
        return true;
    }

    #endregion

    #region Decorations Operations

    public bool AddDecoration(Fashion.ClothesDecoration decoration)
    {
        if (_decorations == null)
            _decorations = new List<DecorationData>();

        if (decoration == null)
        {
            Debug.LogError("GetModelByName error at AddDecorationF");
            return false;
        }

        DecorationData newDecoration = new DecorationData();
        newDecoration.image = decoration.Image;
        newDecoration.color = decoration.ColorDecoration;
        newDecoration.name = decoration.Name;

        newDecoration.clothesDecoration = decoration;

        // A decoration counts as a print if any of its traits is named exactly "Print".
        bool isPrint = false;
        ReadOnlyCollection<Trait> traits = decoration.GetTraits();

        foreach (Trait trait in traits)
        {
            if (trait.Name.Equals("Print"))
            {
                isPrint = true;
            }
        }

        newDecoration.isPrint = isPrint;

        // An index past the end appends the new decoration; otherwise it replaces the decoration
        // at _currentLayer.
        if (_currentLayer >= _decorations.Count)
        {
            _decorations.Add(newDecoration);
        }
        else
        {
            _decorations[_currentLayer] = newDecoration;
        }
        // Afterwards the index points at the last decoration, even when an earlier one was
        // replaced. Example: replacing index 0 of 3 leaves _currentLayer at 2.
        SetCurrentLayerIndex(GetDecorationsCount() - 1);
        return true;
    }

    #endregion
    #endregion

    public DragParameters GetLastEditableDragParameters()
    {
        return _lastEditableDragParameters;
    }

    public void CancelCurrentEditing()
    {
        // Cancelling removes an edited decoration entirely, while an edited layer gets its saved
        // drag parameters back.
        if (_currentSelection == WizardCurrentSelection.Decoration)
        {
            CancelCurrentDecoration();
        }
        else if (_currentSelection == WizardCurrentSelection.Layer)
        {
            CancelCurrentLayer();
        }
        SetCurrentWizardSelection(WizardCurrentSelection.None);
    }

    private void CancelCurrentDecoration()
    {
        DecorationData decoration = GetCurrentDecorationLayer();

        ClearDecorationLayer(decoration);
    }

    private void CancelCurrentLayer()
    {
        LayerData layer = GetLayerByIndex(GetCurrentLayerIndex());

        // Restores the snapshot that PerformTaskDesignComponentByIndex took when editing started.
        layer.CopyDragParameters(_lastEditableDragParameters);
        layer.Editing = false;
    }

    private void SaveDesignedModel(string modelName)
    {
        ClothesModel model = GetCurrentClothesModel();

        PortfolioManager portfolioManager = AppModel.Instance.PortfolioManager;
        DesignedClothesItem designedItem = portfolioManager.CreateDesignedClothesItem(modelName, GetGuidIdentifier(), model);
        designedItem.Preview = GetPreviewImage();
        designedItem.Image = GetFinalImage();
        designedItem.PileImage = GetPileImage();
        designedItem.SmallPreview = _finalSmallPreviewDressImage;
        
        // Looks materials and decorations up again by name through the managers. ClearLayer nulls
        // clothesMaterial but keeps materialData.name.
        ClothesMaterialsManager materialsManager = AppModel.Instance.MaterialsManager;
        List<ClothesMaterial> materialsUsed = new List<ClothesMaterial>();
        for (int i = 0; i < _layers.Count; i++)
        {
            materialsUsed.Add(materialsManager.GetMaterialByName(_layers[i].materialData.name));
        }
        designedItem.MaterialsUsed = materialsUsed;

        ClothesDecorationsManager decorationsManager = AppModel.Instance.DecorationsManager;
        List<ClothesDecoration> decorationsUsed = new List<ClothesDecoration>();
        for (int i = 0; _decorations != null && i < _decorations.Count; i++)
        {
            decorationsUsed.Add(decorationsManager.GetDecorationByName(_decorations[i].name));
        }
        designedItem.DecorationsUsed = decorationsUsed;

        // Only a design with at least one decoration is reported as using one.
        if (decorationsUsed.Count > 0)
        {
            portfolioManager.DesignedPieceUsingDecoration();
        }

        // Attaches a design made for a request to that request before the portfolio records it.
        if (_currentClientRequest != null)
        {
            _currentClientRequest.SetCurrentDesign(designedItem);
        }

        portfolioManager.DesignCreated(designedItem, _currentClientRequest);

        // Persists app state once the portfolio holds the new design.
        AppModel.Instance.Serialize();
    }

    public bool TryPurchaseDesignScreenItems(bool onlyTestGiftCardsExist = false)
    {
        // With onlyTestGiftCardsExist, this only checks whether gift cards cover the total.
        // Otherwise it spends them; either way the result comes from MarketController.
        int finalCost = GetTotalPrice();
        MarketController mc = App.Controller.MarketController;
        if (onlyTestGiftCardsExist)
            return mc.CanAffordPurchaseWithGiftCards(finalCost);

        return mc.PurchaseWithGiftCards(finalCost);
    }

    public int GetTotalPrice()
    {
        // Adds the PurchaseCost of each layer's material, skipping layers without one, plus each
        // decoration's cost. Example: layers costing 3 and 5, one empty layer and a decoration
        // costing 2 give 10.
        int finalCost = 0;
        if (_layers != null)
        {
            foreach (var layer in _layers)
            {
                if (layer.clothesMaterial != null)
                {
                    finalCost += layer.clothesMaterial.PurchaseCost;
                }
            }
        }

        if (_decorations != null)
        {
            foreach (var decoration in _decorations)
            {
                if (decoration != null)
                {
                    finalCost += decoration.clothesDecoration.PurchaseCost;
                }
            }
        }

        return finalCost;
    }

    public List<Texture> GetFinalPreviewTexturesList()
    {
        // Releases the textures loaded for the previous list before building a new one.
        ClearFinalPreviewTexturesList();



        _finalPreviewImagesForErase = new List<GenericImage>();
        List<Texture> _finalPreviewTexturesList = new List<Texture>();

        if (_layers != null)
            foreach (LayerData layer in _layers)
            {
                // Leaves out layers that are being edited or have no render. For included layers,
                // the material's rendered texture is listed.
                if ((null != layer.finalImageTexture && !layer.Editing))
                {
                    _finalPreviewTexturesList.Add(layer.materialData.finalImageTexture);
                }
            }

        if (_decorations != null)
            foreach (var decoration in _decorations)
            {
                if ((null != decoration.FinalImageTexture && !decoration.Editing))
                {
                    // Decorations contribute their catalogue preview image. Loading it caches a
                    // texture, so the image is remembered and released on the next call.
                    _finalPreviewTexturesList.Add(decoration.clothesDecoration.PreviewImage.GetTexture());
                    _finalPreviewImagesForErase.Add(decoration.clothesDecoration.PreviewImage);
                }
            }



        return _finalPreviewTexturesList;
    }

    private void ClearFinalPreviewTexturesList()
    {

        if (_finalPreviewImagesForErase != null)
        {
            foreach (GenericImage image in _finalPreviewImagesForErase)
            {
                image.DestroyCachedTexture();
            }
            _finalPreviewImagesForErase.Clear();
        }
    }

    #region Wizard Operations (Edit, Delete)

    public void EditDesignComponentByIndex(int index)
    {
        PerformTaskDesignComponentByIndex(index, TaskForDesignComponent.EDIT);
    }

    public void RemoveDesignComponentByIndex(int index)
    {
        PerformTaskDesignComponentByIndex(index, TaskForDesignComponent.DELETE);
    }

    private void PerformTaskDesignComponentByIndex(int index, TaskForDesignComponent task)
    {
        // index counts only components that have a rendered texture, layers first and then
        // decorations. realIndex is that visible position, while realIndexWithoutEmptyLayers and
        // realIndexDecor track positions in the lists themselves. Example: with layers A (no
        // texture), B and C and decoration D, index 1 maps to C at list index 2, and index 2 maps
        // to D at decoration index 0.
        int realIndex = 0;
        int realIndexWithoutEmptyLayers = 0;
        if (_layers != null)
            foreach (var layer in _layers)
            {
                if (null != layer.finalImageTexture)
                {
                    if (realIndex == index)
                    {
                        if (task == TaskForDesignComponent.DELETE)
                        {
                            // Deleting keeps the layer in the list but drops its textures and
                            // material.
                            ClearLayerByIndex(realIndexWithoutEmptyLayers);
                            SetCurrentWizardSelection(WizardCurrentSelection.None);
                        }

                        if (task == TaskForDesignComponent.EDIT)
                        {
                            LayerData layerData = GetLayerByIndex(realIndexWithoutEmptyLayers);
                            layerData.Editing = true;
                            SetCurrentLayerIndex(realIndexWithoutEmptyLayers);
                            SetCurrentWizardSelection(WizardCurrentSelection.Layer);
                            // Saves the current drag parameters so CancelCurrentEditing can roll
                            // them back.
                            _lastEditableDragParameters.CopyDragParameters(layerData);
                        }
                        return;
                    }
                    realIndex++;
                }
                realIndexWithoutEmptyLayers++;
            }

        // Decorations continue the visible count where the layers stopped. If index matches no
        // component, the method returns without changing anything.
        int realIndexDecor = 0;
        if (_decorations != null)
            foreach (var decoration in _decorations)
            {
                if (null != decoration.FinalImageTexture)
                {
                    if (realIndex == index)
                    {
                        if (task == TaskForDesignComponent.DELETE)
                        {
                            // Deleting removes the decoration from the list, so later decorations
                            // shift down by one.
                            ClearDecorationLayerByIndex(realIndexDecor);
                            SetCurrentWizardSelection(WizardCurrentSelection.None);
                        }

                        if (task == TaskForDesignComponent.EDIT)
                        {
                            DecorationData decorationData = GetDecorationByIndex(realIndexDecor);
                            decorationData.Editing = true;
                            // While it is being edited, the decoration has no rendered texture, so
                            // this method and GetFinalPreviewTexturesList skip it.
                            UnityEngine.Object.Destroy(decorationData.FinalImageTexture);
                            SetDecorationFinalImageTextureByIndex(realIndexDecor, null);
                            SetCurrentLayerIndex(realIndexDecor);
                            SetCurrentWizardSelection(WizardCurrentSelection.Decoration);

                            // Takes the snapshot that cancelling restores.
                            _lastEditableDragParameters.CopyDragParameters(decorationData);
                        }
                        return;
                    }
                    realIndex++;
                }
                realIndexDecor++;
            }

    }

    #endregion

    public void ClearWizard()
    {
        ClearDesign();
        ClearFinalPreviewTexturesList();

        // The request stays referenced; only its in-progress flag is cleared.
        if (_currentClientRequest != null)
        {
            _currentClientRequest.InProgress = false;
        }
    }

    public void ClearDesign()
    {
        // Layers stay in the list; only their textures and material are released.
        for (int i = 0; i < GetLayersCount(); i++)
        {
            ClearLayerByIndex(i);
        }


        if (_finalDressImage != null)
        {
            _finalDressImage.DestroyCachedTexture();
            _finalDressImage = null;
        }


        // ClearDecorationLayer removes each entry from the list, so the count drops as i grows,
        // and ClearDecorations below handles whatever remains. Example: with 3 decorations, this
        // loop removes the first and third, and ClearDecorations handles the second.
        for (int i = 0; i < GetDecorationsCount(); i++)
        {
            ClearDecorationLayerByIndex(i);
        }

        ClearDecorations();

        SetCurrentWizardSelection(WizardCurrentSelection.None);
    }


    private void ClearLayerByIndex(int index)
    {
        LayerData layer = GetLayerByIndex(index);

        ClearLayer(layer);
    }

    private void ClearLayer(LayerData layer)
    {

        // Destroys each texture before dropping its reference, because the setters only assign.
        UnityEngine.Object.Destroy(layer.materialData.finalImageTexture);
        SetFinalMaterialImageTexture(layer, null);

        UnityEngine.Object.Destroy(layer.finalImageTexture);
        SetFinalLayerImageTexture(layer, null);

        // A null material takes the layer out of GetTotalPrice.
        layer.clothesMaterial = null;
    }

    private void ClearDecorationLayerByIndex(int index)
    {
        DecorationData decoration = GetDecorationByIndex(index);

        ClearDecorationLayer(decoration);
    }

    private void ClearDecorationLayer(DecorationData decoration)
    {
        // Destroys the render, detaches the catalogue decoration and removes the entry from
        // _decorations.
        UnityEngine.Object.Destroy(decoration.FinalImageTexture);
        SetDecorationFinalImageTexture(decoration, null);

        decoration.clothesDecoration = null;

        _decorations.Remove(decoration);
    }
}
