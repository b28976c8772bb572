// Stand-in for the ex2D plugin's exPlane, the base of its sprites and fonts: a plain component
// (nothing is drawn).
using UnityEngine;

public class exPlane : MonoBehaviour
{
}
