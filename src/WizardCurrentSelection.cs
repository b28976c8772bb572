/// <summary>
/// Wizard selection target; None is 2, so the default value is Layer, not None.
/// </summary>
public enum WizardCurrentSelection
{
    Layer,
    Decoration,
    None
}
