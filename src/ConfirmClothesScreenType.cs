/// <summary>
/// Confirm-screen modes; None is last, at 5, so the default value is Portfolio, not None.
/// </summary>
public enum ConfirmClothesScreenType
{
    Portfolio,
    DesignChooseForCreate,
    Archive,
    ClientRequest,
    Purchase,
    None
}
