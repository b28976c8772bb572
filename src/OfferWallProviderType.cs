/// <summary>
/// Offer-wall provider choice; None is 0, the value an unset field holds.
/// </summary>
public enum OfferWallProviderType
{
    None,
    Tapjoy,
    SponsorPay,
    W3i
}
