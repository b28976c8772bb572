using UnityEngine;

// Helper class to get number of touches, previous number of touches,
// and positions of both touches of up to first two touches.
// the code runs fine both device and editor without compiler directive.
// Values are updated once per frame. You must call function Update() from
// your Update() function.
internal static class TouchInfo
{
	private static int _lastUpdateFrameNumber;

	// Touch1
	public static Vector2 Touch1DeltaPosition { get; private set; }
	public static Vector2 StartTouch1Position { get; private set; }
	public static Vector2 Touch1Position      { get; private set; }

	// Touch2
	public static Vector2 Touch2Position      { get; private set; }

	// Touch count
	public static int     TouchCount          { get; private set; }
	public static int     PreviousTouchCount  { get; private set; }

	// You must call Update() from Update() function.
	public static void Update()
	{
		// Repeated calls in the same frame return here, so counts and deltas advance once per
		// frame.
		if (Time.frameCount == _lastUpdateFrameNumber)
		{
			return;
		}
		_lastUpdateFrameNumber = Time.frameCount;

		// Kept before it is overwritten, to compute the delta.
		var prevTouch1Position = Touch1Position;

		PreviousTouchCount = TouchCount;
		TouchCount = GetTouchCount();
		if (TouchCount > 0) // you can add (_previousTouchCount == 0) for pinch-in detection.
		{
			Touch1Position = GetTouchPosition(0);
			// Measured from the last stored position, which on a new touch is where the previous
			// touch ended.
			Touch1DeltaPosition = Touch1Position - prevTouch1Position;
			if (TouchCount > 1)
			{
				Touch2Position = GetTouchPosition(1);
			}
		}

		// You must add this.
		if (PreviousTouchCount == 0 && TouchCount > 0)
		{
			// Set only on the frame touching begins.
			StartTouch1Position = Touch1Position;
		}
	}

	private static Vector2 GetTouchPosition(int index)
	{
		// In the editor the left button acts as one touch and the right as two, with the second
		// fixed at screen center.
		if (Application.isEditor)
		{
			if (index == 0)
			{
				return Input.mousePosition;
			}
			return new Vector2(Screen.width, Screen.height)*0.5f; // screen center
		}
		return Input.touches[index].position;
	}

	private static int GetTouchCount()
	{
		if (Application.isEditor)
		{
			if (Input.GetMouseButton(0))
			{
				return 1;
			}
            else if (Input.GetMouseButton(1))
            {
                return 2;
            }
			else
			{
				return 0;
			}
		}
		return Input.touchCount;
	}
}
