/*
 * Places child transforms on a grid of fixed-size cells, starting at the top left and growing
 * right and down. In Columns mode the grid fills row by row and wraps after _maxColumns; in Rows
 * mode it fills column by column and wraps after _maxRows. Init creates prefab copies under this
 * transform, adds every current child to _elements, and positions them all. Awake runs Init on its
 * own when a prefab is assigned in the inspector. ContentSize gives the bounding size of that
 * layout, and ScrollTo shifts the whole grid horizontally.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class Grid : MonoBehaviour
{
    public enum LayoutMethod
    {
        Rows,
        Columns
    }

    [SerializeField]
    private int _maxRows;
    [SerializeField]
    private int _maxColumns;
    [SerializeField]
    private GameObject _elementPrefab;
    [SerializeField]
    private int _elementsNumber;
    /// <summary>
    /// This is cached in Awake and used by Init and ScrollTo, so neither should run before Awake.
    /// </summary>
    private Transform _transform;

    [SerializeField]
    private LayoutMethod _layoutMethod = LayoutMethod.Columns;
    public ReadOnlyCollection<Transform> Elements { get { return _elements.AsReadOnly(); } }
    [SerializeField]
    private Vector2 _elementSize = Vector2.zero; 

    /// <summary>
    /// The layout order is the order elements were added; UpdateLayout places them by their index
    /// in this list.
    /// </summary>
    private List<Transform> _elements = new List<Transform>();

    /// <summary>
    /// A limit of 0 puts every element on one line. Example, Columns mode with _maxColumns 3 and 7
    /// elements: 3 columns, 7/3 = 2 full rows plus 1 for the remainder, so 3 rows and a size of
    /// (3w, 3h).
    /// </summary>
    public Vector2 ContentSize
    {
        get
        {
            int maxElementsInOrthogonalDirection;
            int elementsInMainAxis;
            switch (_layoutMethod)
            {
                case LayoutMethod.Columns:
                    maxElementsInOrthogonalDirection = _maxColumns == 0 ? _elements.Count : _maxColumns;
                    // This guard avoids dividing by zero when the limit is 0 and the list is
                    // empty; the size is then zero.
                    elementsInMainAxis = maxElementsInOrthogonalDirection == 0 ? 0 : _elements.Count / maxElementsInOrthogonalDirection + (_elements.Count % maxElementsInOrthogonalDirection > 0 ? 1 : 0);
                    return new Vector2(_elementSize.x * maxElementsInOrthogonalDirection, _elementSize.y * elementsInMainAxis); 
                case LayoutMethod.Rows:
                    maxElementsInOrthogonalDirection = _maxRows == 0 ? _elements.Count : _maxRows;
                    elementsInMainAxis = maxElementsInOrthogonalDirection == 0 ? 0 : _elements.Count / maxElementsInOrthogonalDirection + (_elements.Count % maxElementsInOrthogonalDirection > 0 ? 1 : 0);
                    return new Vector2(_elementSize.x * elementsInMainAxis, _elementSize.y * maxElementsInOrthogonalDirection); 
                default:
                    Debug.LogError("Unsupported layout: " + _layoutMethod);
                    return Vector2.zero;
            }
        }
    }

    void Awake()
    {
        _transform = transform;
        
        if (_elementPrefab != null)
        {
            Init(_elementPrefab, _elementsNumber, _maxRows, _maxColumns);
        }
    }

    public void Init(GameObject elementPrefab, int elementsNumber, int maxRows, int maxColumns)
    {
		Contract.NotNull (elementPrefab);
        _maxRows = maxRows;
        _maxColumns = maxColumns;

        // Each copy is named after the prefab with its index, for example "Cell-0" and "Cell-1".
        for(int i = 0; i < elementsNumber; i++)
		{
            Transform newElement = ((GameObject)Instantiate(elementPrefab)).transform;
            newElement.name = elementPrefab.name + string.Format("-{0}", i);
            newElement.parent = transform;
            newElement.localPosition = Vector3.zero;
		}

        // This walks the transform's children, not only the new copies, so children that already
        // existed are registered too.
        foreach (Transform element in _transform)
        {
            AddElement(element);
        }

        UpdateLayout(_layoutMethod);
    }

    public void AddElement(Transform element)
    {
        _elements.Add(element);
    }

    /// <summary>
    /// Unity destroys the objects at the end of the frame, but the list is cleared at once.
    /// </summary>
    public void RemoveAllElements()
    {
        foreach (Transform element in _elements)
        {
            Destroy(element.gameObject);
        }

        _elements.Clear();
    }

    public void UpdateLayout()
    {
        UpdateLayout(_layoutMethod);
    }

    /// <summary>
    /// Only x is changed. Index 0 moves the grid left by one element width, and index 2 moves it to
    /// -3w.
    /// </summary>
    public void ScrollTo(int elementIndex)
    {
        Vector3 position = _transform.localPosition;
        position.x = -(elementIndex+1) * _elementSize.x;
        _transform.localPosition = position;
    }

    /// <summary>
    /// Each element is placed at the center of its cell: (col*w + w/2, -(row*h + h/2)). Example in
    /// Columns mode with _maxColumns 2: element 2 goes to column 0, row 1. When the limit is 0, the
    /// counter never wraps, so everything stays on one line.
    /// </summary>
    private void UpdateLayout(LayoutMethod method)
    {
        int currentColumn = 0;
        int currentRow = 0;
        for (int i = 0; i < _elements.Count; i ++)
        {
            _elements[i].localPosition = new Vector2(currentColumn * _elementSize.x + _elementSize.x / 2, 
                -(currentRow * _elementSize.y + _elementSize.y / 2));
            switch (method)
            {
                case LayoutMethod.Columns:
                    if (++currentColumn == _maxColumns)
                    {
                        currentColumn = 0;
                        currentRow++;
                    }
                    break;
                case LayoutMethod.Rows:
                    if (++currentRow == _maxRows)
                    {
                        currentRow = 0;
                        currentColumn++;
                    }
                    break;
                default:
                    Debug.LogError("Unsupported layout method: " + method);
                    return;
            }
        }
    }
}
