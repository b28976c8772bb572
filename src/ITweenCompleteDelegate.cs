/// <summary>
/// Parameterless void callback; a multicast instance runs its handlers in subscription order.
/// </summary>
public delegate void ITweenCompleteDelegate();
