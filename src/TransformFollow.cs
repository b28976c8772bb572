/*
 * Copies a target Transform's world position onto this object in every LateUpdate, optionally
 * keeping its own z. Setting Target to non-null enables the component, and null disables it. If
 * the target is destroyed, the component disables itself, and following stays off until Target is
 * set again.
 */
using UnityEngine;

public class TransformFollow : MonoBehaviour
{
    [SerializeField]
    private Transform _target; 
    private Transform _cachedTransform;
    
    [SerializeField]
    private bool _preserveZ = true;

    public Transform Target {
        get {
            return _target;
        }
        set {
            _target = value;
            if (_target != null) {
                enabled = true;
            }
            else {
                enabled = false;
            }
        }
    }

    public bool IsActive {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    private void Awake() {
        _cachedTransform = transform;
    }

    /// <summary>
    /// LateUpdate runs after every script's Update, so the target has already moved this frame.
    /// </summary>
    private void LateUpdate() {
        if (_target == null) {
            enabled = false;
            return;
        }

        Vector3 position = _target.position;
        if (_preserveZ) {
            position.z = _cachedTransform.position.z;
        }

        _cachedTransform.position = position;
    }
}
