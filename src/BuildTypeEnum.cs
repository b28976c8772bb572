/// <summary>
/// Texture resolution build kind; values start at 1, so the default 0 names no member.
/// </summary>
public enum BuildTypeEnum
{
    LowResTextures = 1,
    HighResTextures = 2
}
