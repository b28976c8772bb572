// Stand-in for the ex2D plugin's exPlane, the base of its sprites and fonts: a plain component
// with the mesh renderer that ex2D gives it (nothing is drawn).
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class exPlane : MonoBehaviour
{
}
