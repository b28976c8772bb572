/// <summary>
/// Maps four float arguments to one float; internal, so usable only inside this assembly.
/// </summary>
internal delegate float EasingDelegate(float t, float b, float c, float d);
