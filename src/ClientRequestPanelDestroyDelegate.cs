/// <summary>
/// Callback given the panel and returning bool; with several subscribers, invoking it returns only
/// the last handler's result.
/// </summary>
public delegate bool ClientRequestPanelDestroyDelegate(ClientRequestPanel sender);
