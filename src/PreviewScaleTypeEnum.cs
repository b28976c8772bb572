/// <summary>
/// Preview scaling mode; NoScale is 0, so it is the default value.
/// </summary>
public enum PreviewScaleTypeEnum
{
    NoScale,
    GlobalTextureScale,
    ScaleToFit
}
