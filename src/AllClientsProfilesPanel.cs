/*
 * Builds a swipeable row of client profile pages, one per active met client, opens it on the given
 * client, and passes request clicks and page refreshes upward. Init spawns each page, subscribes
 * to its events and hands the pages to the slider list. The slider then calls CompleteSlide, which
 * keeps the paginator and each page's IsOnScreen flag in step with the visible page. A page
 * refresh rebuilds the clipper's plane list so that newly spawned request buttons are clipped too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AllClientsProfilesPanel : GenericPanel, ISliderOwner {
    [SerializeField]
    private ClientProfilePanel _clientProfilePanelPrefab;
    [SerializeField]
    private SliderList _sliderList;
    [SerializeField]
    private exClipping _exClipper;
    [SerializeField]
    private Paginator _paginator;

    public event Action<ClientRequest> RequestClicked;
    public event Action<ClientProfilePanel> Refreshed;

    public override string Name {
        get {
            return "Client Profile";
        }
    }

    private Client _selectedClient;

    private bool _isInited;

    private ClientProfilePanel[] _clientProfilesPanels;

    public void Init(Client client) {
        _selectedClient = client;

        List<Client> clients = AppModel.Instance.ClientsManager.GetActiveMetClients();
        List<Transform> panels = new List<Transform>(clients.Count);
        _clientProfilesPanels = new ClientProfilePanel[clients.Count];
        // IndexOf gives -1 when the client is not in the active met list; then no page is marked
        // on screen.
        int selectedIndex = clients.IndexOf(_selectedClient);
        for (int i = 0; i < clients.Count; i++) {
            Client currentClient = clients[i];
            ClientProfilePanel clientProfilePanel = Spawner.Instantiate(_clientProfilePanelPrefab, null);
            panels.Add(clientProfilePanel.transform);
            _clientProfilesPanels[i] = clientProfilePanel;
            // Init runs before the handlers are attached, so each page's first request refresh is
            // not relayed here.
            clientProfilePanel.Init(currentClient);
            clientProfilePanel.RequestClicked += OnRequestClicked;
            clientProfilePanel.Refreshed += OnClientProfilePanelRefreshed;

            clientProfilePanel.IsOnScreen = i == selectedIndex;
        }

        _paginator.Init(clients.Count, selectedIndex);
        _sliderList.Init(panels, this);
        _sliderList.SelectItem(selectedIndex);
        // Swiping between clients stays disabled until the tutorial is finished.
        _sliderList.enabled = AppModel.Instance.Tutorial.IsFinished;

        // Passing true also collects inactive exPlanes.
        _exClipper.GetComponentsInChildren<exPlane>(true).ForEach(plane => _exClipper.AddPlane(plane));

        _isInited = true;
    }

    private void OnRequestClicked(ClientRequest request) {
        App.Controller.AudioController.PlaySound(SoundCode.PageSwipe);

        if (RequestClicked != null) {
            RequestClicked(request);
        }
    }

    private void OnClientProfilePanelRefreshed(ClientProfilePanel obj) {
        // Refreshes that arrive before Init has finished are ignored; Init gathers the planes
        // itself at its end.
        if (!_isInited) {
            return;
        }

        // Clearing first and then re-adding keeps the plane list matched to the buttons now under
        // the clipper.
        _exClipper.Clear();
        _exClipper.GetComponentsInChildren<exPlane>(true).ForEach((plane) => {
            _exClipper.AddPlane(plane);
        });

        if (Refreshed != null) {
            Refreshed(obj);
        }
    }

    #region Slider events

    /// <summary>
    /// Only the page at currentSlide accepts request clicks, because
    /// ClientProfilePanel.Request_Clicked ignores pages whose IsOnScreen is false.
    /// </summary>
    public void CompleteSlide(int currentSlide) {
        _paginator.ActivePageNumber = currentSlide;
        for (int i = 0; i < _clientProfilesPanels.Length; i++) {
            _clientProfilesPanels[i].IsOnScreen = i == currentSlide;
        }
    }

    public void UpdateSlide(float sliderObjectPositionX, float sliderObjectPositionY) {
    }

    public void PrevSlide(int currentSlide) {
    }

    public void NextSlide(int currentSlide) {
    }

    #endregion Slider events
}
