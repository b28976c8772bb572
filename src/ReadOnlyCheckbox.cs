using UnityEngine;

/// <summary>
/// A checkbox with a label that only shows a state: it has no button and ignores touches.
/// </summary>
public class ReadOnlyCheckbox : MonoBehaviour
{
    [SerializeField]
    private exSpriteFont _label;
    [SerializeField]
    private GameObject _checkMark;
    [SerializeField]
    private exSprite _box;

    public string text
    {
        get { return _label.text; }
        set { _label.text = value; }
    }

    public bool IsChecked
    {
        get { return _checkMark.activeSelf; }
        set { _checkMark.SetActive(value); }
    }

    /// <summary>
    /// The box's height, used to stack checkboxes one under another.
    /// </summary>
    public float height
    {
        get { return _box.height; }
    }
}
