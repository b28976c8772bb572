using UnityEngine;
using Tutorial;

/// <summary>
/// Tutorial hint that shows a hand sliding over and over in the direction the player should swipe.
/// </summary>
public class SwipeTutorialView : MonoBehaviour
{
    [SerializeField]
    private Transform _hand;
    [SerializeField]
    private float _distance = 200f;
    [SerializeField]
    private float _period = 1.5f;

    private Vector3 _start;
    private float _direction = 1f;
    private float _time;

    private void Awake()
    {
        _start = _hand.localPosition;
    }

    public void Show(SwipeDirectionType direction)
    {
        _direction = direction == SwipeDirectionType.Left ? -1f : 1f;
        _time = 0;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void Update()
    {
        // Each period the hand travels _distance, centred on its starting place, then jumps back.
        _time += Time.deltaTime;
        float t = (_time % _period) / _period;
        _hand.localPosition = _start + Vector3.right * (_direction * _distance * (t - 0.5f));
    }
}
