/*
 * Rebuilds the panel's request buttons from the clients manager on each Refresh and forwards
 * clicks on them through RequestClicked. Requests take pivots in order, each with a prefab chosen
 * by request type. Any pivots left over get a placeholder button whose click opens the
 * completed-request message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StudioScreenLeftPanel : MonoBehaviour {
    private const int RequestCount = 3;

    [SerializeField] private GameObject _tempGo;
    [SerializeField] private Button _noRequestPrefab;
    [SerializeField] private Button _facebookClientRequestPrefab;
	[SerializeField] private Button _premiumRequestPrefab;
	[SerializeField] private Button _openClientRequestPrefab;
	[SerializeField] private Animation _annaButtonGlow;
	[SerializeField] private Transform[] _requestsPivots;

    private readonly List<Button> _requestButtons = new List<Button>();

    public event Action<ClientRequest> RequestClicked;
    
    private void Awake()
    {
        _tempGo.SetActive(false);
    }

    public void Refresh()
    {
        // _tempGo is shown only for the length of the rebuild and hidden again at its end, just as
        // Awake hides it at start.
        _tempGo.SetActive(true);

        // Buttons from the previous Refresh are destroyed first, so repeated calls do not stack
        // duplicates.
        _requestButtons.ForEach(b => b.Destroy());
        _requestButtons.Clear();

        var requests = AppModel.Instance.ClientsManager.GetRequestsForStudioScreenLeftPanel(RequestCount);
        int index = 0;
        foreach (var request in requests)
        {
            Button buttonPrefab = GetRequestGameObject(request);
            Button buttonInstance = (Button)Instantiate(buttonPrefab);
            _requestButtons.Add(buttonInstance);

            // The request at index i takes pivot i, so the pivot array needs at least as many
            // entries as requests returned.
            buttonInstance.SetParent(_requestsPivots[index], true);
            buttonInstance.transform.localPosition = Vector3.zero;

            buttonInstance.onClick += RequestButton_Click;
            buttonInstance.Tag = request;
            buttonInstance.IsEnabled = true;

            index++;
        }

        // Example: three pivots and one request give one request button and two placeholders.
        for (; index < _requestsPivots.Length; index++)
        {
            var buttonInstance = (Button)Instantiate(_noRequestPrefab);
            _requestButtons.Add(buttonInstance);

            buttonInstance.SetParent(_requestsPivots[index], true);
            buttonInstance.transform.localPosition = Vector3.zero;
            buttonInstance.IsEnabled = true;
            buttonInstance.onClick += CompletedRequestButton_onClick;
        }

        // Refresh only turns the glow on; StopGlow turns it off.
        if (AppModel.Instance.GoalsManager.IsAnyGoalComplete)
        {
            StartGlow();
        }

        _tempGo.SetActive(false);
    }

	public void StartGlow() {
		_annaButtonGlow.gameObject.SetActive(true);
	}

	public void StopGlow() {
		_annaButtonGlow.gameObject.SetActive(false);
	}

    private void CompletedRequestButton_onClick(Button sender) {
        App.Controller.ClientsController.ShowChoosedCompletedRequestMessage();
    }

    private Button GetRequestGameObject(ClientRequest request)
    {
        if (request.RequestType == ClientRequest.ClientRequestType.CommissionRequest)
        {
            return _premiumRequestPrefab;
        }
        else if (request.RequestType == ClientRequest.ClientRequestType.CommissionFacebookRequest)
        {
            return _facebookClientRequestPrefab;
        }

        // Any other request type uses the open-client prefab.
        return _openClientRequestPrefab;
    }

    private void RequestButton_Click(Button obj)
    {
        App.Controller.AudioController.PlaySound(SoundCode.PageSwipe);
		// Tag was set to the request in Refresh, so the cast holds for buttons made there.
		ClientRequest request = (ClientRequest)obj.Tag;
		if (RequestClicked != null) RequestClicked(request);
    }
}
