/*
 * Reaches the screens manager, main GUI, slide menu and hint; only LevelUpPanel is settable.
 */
using UnityEngine;

public interface IAppUI
{
    IScreensManager ScreensManager { get; }
    IMainGuiManager MainGuiManager { get; }
    ISlideMenu SlideMenu { get; }
    BackgroundButton BackgroundButton { get; }
    LevelUpBottomPanel LevelUpPanel { get; set; }

    void ShowHint();
    bool IsHintOnScreen { get; }
}
