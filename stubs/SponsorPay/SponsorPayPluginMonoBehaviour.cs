// Stand-in for the SponsorPay offer-wall plugin: no network, so the offer wall does not open and
// no coins are ever received (OnDeltaOfCoinsReceived is never raised).
#pragma warning disable 0067 // the events are never raised here
using UnityEngine;

namespace SponsorPay
{
    public delegate void DeltaOfCoinsResponseReceivedHandler(double deltaOfCoins, string transactionId);

    public class SponsorPayPluginMonoBehaviour : MonoBehaviour
    {
        private static SponsorPayPluginMonoBehaviour _instance;

        // The plugin object is created on first use.
        public static SponsorPayPluginMonoBehaviour PluginInstance
        {
            get
            {
                if (_instance == null)
                    _instance = new GameObject("SponsorPayPlugin").AddComponent<SponsorPayPluginMonoBehaviour>();
                return _instance;
            }
        }

        public event DeltaOfCoinsResponseReceivedHandler OnDeltaOfCoinsReceived;

        public void LaunchOfferWall(string appId, string userId)
        {
        }

        public void RequestNewCoins(string appId, string userId, string securityToken)
        {
        }
    }
}
