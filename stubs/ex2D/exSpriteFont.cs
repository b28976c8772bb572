// Stand-in for the ex2D plugin's exSpriteFont: a plain text component that holds its text,
// gradient colours, bitmap font and spacing (nothing is drawn).
using UnityEngine;

public class exSpriteFont : exPlane
{
    public string text = string.Empty;
    public Color topColor = Color.white;
    public Color botColor = Color.white;
    public exBitmapFont fontInfo;
    public float tracking;
    public bool useKerning;
    public Vector2 scale = Vector2.one;
}
