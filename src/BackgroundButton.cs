/*
 * A full-screen button. Start sizes its box collider to the camera's screen rect, and a click seen
 * during Update is raised as LateClick in that frame's LateUpdate.
 */
using UnityEngine;

public class BackgroundButton : Button
{
	private bool _isClicked = false;

	public event System.Action LateClick;

	protected override void Start()
	{
		base.Start();
		var rect = MainCamera.Instance.ScreenRect;

		var col = (BoxCollider) collider;
		col.size = new Vector3(rect.width, rect.height);
	}

	protected override void OnClick()
	{
		_isClicked = true;
	}

	private void LateUpdate()
	{
		if (_isClicked)
		{
			if (LateClick != null)
				LateClick();
			_isClicked = false;
		}
	}
}
