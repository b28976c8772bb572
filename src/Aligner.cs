using UnityEngine;

/// <summary>
/// Keeps its object at the screen edge or centre chosen by the alignments, shifted by Offset. An
/// axis aligned to NONE keeps the object's own starting coordinate.
/// </summary>
public class Aligner : MonoBehaviour
{
    [SerializeField]
    private AlignHorizontal _horizontal;
    [SerializeField]
    private AlignVertical _vertical;
    [SerializeField]
    private Vector2 _offset;

    private Vector3 _origin;

    public Vector2 Offset
    {
        get { return _offset; }
        set
        {
            _offset = value;
            Align();
        }
    }

    private void Awake()
    {
        _origin = transform.position;
    }

    private void Start()
    {
        Align();
    }

    private void Align()
    {
        // AlignPosition reads the current position for NONE axes, so it starts from the origin
        // each time and offsets do not add up.
        transform.position = _origin;
        transform.position = Utilities.AlignPosition(gameObject, _horizontal, _vertical, _offset.x, _offset.y);
    }
}
