/*
 * Shows one client request as a speech blurb beside the client's body portrait, and releases the
 * portrait's resources when the panel is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClientRequestPanel : ClientRequestPanelBase {
    [SerializeField]
    private Renderer _portrait;

    private ClientRequestPanelDestroyDelegate _destroyCallback;

    public override string Name {
        get {
            return "Client Request";
        }
    }

    public void Init(ClientRequest request, ClientRequestPanelDestroyDelegate destroyCallback) {
        Request = request;
        _destroyCallback = destroyCallback;

        // While the tutorial is unfinished, a client flagged for it gets a request whose only
        // design trait is Dress.
        if (request.RequestingClient.NeedRequestForTutorial && !AppModel.Instance.Tutorial.IsFinished) {
            List<Trait> designTraits = new List<Trait>();
            TraitsManager traitManager = AppModel.Instance.TraitsManager;
            designTraits.Add(traitManager.GetTraitByName("Dress"));
            request.SetDesignTraits(designTraits);
        }

        DialogueManager dialogueManager = AppModel.Instance.DialogueManager;
        // The blurb is stored on the request as well as shown, wrapped at width 450.
        Request.BlurbMessage = dialogueManager.CreateBlurb(Request.RequestingClient, Request);
        _requestLabel.SetWrappedText(Request.BlurbMessage, 450);
        _portrait.material.mainTexture = Request.RequestingClient.BodyImage.GetTexture();
    }

    private void OnDestroy() {
        // Reading material in Init made this panel its own copy.
        Destroy(_portrait.material);
        // The callback's result decides whether the client's cached body texture is released along
        // with this panel.
        if (_destroyCallback(this)) {
            Request.RequestingClient.BodyImage.DestroyCachedTexture(false);
        }
    }
}
