// Stand-in for the ex2D plugin's exSpriteBorder (a nine-slice sprite): a plain component that
// holds its colour (nothing is drawn).
using UnityEngine;

public class exSpriteBorder : exPlane
{
    public Color color = Color.white;
}
