/*
 * Shows the tutorial dialog with a wrapped message, optional tap arrows and a swipe hint. It can
 * also point an arrow at a button and follow it every LateUpdate until it is unhighlighted or
 * cleared by the next Show.
 */
using UnityEngine;

public class TutorialView : MonoBehaviour {
    [SerializeField] private exSpriteFont _messageLabel;
    [SerializeField] private Transform _pointArrow;
    [SerializeField] private SwipeTutorialView _swipeView;
    [SerializeField] private GameObject _tapArrows;
    [SerializeField] private GameObject _dialog;

    private Button _highlightButton;

    void Start()
    {
        _pointArrow.gameObject.SetActive(false);
    }

    void LateUpdate()
    {
        if (_highlightButton == null)
            return;

        // Runs after all Updates so the arrow follows a button that moved this frame.
        SetHighlightRect(_highlightButton.ButtonRect);
    }

    /// <summary>
    /// Show form with message
    /// </summary>
    public void Show(string message, bool isTapScreen = false, Tutorial.SwipeDirectionType swipeType = Tutorial.SwipeDirectionType.None)
    {
        _messageLabel.SetWrappedText(message, (int)MainCamera.Instance.ScreenRect.width - 228);
        _dialog.SetActive(true);
        _pointArrow.gameObject.SetActive(false);
        _highlightButton = null;

        _tapArrows.SetActive(isTapScreen);

        if (swipeType == Tutorial.SwipeDirectionType.None) {
            _swipeView.Hide();
        } else {
            _swipeView.Show(swipeType);
        }
    }

    public void SetButtonToHighlight(Button button)
    {
        _highlightButton = button;        
        _pointArrow.gameObject.SetActive(true);

        SetHighlightRect(_highlightButton.ButtonRect);
    }

    public void UnhighlghtButton()
    {
        _pointArrow.gameObject.SetActive(false);
        _highlightButton = null;
    }

    // Close form
    public void Hide()
    {
        // Leaves the point arrow and the highlighted button as they are; Show or UnhighlghtButton
        // clears them.
        _dialog.SetActive(false);
        _swipeView.Hide();
    }

    private void SetHighlightRect(Rect targetRect)
    {
        var canvasRect = MainCamera.Instance.ScreenRect;

        var arPos = _pointArrow.position;
        arPos.y = targetRect.center.y;
        // The arrow points from the side facing the screen center. With a 1000-wide canvas, a
        // button centered at 200 with xMax 260 gets the arrow at x 260, rotated 180 degrees. A
        // button right of center gets it at its left edge, unrotated.
        if (canvasRect.center.x > targetRect.center.x)
        {
            arPos.x = targetRect.xMax;
            _pointArrow.rotation = Quaternion.Euler(0, 0, 180);
        }
        else
        {
            arPos.x = targetRect.xMin;
            _pointArrow.rotation = Quaternion.identity;
        }
        _pointArrow.position = arPos;
    }
}
