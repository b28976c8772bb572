/*
 * Callbacks a slider sends its owner: slide index on prev, next and complete, and x,y positions on
 * update.
 */
using UnityEngine;

public interface ISliderOwner
{
    void PrevSlide(int currentSlide);
    void NextSlide(int currentSlide);
    void CompleteSlide(int currentSlide);
    void UpdateSlide(float sliderObjectPositionX, float sliderObjectPositionY);
}
