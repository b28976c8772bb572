using System;
using UnityEngine;

/// <summary>
/// One client in the contact list: face and name, a lock with the meeting cost until the client
/// is met, and a vacation mark while a met client is away.
/// </summary>
public class ClientThumb : MonoBehaviour
{
    [SerializeField]
    private Button _button;
    [SerializeField]
    private exSprite _face;
    [SerializeField]
    private exSpriteFont _nameLabel;
    [SerializeField]
    private GameObject _lock;
    [SerializeField]
    private exSpriteFont _costLabel;
    [SerializeField]
    private GameObject _vacationMark;

    public event Action<ClientThumb> Clicked;

    public Client Client { get; private set; }

    private void Awake()
    {
        _button.onClick += b =>
        {
            if (Clicked != null)
            {
                Clicked(this);
            }
        };
    }

    public void Init(Client client)
    {
        Client = client;
        _face.SetSprite(Resources.Load<exAtlas>("Clients"), client.FaceImageName);
        _nameLabel.text = client.Name;
        Refresh();
    }

    /// <summary>
    /// Shows the client's current state. The cost is in coins from the client's unlock level on,
    /// in gift cards before it, as the purchase charges.
    /// </summary>
    public void Refresh()
    {
        _lock.SetActive(!Client.Met);
        _vacationMark.SetActive(Client.Met && !Client.Active);
        if (!Client.Met)
        {
            _costLabel.text = AppModel.Instance.PlayerProgress.Level >= Client.LevelUnlocked
                ? Client.UnlockCost + " Coins"
                : AppModel.Instance.GameBalance.cardCostToUnlockClient + " Gift Cards";
        }
    }
}
