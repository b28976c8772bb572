using System;
using UnityEngine;

/// <summary>
/// The game's popups: questions, warnings, client messages, text input and purchases. Each Show
/// call opens a new popup from the "Popup" prefab in Resources, or builds a bare one in code when
/// there is no prefab. Its first button cancels (Canceled, Close); the others close it and then
/// call their action.
/// </summary>
public class Popup : BasicPopup
{
    [SerializeField]
    private Button _okButton;
    [SerializeField]
    private Button _thirdButton;
    [SerializeField]
    private exSprite _clientFace;

    private Action _okAction;
    private Action _thirdAction;

    protected override void Awake()
    {
        base.Awake();
        if (_okButton != null)
        {
            _okButton.onClick += b => Press(_okAction);
        }
        if (_thirdButton != null)
        {
            _thirdButton.onClick += b => Press(_thirdAction);
        }
    }

    private void Press(Action action)
    {
        Dismiss();
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// A question with a cancel button and an OK button.
    /// </summary>
    public static Popup Show(string title, string message, string cancelText, string okText, Action cancelAction, Action okAction)
    {
        Popup popup = Create(title, message, cancelText, okText, null);
        popup.Canceled += cancelAction;
        popup._okAction = okAction;
        return popup;
    }

    /// <summary>
    /// A message with one button, which calls closeAction. With closeOthers set, a popup already
    /// open is closed (cancelled) first.
    /// </summary>
    public static Popup ShowWarning(string title, string message, string buttonText = "", Action closeAction = null, bool closeOthers = false)
    {
        if (closeOthers && CurrentPopup != null)
        {
            CurrentPopup.Close();
        }
        Popup popup = Create(title, message, buttonText, null, null);
        popup.Canceled += closeAction;
        return popup;
    }

    /// <summary>
    /// A client's words beside her face from the "Clients" atlas.
    /// </summary>
    public static Popup ShowClientPopup(string message, string faceImageName, Action closeAction)
    {
        Popup popup = Create(string.Empty, message, string.Empty, null, null);
        if (popup._clientFace != null)
        {
            popup._clientFace.gameObject.SetActive(true);
            popup._clientFace.SetSprite(Resources.Load<exAtlas>("Clients"), faceImageName);
        }
        popup.Canceled += closeAction;
        return popup;
    }

    /// <summary>
    /// Edits text, shown as the message. OK hands the text to onEntered, or calls onMissing
    /// instead when the text is empty and onMissing is given.
    /// </summary>
    public static Popup ShowTextInput(string title, string text, Action<string> onEntered, Action onMissing = null)
    {
        Popup popup = Create(title, text, string.Empty, string.Empty, null);
        popup._okAction = () =>
        {
            if (string.IsNullOrEmpty(popup.Message) && onMissing != null)
            {
                onMissing();
            }
            else
            {
                onEntered(popup.Message);
            }
        };
        return popup;
    }

    /// <summary>
    /// A purchase offer: cancel, and one or two ways to pay (the second button only with
    /// secondAction).
    /// </summary>
    public static Popup ShowPurchase(string title, string message, Action cancelAction, Action firstAction, Action secondAction = null)
    {
        Popup popup = Create(title, message, string.Empty, string.Empty, secondAction != null ? string.Empty : null);
        popup.Canceled += cancelAction;
        popup._okAction = firstAction;
        popup._thirdAction = secondAction;
        return popup;
    }

    private static Popup Create(string title, string message, string cancelText, string okText, string thirdText)
    {
        GameObject prefab = (GameObject)Resources.Load("Popup");
        Popup popup = prefab != null
            ? ((GameObject)Instantiate(prefab)).GetComponent<Popup>()
            : new GameObject("Popup").AddComponent<Popup>();
        popup.Title = title;
        popup.Message = message;
        SetButton(popup._cancelButton, cancelText);
        SetButton(popup._okButton, okText);
        SetButton(popup._thirdButton, thirdText);
        if (popup._clientFace != null)
        {
            popup._clientFace.gameObject.SetActive(false);
        }
        return popup;
    }
}
