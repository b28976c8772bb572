using UnityEngine;

/// <summary>
/// The scene's main camera. A scene's camera sets Instance on Awake; without one the first access
/// creates an orthographic camera showing one world unit per screen pixel, centred on the origin.
/// </summary>
public class MainCamera : MonoBehaviour
{
    private static MainCamera _instance;

    public static MainCamera Instance
    {
        get
        {
            if (_instance == null)
            {
                Camera newCamera = new GameObject("Main Camera").AddComponent<Camera>();
                newCamera.tag = "MainCamera";
                newCamera.orthographic = true;
                newCamera.orthographicSize = Screen.height / 2f;
                _instance = newCamera.gameObject.AddComponent<MainCamera>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The part of the world the screen shows, in world units (y grows upwards).
    /// </summary>
    public Rect ScreenRect
    {
        get
        {
            Vector3 min = ScreenToWorldPoint(Vector3.zero);
            Vector3 max = ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0f));
            return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
        }
    }

    private void Awake()
    {
        _instance = this;
    }

    public Vector3 ScreenToWorldPoint(Vector3 position)
    {
        return camera.ScreenToWorldPoint(position);
    }
}
