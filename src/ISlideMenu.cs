/*
 * Slide menu contract; IsBackgroundVisible is set-only, so callers cannot read it back.
 */
using UnityEngine;

public interface ISlideMenu
{
    int CurrentSlideIndex { get; set; }

    bool ScreenWasChanged { get; set; }
    bool IsBackgroundVisible { set; }

    void SlideToPrev();
    void SlideToNext();
}
