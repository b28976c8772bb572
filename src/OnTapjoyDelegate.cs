/// <summary>
/// Void callback type that receives one message string; handlers run in subscription order.
/// </summary>
public delegate void OnTapjoyDelegate(string message);
