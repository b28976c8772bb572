/*
 * Plist format choice; Auto is 0 and so the default, while Binary and Xml name explicit formats.
 */
namespace PlistCS
{
    public enum plistType
    {
        Auto,
        Binary,
        Xml
    }
}
