using System;
using UnityEngine;

/// <summary>
/// The prefabs and sounds that code creates at run time, filled in by a scene. A scene's holder
/// sets Instance on Awake; without one the first access creates an empty holder, so loading gets
/// through with no scene.
/// </summary>
public class ResourceHolder : MonoBehaviour
{
    private static ResourceHolder _instance;

    [SerializeField]
    private BuildTypeEnum _buildType = BuildTypeEnum.HighResTextures;

    // Screens and popups are found by prefab name, which is their id.
    [SerializeField]
    private GameObject[] _screenPrefabs;

    [SerializeField]
    private GameObject[] _popupScreenPrefabs;

    [SerializeField]
    private GameObject _sliderMenuPrefab;

    // Indexed by SoundCode value.
    [SerializeField]
    private AudioClip[] _sounds;

    [SerializeField]
    private GameObject _hintPrefab;

    [SerializeField]
    private GameObject _saleWizardPrefab;

    [SerializeField]
    private GameObject _annasTipPrefab;

    [SerializeField]
    private GameObject _productionLevelsItemPrefab;

    [SerializeField]
    private GameObject _levelUpItemPrefab;

    public static ResourceHolder Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("ResourceHolder").AddComponent<ResourceHolder>();
            }
            return _instance;
        }
    }

    public BuildTypeEnum BuildType
    {
        get { return _buildType; }
    }

    public GameObject HintPrefab
    {
        get { return _hintPrefab; }
    }

    public GameObject SaleWizardPrefab
    {
        get { return _saleWizardPrefab; }
    }

    public GameObject AnnasTipPrefab
    {
        get { return _annasTipPrefab; }
    }

    public GameObject ProductionLevelsItemPrefab
    {
        get { return _productionLevelsItemPrefab; }
    }

    public GameObject LevelUpItemPrefab
    {
        get { return _levelUpItemPrefab; }
    }

    private void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// The screen prefab named screenId, or null.
    /// </summary>
    public GameObject GetScreenPrefab(string screenId)
    {
        return Array.Find(_screenPrefabs, prefab => prefab.name == screenId);
    }

    public GameObject GetPopupScreenPrefab(string screenName)
    {
        return Array.Find(_popupScreenPrefabs, prefab => prefab.name == screenName);
    }

    /// <summary>
    /// A new instance of the slider menu.
    /// </summary>
    public GameObject GetSliderMenuView()
    {
        return (GameObject)Instantiate(_sliderMenuPrefab);
    }

    /// <summary>
    /// The clip for the code, or null when the scene gave none.
    /// </summary>
    public AudioClip GetSound(SoundCode soundCode)
    {
        int index = (int)soundCode;
        return index < _sounds.Length ? _sounds[index] : null;
    }
}
