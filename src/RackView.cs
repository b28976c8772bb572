using System;
using Fashion;
using UnityEngine;

/// <summary>
/// A mannequin rack in the boutique: shows the design put on it, its lock or price sign, a
/// highlight while selected, and reports clicks on its button. Sale views are placed under
/// saleViewPivot.
/// </summary>
public class RackView : MonoBehaviour
{
    [SerializeField]
    private Button _button;
    [SerializeField]
    private CustomSprite _cloth;
    [SerializeField]
    private Transform _saleViewPivot;
    [SerializeField]
    private GameObject _highlight;
    [SerializeField]
    private GameObject _lockSign;
    [SerializeField]
    private GameObject _priceSign;

    public int number;

    public event Action<RackView> onClick;
    public event Action Dressed;

    private Vector2 _clothSize;
    private GenericImage _image;
    private bool _ownsImage;
    private bool _isPurchased = true;
    private bool _isLocked;

    public Transform saleViewPivot
    {
        get { return _saleViewPivot; }
    }

    public bool IsDressed { get; private set; }

    public bool IsEnabled
    {
        get { return _button.IsEnabled; }
        set { _button.IsEnabled = value; }
    }

    public bool isPurchased
    {
        set
        {
            _isPurchased = value;
            RefreshSigns();
        }
    }

    public bool isLocked
    {
        set
        {
            _isLocked = value;
            RefreshSigns();
        }
    }

    private void Awake()
    {
        _clothSize = _cloth.Size;
        _button.onClick += Button_onClick;
        _cloth.gameObject.SetActive(false);
        _highlight.SetActive(false);
        RefreshSigns();
    }

    private void OnDestroy()
    {
        FreeImage();
    }

    /// <summary>
    /// Shows a catalogue model, such as a reward design.
    /// </summary>
    public void Dress(ClothesModel model)
    {
        ShowImage(model.LargeThumbnailImage.Clone(), true);
    }

    public void Dress(DesignedClothesItem design)
    {
        Dress(design, design.Image.Clone(), true);
    }

    /// <summary>
    /// With ownsImage the rack frees the image's texture when undressed or destroyed; otherwise
    /// the caller keeps and frees it.
    /// </summary>
    public void Dress(DesignedClothesItem design, GenericImage image, bool ownsImage)
    {
        ShowImage(image, ownsImage);
    }

    public void Undress()
    {
        FreeImage();
        _cloth.gameObject.SetActive(false);
        IsDressed = false;
    }

    public void Highlight()
    {
        _highlight.SetActive(true);
    }

    public void Unhighlight()
    {
        _highlight.SetActive(false);
    }

    private void ShowImage(GenericImage image, bool ownsImage)
    {
        FreeImage();
        _image = image;
        _ownsImage = ownsImage;

        Texture2D texture = image.GetTexture();
        _cloth.renderer.material.mainTexture = texture;
        TextureTools.NormalizeSpriteRatioForNewTexture(_cloth, texture, _clothSize.x, _clothSize.y);
        _cloth.gameObject.SetActive(true);
        IsDressed = true;

        if (Dressed != null)
        {
            Dressed();
        }
    }

    private void FreeImage()
    {
        if (_image != null && _ownsImage)
        {
            _image.DestroyCachedTexture();
        }
        _image = null;
    }

    /// <summary>
    /// A locked rack shows its lock; an unlocked one that is not bought yet shows its price.
    /// </summary>
    private void RefreshSigns()
    {
        _lockSign.SetActive(_isLocked);
        _priceSign.SetActive(!_isLocked && !_isPurchased);
    }

    private void Button_onClick(Button button)
    {
        if (onClick != null)
        {
            onClick(this);
        }
    }
}
