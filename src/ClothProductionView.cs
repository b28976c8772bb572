using UnityEngine;

/// <summary>
/// Progress bar shown over a rack while its clothes are being produced; the bar's width follows
/// progress from 0 to 1.
/// </summary>
public class ClothProductionView : MonoBehaviour
{
    [SerializeField]
    private exSprite _progressBar;

    private float _fullWidth;
    private float _progress;

    public float progress
    {
        get { return _progress; }
        set
        {
            _progress = value;
            _progressBar.width = _fullWidth * value;
        }
    }

    private void Awake()
    {
        // The bar's width in the prefab is its full length.
        _fullWidth = _progressBar.width;
        progress = 0;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
