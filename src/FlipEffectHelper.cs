using System.Collections;
using UnityEngine;

/// <summary>
/// Turns one panel over into another like a card: the old panel narrows to nothing and is
/// destroyed, then the new one widens back to its own size.
/// </summary>
public class FlipEffectHelper : MonoBehaviour
{
    [SerializeField]
    private float _flipTime = StudioScreen.AnimationTime;

    public bool IsAnimating { get; private set; }

    public void Flip(GameObject from, GameObject to)
    {
        StartCoroutine(FlipCoroutine(from.transform, to.transform));
    }

    private IEnumerator FlipCoroutine(Transform from, Transform to)
    {
        IsAnimating = true;
        Vector3 toScale = to.localScale;
        // The new panel waits edge-on until the old one has turned away.
        to.localScale = new Vector3(0, toScale.y, toScale.z);
        yield return StartCoroutine(Turn(from, from.localScale, 1, 0));
        Destroy(from.gameObject);
        yield return StartCoroutine(Turn(to, toScale, 0, 1));
        IsAnimating = false;
    }

    /// <summary>
    /// Each half of the flip takes half of the flip time.
    /// </summary>
    private IEnumerator Turn(Transform target, Vector3 scale, float fromWidth, float toWidth)
    {
        float halfTime = _flipTime / 2;
        for (float time = 0; time < halfTime; time += Time.deltaTime)
        {
            target.localScale = new Vector3(scale.x * Mathf.Lerp(fromWidth, toWidth, time / halfTime), scale.y, scale.z);
            yield return null;
        }
        target.localScale = new Vector3(scale.x * toWidth, scale.y, scale.z);
    }
}
