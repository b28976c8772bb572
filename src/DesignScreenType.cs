/// <summary>
/// Design screen mode; ClientRequest is 0, so it, not None, is the default.
/// </summary>
public enum DesignScreenType
{
    ClientRequest,
    None
}
