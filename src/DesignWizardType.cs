/// <summary>
/// Wizard kind; ClientRequest is 0, so it is what an unset field holds.
/// </summary>
public enum DesignWizardType
{
    ClientRequest,
    UserDesign
}
