/*
 * Connects a swipeable slider view to the main screens. On Awake it fetches the slider object,
 * names it "SlideMenu" and registers itself as the slider's owner. Each frame it moves the main
 * screens horizontally to follow the slider. When the slider reports a previous or next slide,
 * setting CurrentSlideIndex syncs the slider and plays a sound. It also tells the old screen it
 * lost focus, tells the GUI manager which screen is now shown, and refocuses when no screens are
 * stacked. ScreenWasChanged is true from a slide change until CompleteSlide.
 */
using UnityEngine;

public class SlideMenu : MonoBehaviour, ISlideMenu, ISliderOwner {
    [SerializeField]
    private GameObject _mainScreens;

    private SliderList sliderList;

    private GameObject _slideMenuGameObject;

    private int _currentSlideIndex;

    private bool _slideMenuActive;

    /// <summary>
    /// Must be assigned before the first slide change, because OnChangeCurrentSlide reads it.
    /// </summary>
    public ScreensManager ScreensManager { private get; set; }
    public int CurrentSlideIndex {
        get {
            return _currentSlideIndex;
        }

        set {
            // The old index is kept before the overwrite so OnChangeCurrentSlide can find the
            // screen that is losing focus.
            int previousSlideIndex = _currentSlideIndex;
            _currentSlideIndex = value;
            sliderList.CurrentSlideIndex = value;

            OnChangeCurrentSlide (previousSlideIndex);
        }
    }

    public bool ScreenWasChanged { get; set; }

    private void Awake() {
        _currentSlideIndex = 0;
        ScreenWasChanged = false;

        _slideMenuGameObject = ResourceHolder.Instance.GetSliderMenuView();
        // StudioScreen.Start finds the slider view by this name, so renaming it breaks that
        // lookup.
        _slideMenuGameObject.name = "SlideMenu";

        sliderList = _slideMenuGameObject.GetComponent<SliderList>();
        sliderList.SetOwner(this);
    }

    private void Update()
    {
        // Example: with the slider at x = -10 and menusSlideKoef 2, the main screens move to x =
        // -5; y and z are kept.
        _mainScreens.transform.position = new Vector3(_slideMenuGameObject.transform.position.x / GlobalVars.menusSlideKoef,
            _mainScreens.transform.position.y, _mainScreens.transform.position.z);
    }

    private void OnChangeCurrentSlide(int previousSlideIndex) {
        App.Controller.AudioController.PlaySound(SoundCode.PageSwipe);

        // Slide indexes map to screen GameObject names through GlobalVars.menusNames, and each
        // screen is found by that name.
        GameObject previousScreenGo = GameObject.Find(GlobalVars.menusNames[previousSlideIndex]);
        GenericScreen previousScreen = previousScreenGo.GetComponent<GenericScreen>();
        previousScreen.OnLostFocus();

        GameObject currentScreenGo = GameObject.Find(GlobalVars.menusNames [App.UI.SlideMenu.CurrentSlideIndex]);
        GenericScreen currentScreen = currentScreenGo.GetComponent<GenericScreen>();

        App.UI.MainGuiManager.OnChangeScreen(currentScreen);

        // Refocuses the newly shown slide only when no screen is stacked over the slide menu.
        if (!ScreensManager.IsScreensInStack()) {
            ScreensManager.FocusCurrentScreen();
        }
    }

    public bool IsBackgroundVisible {
        set {
            _slideMenuGameObject.SetAllRenderersVisibility(value);
        }
    }

    public void UpdateSlide (float sliderObjectPositionX, float sliderObjectPositionY)
    {
    }

    public void PrevSlide(int currentSlide) {
        CurrentSlideIndex = currentSlide;
        ScreenWasChanged = true;
    }

    public void NextSlide(int currentSlide) {
        CurrentSlideIndex = currentSlide;
        ScreenWasChanged = true;
    }

    public void CompleteSlide(int currentSlide) {
        ScreenWasChanged = false;
    }

    public void SlideToPrev()
    {
        sliderList.SlideToPrev();
    }

    public void SlideToNext()
    {
        sliderList.SlideToNext();
    }
}
