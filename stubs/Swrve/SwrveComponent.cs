// Stand-in for the Swrve analytics SDK component: no network, so events go nowhere, nothing is
// loaded or saved and the A/B user resources never arrive.
#pragma warning disable 0067 // the event is never raised here
using System;
using UnityEngine;

public class SwrveComponent : MonoBehaviour
{
    public int gameId;
    public string apiKey;
    public string eventsServer;
    public string abTestServer;

    public event Action ABUserResourcesRecived;

    public string AbTestId { get; }
    public string AbTestResult { get; }
    public string AbUserResourcesResult { get; }

    public void ApplySettings()
    {
    }

    public void Swrve_LoadData(string path)
    {
    }

    public void Swrve_SaveData(string path)
    {
    }

    public void Swrve_AddSessionStart()
    {
    }

    public void Swrve_AddSessionEnd()
    {
    }

    public void Swrve_AddNamedEvent(string name, string json)
    {
    }

    public void Swrve_AddUserUpdateEvent(string json)
    {
    }

    public void Swrve_AddPurchaseItemEvent(string item, string currency, int cost, int quantity)
    {
    }

    public void Swrve_AddBuyInEvent(string paymentProvider, string rewardCurrency, int rewardAmount, double localCost, string localCurrency)
    {
    }

    public void Swrve_AddCurrencyGivenEvent(string givenCurrency, double amount)
    {
    }

    public void Swrve_PostEvents(string userId, int appVersion)
    {
    }

    public void Swrve_GetABUserResources(string userId)
    {
    }
}
