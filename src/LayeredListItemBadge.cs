/// <summary>
/// Badge kinds for layered list items; BadgeNone is 0, so it is the default value.
/// </summary>
public enum LayeredListItemBadge
{
    BadgeNone,
    BadgeSale,
    BadgeRuler,
    BadgeGiftCard,
    BadgePrice,
    BadgePurchaseCost
}
