/*
 * Caches its own transform on wake, lets a caller reparent and place it, then runs a coroutine
 * that only waits one frame.
 */
using UnityEngine;
using System.Collections;

public class SaleProcessCoin : MonoBehaviour
{
    private Transform _transform;

    private void Awake()
    {
        _transform = transform;
    }

    public void Init(Transform parent, Vector3 position)
    {
        _transform.parent = parent;
        // Assigned after reparenting as a world-space position, so the coin ends up exactly there
        // whatever the parent's transform.
        _transform.position = position;
    }

    private void Start()
    {
        StartCoroutine(Animation());
    }

    IEnumerator Animation()
    {
        yield return null;
    }
}
