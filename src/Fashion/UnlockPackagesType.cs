/*
 * Chooses whether packages unlock by level or by package; UnlockByLevel, being 0, is the default.
 */
namespace Fashion
{
    public enum UnlockPackagesType
    {
        UnlockByLevel,
        UnlockByPackage
    }
}
