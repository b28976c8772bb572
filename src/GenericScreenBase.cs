using UnityEngine;

/// <summary>
/// Base of every screen and popup screen: an identifier and the position the screens manager
/// places it at.
/// </summary>
public class GenericScreenBase : MonoBehaviour
{
    public string ScreenID { get; protected set; }

    public virtual Vector3 Position
    {
        get { return transform.position; }
        set { transform.position = value; }
    }

    /// <summary>
    /// Depth a popup screen is moved to when it is shown.
    /// </summary>
    public virtual float ZPosition
    {
        get { return transform.position.z; }
    }
}
