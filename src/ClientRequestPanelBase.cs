using System;
using UnityEngine;

/// <summary>
/// A panel showing one client request with accept, decline and ask-Anna buttons.
/// </summary>
public abstract class ClientRequestPanelBase : GenericPanel
{
    [SerializeField]
    protected exSpriteFont _requestLabel;
    [SerializeField]
    private Button _acceptButton;
    [SerializeField]
    private Button _declineButton;
    [SerializeField]
    private Button _askAnnaButton;

    public event Action<ClientRequest> Accepted;
    public event Action Declined;
    public event Action AnnaAsked;

    public ClientRequest Request { get; protected set; }

    protected override void Awake()
    {
        base.Awake();
        _acceptButton.onClick += AcceptButton_Click;
        _declineButton.onClick += DeclineButton_Click;
        _askAnnaButton.onClick += AskAnnaButton_Click;
    }

    private void AcceptButton_Click(Button button)
    {
        if (Accepted != null)
        {
            Accepted(Request);
        }
    }

    private void DeclineButton_Click(Button button)
    {
        if (Declined != null)
        {
            Declined();
        }
    }

    /// <summary>
    /// Anna gives (or offers to sell) a tip for the request.
    /// </summary>
    private void AskAnnaButton_Click(Button button)
    {
        App.Controller.TipSystemController.ShowTip(Request);
        if (AnnaAsked != null)
        {
            AnnaAsked();
        }
    }
}
