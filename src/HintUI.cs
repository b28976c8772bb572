/*
 * Builds a hint popup for the current screen. Show instantiates the hint prefab at the screen
 * center and disables every button outside it. It then looks up the image names for the screen's
 * hint type and creates one sprite per name, side by side, inside a SliderList. As the slider's
 * owner it receives slide callbacks and keeps a one-based "current/total" paginator. Closing
 * re-enables the buttons, destroys the popup and unloads unused assets.
 */
using System.Collections.ObjectModel;
using UnityEngine;

public class HintUI : ISliderOwner
{
    public HintUI()
    {
    }

    public bool IsActive
    {
        // This uses Unity's null comparison, which treats a destroyed object as null.
        get { return _hint != null; }
    }

    public void Show()
    {
        InitObjects();

        // The popup's own buttons, inactive ones included, are passed as the exceptions, so only
        // they stay clickable.
        Button[] disabledButtons = _hint.GetComponentsInChildren<Button>(true);
        Button.DisableAllButtonsExcept(disabledButtons);

        // The enum name is used lowercased for the hint lookup and unchanged in the prefab path
        // "Hint/hintItem" + name.
        string name = System.Enum.GetName(typeof (HintManager.HintType), App.UI.ScreensManager.GetCurrentScreen().getHint());

        ReadOnlyCollection<string> hintsList = AppModel.Instance.HintManager.GetHintByName(name.ToLower());

        _sliderList = _itemsContainer.GetComponent<SliderList>();
        // Slide size is 740 by 566, and the owner is this object, so slide changes come back to
        // PrevSlide and NextSlide.
        _sliderList.Init(hintsList.Count, _hintItemHeight, _hintItemWidth, this);

        _paginatorText.text = "1/" + hintsList.Count;
        _slideCount = hintsList.Count;

        CreateHintItems((GameObject)Resources.Load("Hint/" + _hintPrefabPrefix + name), hintsList);


    }

    private void InitObjects()
    {
        _hint =
            Utilities.CreateObject(ResourceHolder.Instance.HintPrefab, new Vector3(MainCamera.Instance.ScreenRect.center.x, MainCamera.Instance.ScreenRect.center.y, 10f));
        _mask = _hint.GetComponent<exClipping>();

        _closeButton = _hint.transform.Find("CloseButton").GetComponent<Button>();
        _paginatorText = _hint.transform.Find("Paginator").Find("PaginatorValue").GetComponent<exSpriteFont>();
        _itemsContainer = _hint.transform.Find("Hints").gameObject;

        _closeButton.onClick += new System.Action<Button>(CloseButton_Click);
    }

    private void CreateHintItems(GameObject prefab, ReadOnlyCollection<string> hintsNames)
    {
        for (int i = 0; i < hintsNames.Count; i++)
        {
            // Item i is placed at x = 566 * i inside the container, so the third item is at 1132.
            var hintObj = Utilities.CreateObject(prefab, _itemsContainer, Vector3.right * _hintItemWidth * i)
                .GetComponent<exSprite>();

            // Only the text before the first '.' is used as the sprite name, for example
            // "page1.png" becomes "page1".
            string[] tmp = hintsNames[i].Split('.');

            hintObj.SetSprite(hintObj.atlas, tmp[0]);

            // Each sprite is registered with the popup's clipping component.
            _mask.AddPlane(hintObj);
        }
    }

    private void CloseButton_Click(Button obj)
    {
        Button.ResetDisabledGloballyButtons();
        Object.Destroy(_hint);

        Resources.UnloadUnusedAssets();
    }

    private void UpdatePaginatorText(int currentPage)
    {
        _paginatorText.text = currentPage + "/" + _slideCount;
    }

    /// <summary>
    /// Slides are zero-based and the paginator is one-based, so slide 0 shows "1/total".
    /// </summary>
    public void PrevSlide(int currentSlide)
    {
        UpdatePaginatorText(currentSlide + 1);
    }

    public void NextSlide(int currentSlide)
    {
        UpdatePaginatorText(currentSlide + 1);        
    }

    public void CompleteSlide(int currentSlide)
    {
    }

    public void UpdateSlide(float sliderObjectPositionX, float sliderObjectPositionY)
    {
    }

    private SliderList _sliderList;

    private GameObject _hint;
    private GameObject _roller;
    private GameObject _itemsContainer;
	
    private exSpriteFont _paginatorText;

    private Button _closeButton;

    private exClipping _mask;

    private int _slideCount;
    private bool _slideMenuActiveLastStatus;
    private string _hintPrefabPrefix = "hintItem";
    private float _hintItemWidth = 566f;
    private float _hintItemHeight = 740f;
}
