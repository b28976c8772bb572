/*
 * Contract for a step-by-step clothes design wizard: methods named Start_, NextStep_ and Finish
 * mark a sequence, but the interface enforces no order. Layers and decorations are reached by
 * index or as objects, and final, preview and pile images go in as Texture2D and come back as
 * GenericImage. The current selection, layer index and texture renderer are wizard state that the
 * screens share through the Set and Get pairs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public interface IDesignWizard
{
    DesignWizardType GetWizardType();

    /// <summary>
    /// ReadOnlyCollection blocks Add and Remove through these properties; changes to the wrapped
    /// list still show through.
    /// </summary>
    ReadOnlyCollection<LayerData> Layers { get; }
    ReadOnlyCollection<DecorationData> Decorations { get; }

    /// <summary>
    /// Interface defaults bind at the call site, so calls made through IDesignWizard use null here
    /// and -1 below, whatever the implementation declares.
    /// </summary>
    void Start_ChooseClothesModel(ClientRequest request = null);
    void NextStep_ChooseDecoration();
    void NextStep_ChooseMaterial(int layerIndex = -1);
    void Finish(string modelName = "");
    void ClearDesign();
    void ClearWizard();
    void CancelCurrentEditing();
    DragParameters GetLastEditableDragParameters();
    Fashion.ClothesModel GetCurrentClothesModel();
    ClientRequest GetCurrentClientRequest();
    void SetCurrentWizardSelection(WizardCurrentSelection selection);
    WizardCurrentSelection GetCurrentWizardSelection();
    void SetCurrentTextureRenderer(TextureRenderer textureRenderer);
    TextureRenderer GetCurrentColorPickerTextureRenderer();
    void SetCurrentLayerIndex(int index);
    int GetCurrentLayerIndex();
    bool TryPurchaseDesignScreenItems(bool onlyTestGiftCardsExist = false);
    int GetTotalPrice();
    /// <summary>
    /// Index-based setters return bool, while their LayerData or DecorationData twins return void.
    /// </summary>
    bool SetColorsForLayerByIndex(int layerIndex, List<Color> colors);
    bool SetFinalLayerImageTextureByIndex(int layerIndex, Texture2D finalDressImage);
    void SetFinalLayerImageTexture(LayerData layer, Texture2D finalDressImage);
    bool SetFinalMaterialImageTextureByIndex(int layerIndex, Texture2D finalMaterialImage);
    void SetFinalMaterialImageTexture(LayerData layer, Texture2D finalMaterialImage);
    LayerData GetLayerByIndex(int layerIndex);
    int GetLayersCount();
    DecorationData GetCurrentDecorationLayer();
    void SetFinalImage(Texture2D finalDressTexture);
    GenericImage GetFinalImage();
    void SetPreviewImage(Texture2D previewDressTexture);
    GenericImage GetPreviewImage();
    void SetPileImage(Texture2D pileTexture);
    GenericImage GetPileImage();
    void ClearDecorations();
    int GetDecorationsCount();
    /// <summary>
    /// The decoration setters take Texture, not Texture2D, so any texture subclass such as
    /// RenderTexture is accepted.
    /// </summary>
    bool SetDecorationFinalImageTextureByIndex(int layerIndex, Texture finalDecorationImage);
    void SetDecorationFinalImageTexture(DecorationData decoration, Texture finalDecorationImage);
    bool SetDecorationColorByIndex(int layerIndex, Color color);
    DecorationData GetDecorationByIndex(int layerIndex);
    void GenerateCurrentGuidIdentifier();
    string GetGuidIdentifier();
    bool IsCurrentLayerContainNonFixedMaterials();
    /// <summary>
    /// Returns a mutable List, unlike the read-only Layers and Decorations views.
    /// </summary>
    List<Texture> GetFinalPreviewTexturesList();
    void RemoveDesignComponentByIndex(int index);
    void EditDesignComponentByIndex(int index);
}
