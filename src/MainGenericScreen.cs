/*
 * Main-screen variant of GenericScreen. It reports itself as the main screen, which LevelUpUI
 * checks before showing its banner at once. It allows swiping, forbids going back, and keeps its
 * renderers hidden except after pre-focus. On focus it lets LevelUpUI show a level-up banner that
 * is still pending.
 */
using UnityEngine;

public class MainGenericScreen : GenericScreen
{
    public override bool IsMainScreen
    {
        get
        {
            return true;
        }
    }

    public override Vector3 Position
    {
        get
        {
            Rect screenRect = MainCamera.Instance.ScreenRect;
            // The offset is half the screen width to the right and half its height down; for
            // example, a 1024x768 rect adds (512, -384).
            Vector2 position = new Vector2(screenRect.width / 2, -screenRect.height / 2);

            return transform.position + (Vector3)position;
        }
    }

    public override bool AllowSwipe
    {
        get
        {
            return true;
        }
    }

    public override bool CanGoBack
    {
        get
        {
            return false;
        }
    }

    public override void Start()
    {
        base.Start();

        // Renderers stay hidden from start until OnPreFocus turns them on.
        gameObject.SetAllRenderersVisibility(false);
    }

    public override void OnLostFocus()
    {
        base.OnLostFocus();

        gameObject.SetAllRenderersVisibility(false);
    }

    public override void OnPreFocus()
    {
        _wasPrefocused = true;
        // Pre-focus shows the timer and the screen's renderers before focus arrives.
        App.UI.MainGuiManager.ShowTimer();

        gameObject.SetAllRenderersVisibility(true);
    }

    protected override void OnFocus()
    {
        // This shows the level-up banner if a level-up is still pending.
        LevelUpUI.Instance.ShowPanelIfYouWant();
    }
}
