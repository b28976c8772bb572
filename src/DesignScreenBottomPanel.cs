using System;
using UnityEngine;

/// <summary>
/// The row under the design: one slot per finished component (layers first, then decorations),
/// each with an edit and a delete button that report the slot's index.
/// </summary>
public class DesignScreenBottomPanel : MonoBehaviour
{
    [SerializeField]
    private CustomSprite[] _slots;
    [SerializeField]
    private Button[] _editButtons;
    [SerializeField]
    private Button[] _deleteButtons;

    private Vector2[] _slotSizes;

    public event Action<int> EditTexture;
    public event Action<int> DeleteTexture;

    private void Awake()
    {
        _slotSizes = new Vector2[_slots.Length];
        for (int i = 0; i < _slots.Length; i++)
        {
            _slotSizes[i] = _slots[i].Size;
        }
        SetTextures(new Texture[0]);
    }

    /// <summary>
    /// Slots beyond the textures given are hidden.
    /// </summary>
    public void SetTextures(Texture[] textures)
    {
        for (int i = 0; i < _slots.Length; i++)
        {
            bool used = i < textures.Length;
            _slots[i].gameObject.SetActive(used);
            if (!used)
            {
                _editButtons[i].Hide();
                _deleteButtons[i].Hide();
            }
            else
            {
                _editButtons[i].ShowAndEnable();
                _deleteButtons[i].ShowAndEnable();
                _slots[i].renderer.material.mainTexture = textures[i];
                TextureTools.NormalizeSpriteRatioForNewTexture(_slots[i], (Texture2D)textures[i], _slotSizes[i].x, _slotSizes[i].y);
            }
        }
    }

    /// <summary>
    /// Off while a component is being fitted, so another one cannot be picked meanwhile.
    /// </summary>
    public void SetTexturePreviewsEnabled(bool isEnabled)
    {
        for (int i = 0; i < _slots.Length; i++)
        {
            _editButtons[i].IsEnabled = isEnabled;
            _deleteButtons[i].IsEnabled = isEnabled;
        }
    }

    /// <summary>
    /// Clicks are taken only while the design screen has the focus. The screen also calls this
    /// again after an edit or a delete, so handlers are dropped first to be added only once.
    /// </summary>
    public void OnFocus()
    {
        OnLostFocus();
        for (int i = 0; i < _slots.Length; i++)
        {
            _editButtons[i].onClick += OnEditClick;
            _deleteButtons[i].onClick += OnDeleteClick;
        }
    }

    public void OnLostFocus()
    {
        for (int i = 0; i < _slots.Length; i++)
        {
            _editButtons[i].onClick -= OnEditClick;
            _deleteButtons[i].onClick -= OnDeleteClick;
        }
    }

    private void OnEditClick(Button button)
    {
        if (EditTexture != null)
        {
            EditTexture(Array.IndexOf(_editButtons, button));
        }
    }

    private void OnDeleteClick(Button button)
    {
        if (DeleteTexture != null)
        {
            DeleteTexture(Array.IndexOf(_deleteButtons, button));
        }
    }
}
