/*
 * Init stores the commission as the panel's Request, asks the dialogue manager for the client's
 * blurb and keeps it on the request, then shows the wrapped blurb, the client's face and the
 * design's thumbnail. The view-pack button appears only while the design's package is not
 * purchased. Accept, decline and ask-Anna come from the base panel.
 */
using System;
using UnityEngine;

/// <summary>
/// A commission request: the client asks for one specific design, whose pack can be viewed
/// when it is not bought yet.
/// </summary>
public class CommisionRequestPanel : ClientRequestPanelBase
{
    [SerializeField]
    private exSprite _clientFace;
    [SerializeField]
    private GenericImagePreview _designPreview;
    [SerializeField]
    private Button _viewThisPackButton;

    public event Action<CommissionClientRequest> ViewThisPackClicked;

    public override string Name
    {
        get { return "Special Request"; }
    }

    protected override void Awake()
    {
        base.Awake();
        _viewThisPackButton.onClick += ViewThisPackButton_Click;
    }

    public void Init(CommissionClientRequest request)
    {
        Request = request;
        request.BlurbMessage = AppModel.Instance.DialogueManager.CreateBlurb(request.RequestingClient, request);
        _requestLabel.SetWrappedText(request.BlurbMessage, 450);
        _clientFace.SetSprite(Resources.Load<exAtlas>("Clients"), request.RequestingClient.FaceImageName);
        // The preview loads its own copy of the thumbnail, so freeing it later leaves the design's
        // image alone.
        _designPreview.Image = request.SpecificDesign.ThumbnailImage;
        if (request.SpecificDesign.Package.IsPurchased)
        {
            _viewThisPackButton.Hide();
        }
        else
        {
            _viewThisPackButton.ShowAndEnable();
        }
    }

    private void ViewThisPackButton_Click(Button button)
    {
        if (ViewThisPackClicked != null)
        {
            // Request is set here only by Init, always to a commission, so this cast holds.
            ViewThisPackClicked((CommissionClientRequest)Request);
        }
    }
}
