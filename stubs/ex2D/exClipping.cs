// Stand-in for the ex2D plugin's exClipping: a plain component that keeps the list of planes it
// clips (nothing is drawn).
using System.Collections.Generic;

public class exClipping : exPlane
{
    public List<exPlane> planes = new List<exPlane>();

    public void AddPlane(exPlane plane)
    {
        planes.Add(plane);
    }

    public void Clear()
    {
        planes.Clear();
    }
}
