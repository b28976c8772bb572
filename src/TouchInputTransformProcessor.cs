/*
 * Pans, zooms and rotates the target transform from touches each frame, reading finger state from
 * TouchInfo after updating it. One finger pans; two fingers zoom by their change in distance and
 * rotate by their change in angle.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class TouchInputTransformProcessor : MonoBehaviour
{         
    const float MoveCoefficient = 1.1f;
    const float ZoomCoefficient = 0.005f;
    const float RotateCoefficient = 1.0f;

    const float MoveGestureMinDistance = 20;    
    
    [SerializeField] private Transform target;    
    [SerializeField] private float _minScale = 0.4f;
    [SerializeField] private float _maxScale = 3.0f;
    
    bool _isMoving;
    
    float _prevTouchesDistance;
    float _prevAngle;
    float scale = 1f;

    private void Awake()
    {
    }

    void Update()
    {
        if (App.UI.IsHintOnScreen)
            return;

        TouchInfo.Update();

        var move = ProcessMoveInput();
        scale += ProcessZoomInput();
        var rotate = ProcessRotateInput();

        target.localPosition += (Vector3)move;
        target.Rotate(0, 0, rotate);
        
        scale = Mathf.Clamp(scale, _minScale, _maxScale);
        // The clamp applies to the stored scale and the texture factor comes after it, so a
        // low-res build at scale 3 gets a local scale of 6.
        target.localScale = Vector3.one * scale * GlobalVars.GlobalTextureScale;

    }

    /// <summary>
    /// Resets only the scale; position and rotation stay as they are.
    /// </summary>
    public void Reset() {
        scale = 1f;
    }    

    #region Private other

    float ProcessZoomInput()
    {
        if (TouchInfo.TouchCount != 2)
            return 0;

        var touchesDistance = Vector2.Distance(TouchInfo.Touch1Position, TouchInfo.Touch2Position);

        float deltaDistance = 0;
        // The first frame with two fingers only records the baseline. Example: fingers moving 100
        // pixels further apart add 0.5 to the scale.
        if (TouchInfo.PreviousTouchCount == 2)
        {
            deltaDistance = (touchesDistance - _prevTouchesDistance) * ZoomCoefficient;
        }

        _prevTouchesDistance = touchesDistance;
        return deltaDistance;
    }

    float ProcessRotateInput()
    {
        if (TouchInfo.TouchCount != 2)
            return 0;

        float angle;

        var touch1Position = TouchInfo.Touch1Position;
        var touch2Position = TouchInfo.Touch2Position;
        // The angle is signed by which touch is higher: the second touch straight above the first
        // gives 90, straight below gives -90.
        if (touch2Position.y > touch1Position.y)
            angle = Vector2.Angle(touch2Position - touch1Position, Vector2.right);
        else
            angle = -Vector2.Angle(touch2Position - touch1Position, Vector2.right);

        float deltaAngle = 0;
        if (TouchInfo.PreviousTouchCount == 2)
        {
            deltaAngle = angle - _prevAngle;
        }

        _prevAngle = angle;

        return deltaAngle;
    }

    Vector2 ProcessMoveInput() {
        if (TouchInfo.TouchCount != 1 || TouchInfo.PreviousTouchCount != 1)
        {
            _isMoving = false;
            return Vector2.zero;
        }

        if (_isMoving)
        {
          return TouchInfo.Touch1DeltaPosition * MoveCoefficient;
        }

        // A single finger must travel over 20 units from its start before panning begins. After
        // that, each frame's delta is applied, scaled by 1.1.
        if (Vector2.Distance(TouchInfo.StartTouch1Position, TouchInfo.Touch1Position) > MoveGestureMinDistance)
        {
            _isMoving = true;
        }
        return Vector2.zero;
    }
#endregion
}
