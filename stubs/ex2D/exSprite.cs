// Stand-in for the ex2D plugin's exSprite: a plain component that holds its atlas, element
// index, colour and size (nothing is drawn).
using UnityEngine;

public class exSprite : exPlane
{
    public exAtlas atlas;
    public int index = -1;
    public Color color = Color.white;
    public float width;
    public float height;
}
