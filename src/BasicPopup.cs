using System;
using UnityEngine;

/// <summary>
/// A popup with a title, a message and a cancel button. The newest open popup is CurrentPopup;
/// closing it makes the one it opened over current again.
/// </summary>
public class BasicPopup : MonoBehaviour
{
    [SerializeField]
    private exSpriteFont _titleLabel;
    [SerializeField]
    private exSpriteFont _messageLabel;
    [SerializeField]
    protected Button _cancelButton;

    private string _title;
    private string _message;
    private BasicPopup _previousPopup;

    public static BasicPopup CurrentPopup { get; private set; }

    /// <summary>
    /// Raised when the popup is closed by its cancel button or by Close.
    /// </summary>
    public event Action Canceled;

    // The texts are kept here as well, so a popup made without its prefab (no labels) holds them.
    public string Title
    {
        get { return _title; }
        set
        {
            _title = value;
            if (_titleLabel != null)
            {
                _titleLabel.text = value;
            }
        }
    }

    public string Message
    {
        get { return _message; }
        set
        {
            _message = value;
            if (_messageLabel != null)
            {
                _messageLabel.text = value;
            }
        }
    }

    protected virtual void Awake()
    {
        _previousPopup = CurrentPopup;
        CurrentPopup = this;
        if (_cancelButton != null)
        {
            _cancelButton.onClick += b => Close();
        }
    }

    /// <summary>
    /// Closes the popup as cancelled.
    /// </summary>
    public void Close()
    {
        Dismiss();
        if (Canceled != null)
        {
            Canceled();
        }
    }

    /// <summary>
    /// Removes the popup without raising Canceled.
    /// </summary>
    protected void Dismiss()
    {
        if (CurrentPopup == this)
        {
            CurrentPopup = _previousPopup;
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// A null text hides the button; an empty one keeps the prefab's label.
    /// </summary>
    protected static void SetButton(Button button, string text)
    {
        if (button == null)
        {
            return;
        }
        if (text == null)
        {
            button.Hide();
            return;
        }
        button.ShowAndEnable();
        if (text.Length > 0)
        {
            button.label = text;
        }
    }
}
