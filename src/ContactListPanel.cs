/*
 * Init spawns one thumb per client under the grid, in the collection's order, and lays the grid
 * out once all are added; each thumb's click is passed on as ClientThumbClicked.
 */
using System;
using System.Collections.ObjectModel;
using UnityEngine;

/// <summary>
/// The studio's contact list: one thumb per client, laid out by the grid.
/// </summary>
public class ContactListPanel : GenericPanel
{
    [SerializeField]
    private ClientThumb _clientThumbPrefab;
    [SerializeField]
    private Grid _grid;

    public event Action<ClientThumb> ClientThumbClicked;

    public override string Name
    {
        get { return "Contacts"; }
    }

    public void Init(ReadOnlyCollection<Client> clients)
    {
        foreach (Client client in clients)
        {
            ClientThumb thumb = Spawner.Instantiate(_clientThumbPrefab, _grid.transform);
            thumb.Init(client);
            thumb.Clicked += OnThumbClicked;
            _grid.AddElement(thumb.transform);
        }
        _grid.UpdateLayout();
    }

    private void OnThumbClicked(ClientThumb thumb)
    {
        if (ClientThumbClicked != null)
        {
            // The thumb itself is passed on, so a listener reaches its Client and can call Refresh
            // after a change.
            ClientThumbClicked(thumb);
        }
    }
}
