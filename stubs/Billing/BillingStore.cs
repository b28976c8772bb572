// Stand-in for the platform's billing store: no store is reached, so nothing is paid and a
// purchase is refused. Only a test may mark a product paid (MarkPaid); nothing in the game or the
// player calls it. A restore gives back the products marked paid, so none unless a test did.
using System.Collections.Generic;

public static class BillingStore
{
    private static readonly HashSet<string> _paid = new HashSet<string>();

    public static void MarkPaid(string productId)
    {
        _paid.Add(productId);
    }

    /// <summary>
    /// True when the product is paid for.
    /// </summary>
    public static bool Purchase(string productId)
    {
        return _paid.Contains(productId);
    }

    public static IEnumerable<string> RestorePurchases()
    {
        return new List<string>(_paid);
    }
}
