/*
 * Draws a row of page markers. One reusable active marker is moved to the current page's slot, and
 * clones of the inactive marker fill every other slot. Init sets the page count and current page,
 * and hides the whole row when there is a single page. Setting ActivePageNumber rebuilds the row
 * only when the value changes, and each rebuild destroys the previous clones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UObject = UnityEngine.Object;

public class Paginator : MonoBehaviour
{
    [SerializeField] private GameObject _activePage;
    [SerializeField] private GameObject _inactivePage;

    // If PageItemWidth is changed, then SpacingX of the Grid component (in Boutique.prefab object "Paginator") should be changed
    [SerializeField] private float _pageItemWidth = 30f;
    
    private int _pageCount;
    private int _activePageNumber;
    /// <summary>
    /// Inactive-marker clones owned by this component; they are destroyed and recreated on each
    /// refresh.
    /// </summary>
    private readonly List<UObject> _spawnedObjects = new List<UObject>();

    public int ActivePageNumber
    {
        set
        {
            // The value must fall within the page count given to Init.
            Contract.Assert(value >= 0 && value < _pageCount);

            // Setting the same page again skips the rebuild.
            if (_activePageNumber == value)
            {
                return;
            }

            _activePageNumber = value;

            RefreshPaginator();
        }
    }
    
    public void Init(int pageCount, int activePageNumber = 0)
    {
        Contract.Assert(activePageNumber >= 0 && activePageNumber < pageCount);
        
        // Paginator is a romb - for which if the only one item should be displayed
        // So we don't need to show Paginator in this case
        if (pageCount == 1)
        {
            // A single page hides the row and returns before the count is stored.
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);
        _pageCount = pageCount;
        _activePageNumber = activePageNumber;
        RefreshPaginator();
    }

    private void RefreshPaginator()
    {
        Contract.Assert(_pageCount != 0);

        _spawnedObjects.ForEach(Destroy);
        _spawnedObjects.Clear();

        // The template is enabled while it is cloned so the clones come out active, then disabled
        // so the template itself stays hidden.
        _inactivePage.SetActive(true);

        for (var i = 0; i < _pageCount; ++i)
        {
            if (i == _activePageNumber)
            {
                _activePage.transform.localPosition = GetElementPosition(i);
                continue;
            }

            var pageElementObject = Spawner.Instantiate<GameObject>(_inactivePage);
            _spawnedObjects.Add(pageElementObject);

            // Clones are parented to the paginator and placed in its local space.
            pageElementObject.transform.parent = transform;
            pageElementObject.transform.localPosition = GetElementPosition(i);
        }

        _inactivePage.SetActive(false);
    }

    private Vector3 GetElementPosition(int elementNumber)
    {
        Contract.Assert(_pageCount != 0);
        // x = -count * width / 2 + index * width; with 4 pages and a width of 30, the slots are at
        // -60, -30, 0 and 30.
        return new Vector3(-_pageCount * _pageItemWidth / 2 + elementNumber * _pageItemWidth, 0, 0);
    }
}
