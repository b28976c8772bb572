/// <summary>
/// Badge kinds for hierarchy list entries; BadgeNone is 0, so it is the default.
/// </summary>
public enum HierarchyListBadge
{
    BadgeNone,
    BadgeSale,
    BadgeBonus,
    BadgeRuler
}
