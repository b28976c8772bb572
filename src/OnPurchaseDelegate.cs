/// <summary>
/// Void callback type that receives a single store product id string.
/// </summary>
public delegate void OnPurchaseDelegate(string storeProductId);
