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

    public void SetSprite(string name)
    {
        SetSprite(atlas, name);
    }

    // An atlas that is not loaded (null) leaves no element selected.
    public void SetSprite(exAtlas atlas, string name)
    {
        this.atlas = atlas;
        index = atlas != null ? atlas.GetIndexByName(name) : -1;
    }
}
