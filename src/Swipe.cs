/*
 * Polls the pointer through a coroutine that restarts itself after each check. Between frames it
 * keeps the press start, the previous position and the latest per-frame delta. On release it keeps
 * the end point, which both swipe checks compare against the start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TouchScript;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;



/// <summary>
/// Tracks a single press and, on release, turns its last frame delta into a horizontal swipe on the
/// slide menu or a vertical swipe on the current screen.
/// </summary>
public class Swipe : MonoBehaviour {
	private GameObject notePad;
	
	private float startPosX		= 0.0f;
	private float startPosY		= 0.0f;
	private float endPosX		= 0.0f;
	private float endPosY		= 0.0f;
	private float deltaX		= 0.0f;
	private float deltaY		= 0.0f;
	private float oldPosX		= 0.0f;
	private float oldPosY		= 0.0f;
	private bool startDrag		= false;
	private float _swipeSpeed	= 4.0f;
	
	private GameObject sliderMenu;
	
	#region Swipe Detecktion
	
	void Start() {
		sliderMenu = GameObject.Find("SlideMenu");
		// The press is polled once a frame.
		StartCoroutine(swipeChekUpdate(0f));
	}
	
	private IEnumerator swipeChekUpdate(float delay) {
		yield return new WaitForSeconds(delay);
		checkDrag();
		StartCoroutine(swipeChekUpdate(delay));
	}
	
	private void checkDrag() {
		float posx, posy;
		
		if (GlobalVars.isDevice && Input.touches.Length > 0) {
			posx = Input.touches[0].position.x;
			posy = Input.touches[0].position.y;
		} else {
			posx = Input.mousePosition.x;
			posy = Input.mousePosition.y;
		}
		
		bool startDragBool;
		// A press is any touch, or the left mouse button when not on a device.
		if (Input.touches.Length > 0 || (!GlobalVars.isDevice && Input.GetMouseButton(0))) {
			startDragBool = true;
		} else {
			startDragBool = false;
		}
		
		
		if (startDragBool) {
			// The first frame of a press only records the start and previous positions; deltas are
			// computed from the next frame on.
			if (!startDrag) {
				startDrag = true;
				startPosX = posx;
				startPosY = posy;
				oldPosX = posx;
				oldPosY = posy;
			} else { // swipedelta calc
				deltaX = posx - oldPosX;
				deltaY = posy - oldPosY;
				
				oldPosX = posx;
				oldPosY = posy;
			}

			
		} else if (startDrag) {
			startDrag = false;
			endPosX = posx;
			endPosY = posy;
			
			// A release while a screen change is flagged ends here and leaves the flag set.
			if (App.UI.SlideMenu.ScreenWasChanged) {
				return;
			} else {
				// Uses whichever axis moved more in the last frame; 4 pixels per frame is the
				// minimum speed. Each check acts only when its own axis moved more.
				float deltaSelect = Mathf.Abs(deltaX) > Mathf.Abs(deltaY) ? deltaX : deltaY;
				if (Mathf.Abs(deltaSelect) > _swipeSpeed) {
					checkSwipeHorizontal();
					checkSwipeVertical();
				}
			}
		}
	}
	
	private void checkSwipeHorizontal() {
		// Requires the horizontal delta to dominate and the press to travel over a tenth of the
		// screen width, integer-divided: 108 pixels on a 1080-wide screen.
		if (Mathf.Abs(deltaX) < Mathf.Abs(deltaY) || Mathf.Abs(startPosX - endPosX) < Screen.width/10) {
			return;
		} else {
			int newPos;
			if (deltaX < 0 && App.UI.SlideMenu.CurrentSlideIndex < 2) {
				iTween.Stop(sliderMenu);
				// Each index step moves two spaced items: from index 0 the target x is -1340 and
				// from 1 it is -2680. Going back from 2 gives -1340. The index stays within 0 to
				// 2.
				newPos = App.UI.SlideMenu.CurrentSlideIndex * -GlobalVars.itemWidthWithGap*GlobalVars.SLIDER_MENU_ITEM_COUNT - GlobalVars.itemWidthWithGap*GlobalVars.SLIDER_MENU_ITEM_COUNT;
				App.UI.SlideMenu.CurrentSlideIndex ++;
				iTween.MoveTo(sliderMenu, iTween.Hash("x", newPos, "easeType", "easeOutCubic", "time", GlobalVars.ScreenAnimationTime));
			} else if (deltaX > 0 && App.UI.SlideMenu.CurrentSlideIndex > 0) {
				iTween.Stop(sliderMenu);
				newPos = App.UI.SlideMenu.CurrentSlideIndex * -GlobalVars.itemWidthWithGap*GlobalVars.SLIDER_MENU_ITEM_COUNT + GlobalVars.itemWidthWithGap*GlobalVars.SLIDER_MENU_ITEM_COUNT;
				App.UI.SlideMenu.CurrentSlideIndex --;
				iTween.MoveTo(sliderMenu, iTween.Hash("x", newPos, "easeType", "easeOutCubic", "time", GlobalVars.ScreenAnimationTime));
			}
		}
		// Reached only when the early return above was skipped, so the flag is cleared only when
		// the horizontal thresholds pass.
		App.UI.SlideMenu.ScreenWasChanged = false;
	}
	
	void checkSwipeVertical() {
		// Mirrors the horizontal check with the vertical delta and a tenth of the screen height. A
		// negative y delta means the pointer moved down in screen coordinates.
		if (Mathf.Abs(deltaX) > Mathf.Abs(deltaY) || Mathf.Abs(startPosY - endPosY) < Screen.height/10) {
			return;
		} else {
			if (deltaY < 0) { // проверка если свайп вниз
				App.UI.ScreensManager.GetCurrentScreen().SwipeDown();
			} else if (deltaY > 0) {
				App.UI.ScreensManager.GetCurrentScreen().SwipeUp();
			}
		}
	}
	#endregion
}
