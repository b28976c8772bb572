// Stand-in for the ex2D plugin's exAtlas asset: holds the names of its elements; an element's
// index is its place in that list.
using System.Collections.Generic;

public class exAtlas : UnityEngine.Object
{
    public List<string> elementNames = new List<string>();

    public int GetIndexByName(string name)
    {
        return elementNames.IndexOf(name);
    }
}
