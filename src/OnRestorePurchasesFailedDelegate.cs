/// <summary>
/// Void callback type that receives a single error string.
/// </summary>
public delegate void OnRestorePurchasesFailedDelegate(string error);
