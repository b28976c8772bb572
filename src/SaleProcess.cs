/*
 * Shows a pile of item sprites that shrinks as units are taken away, with a second panel that
 * shows a countdown label instead. Init must run before Start, because Start builds the stack from
 * the pile count and a cloned image, and all the items share one material instance. Lowering
 * pileCount fades the top items out through coroutines while the object is visible, or destroys
 * them at once otherwise. Hide stops those fades and destroys whatever was left fading.
 * DestroyAnimated fades every child sprite, then destroys the object together with the materials
 * it created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Tween;
using UnityEngine;
using Object = UnityEngine.Object;

public class SaleProcess : MonoBehaviour
{
    public enum State
    {
        Timer,
        Pile
    }

    private const float STACK_OFFSET_Y = 10f;
    private const float STACK_OFFSET_Z = 0.02f;
    /// <summary>
    /// Alpha lost per second while a removed item fades, so an item at full alpha disappears in
    /// about two seconds.
    /// </summary>
    private const float DISAPPEAR_SPEED = 0.5f;

    [SerializeField]
    private ParticleSystem _coinEmitter;
    private GenericImage _pileImage;
    [SerializeField]
    private exSprite _pileItemPrefab;
    [SerializeField]
    private GameObject _stackPanel;
    [SerializeField]
    private exSpriteFont _timeLabel;
    [SerializeField]
    private GameObject _timerPanel;
    private bool _isDestroyed;
    /// <summary>
    /// Only sizes the stack built in Start; the pileCount setter compares against _pileList.Count
    /// and leaves this field unchanged.
    /// </summary>
    private int _pileCount = 10;
    private List<exSprite> _pileList = new List<exSprite>();
    /// <summary>
    /// Items already cut from _pileList but still fading. Each coroutine removes its own entry when
    /// done, and Hide destroys whatever remains.
    /// </summary>
    private List<exSprite> _removedPileList = new List<exSprite>();
    private State _state = State.Pile;

    /// <summary>
    /// When false, lowering the pile destroys items at once instead of fading them, since Hide has
    /// stopped all coroutines.
    /// </summary>
    private bool _isVisible = true;
    private List<Material> _instantiatedMaterials = new List<Material>();

    /// <summary>
    /// Setting the state also switches the active panel: Timer shows the timer panel and hides the
    /// stack, and Pile does the reverse.
    /// </summary>
    public State state
    {
        get
        {
            return _state;
        }
        set
        {
            _state = value;
            switch (value)
            {
                case State.Timer:
                    _timerPanel.SetActive(true);
                    _stackPanel.SetActive(false);
                    break;
                case State.Pile:
                    _timerPanel.SetActive(false);
                    _stackPanel.SetActive(true);
                    break;
            }
        }
    }

    public int pileCount
    {
        // Only lowers the pile. Example: with 10 items and value 7, items 9, 8 and 7 are faded or
        // destroyed, then RemoveRange(7, 3) drops them from the list. A negative value logs an
        // error, a larger value logs a warning, and an equal value does nothing.
        set
        {
            if (value < 0)
            {
                Debug.LogError("Invalid count. Should be more or equal to 0");
                return;
            }
            if (value == _pileList.Count)
            {
                return;
            }
            if (value > _pileList.Count)
            {
                Debug.LogWarning("Can't add items to pile. You can only remove from it");
                return;
            }
            // Coins only burst when the removal will be animated, because the fades need
            // coroutines, which an inactive object cannot start.
            if (gameObject.activeSelf && _isVisible)
            {
                _coinEmitter.Play();
            }
            for (int i = _pileList.Count - 1; i >= value; i--)
            {
                if (gameObject.activeSelf && _isVisible)
                {
                    StartCoroutine(RemovePileItemCoroutine(_pileList[i], i == 0));
                    // Tracked so that Hide can destroy the item if its fade is stopped partway.
                    _removedPileList.Add(_pileList[i]);
                }
                else
                {
                    Destroy(_pileList[i].gameObject);
                }
            }
            _pileList.RemoveRange(value, _pileList.Count - value);
        }
    }

    private void Awake()
    {
        _isVisible = true;
    }

    private void Start()
    {
        // The stack must exist before the state setter runs, and Init must already have supplied
        // the count and image that CreateStack reads.
        CreateStack();
        state = State.Pile;
    }

    private void OnApplicationPause(bool paused)
    {
        if (paused) // don't do this if going into pause
            return;

        print("refreshing pile item image");

        // On resume, gets the texture again from the cloned image and assigns it to each remaining
        // item's shared material; the items share one material, so each pass sets the same one.
        Texture2D texture = _pileImage.GetTexture();
        foreach (exSprite pi in _pileList)
        {
            pi.renderer.sharedMaterial.mainTexture = texture;
        }
    }

    private void OnDestroy()
    {
        // Releases the texture cached by the clone made in Init, then the material instances made
        // in CreateStack.
        if (_pileImage != null)
        {
            _pileImage.DestroyCachedTexture();
        }
        foreach (Material material in _instantiatedMaterials)
        {
            Destroy(material);
        }
    }

    public void Init(int pileCount, GenericImage pileImage)
    {
        // The assertion requires that no image was set yet, so Init is a one-time call.
        Contract.Assert(_pileImage == null);
        Contract.NotNull(pileImage);

        this._pileCount = pileCount;
        // Keeps a private clone, whose cached texture this component destroys in OnDestroy.
        this._pileImage = pileImage.Clone();

        if (pileImage == null)
        {
            Debug.LogWarning("Pile image shouldn't be null. Using default image");
        }
    }

    public void SetRemainingTime(double secondsLeft)
    {
        // Minutes and seconds are the 0 to 59 components and fractions are dropped, so 59.9
        // seconds shows as 00:00:59.
        var time = TimeSpan.FromSeconds(secondsLeft);
        // Whole days count as hours, so 90000 seconds shows as 25:00:00.
        _timeLabel.text = string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
    }

    public void Show()
    {
        // Reactivates the object and returns to the pile view; setting _isVisible again lets later
        // pile reductions animate.
        gameObject.SetActive(true);
        state = State.Pile;
        _isVisible = true;
    }

    public void Hide()
    {
        if (_isDestroyed)
        {
            Destroy();
        }
        // Stopping coroutines freezes any fade partway, so the loop below destroys the items still
        // listed as fading. The null check skips ones already destroyed, since destroyed Unity
        // objects compare equal to null.
        StopAllCoroutines();
        gameObject.SetActive(false);

        foreach (exSprite pileItem in _removedPileList)
        {
            if (pileItem != null)
            {
                Destroy(pileItem.gameObject);
            }
        }
        _removedPileList.Clear();
        _isVisible = false;
    }

    /// <summary>
    /// Builds _pileCount items under the stack panel, each higher item raised by STACK_OFFSET_Y and
    /// given a smaller z. Example with 10 items: item 0 sits at y 0, z 0.2, and item 9 at y 90, z
    /// 0.02. With no image, the material gets a null texture.
    /// </summary>
    private void CreateStack()
    {
        Vector3 stackLocation = Vector3.zero;

        Texture2D texture = null;
        if (_pileImage == null)
        {
            Debug.LogError("Pile image is null. Using default image");
        }
        else
        {
            texture = _pileImage.GetTexture();
        }

        exSprite instantiated = null;
        Material instantiatedMaterial = null;
        for (int i = 0; i < _pileCount; i++)
        {
            exSprite pileItem;
            if (instantiated == null)
            {
                // Reading renderer.material on the first copy gives it a material instance of its
                // own; that instance receives the texture and is recorded so it can be destroyed
                // later.
                pileItem = (exSprite)Instantiate(_pileItemPrefab);
                instantiated = pileItem;
                instantiatedMaterial = pileItem.renderer.material;
                instantiatedMaterial.mainTexture = texture;

                _instantiatedMaterials.Add(instantiatedMaterial);
            }
            else
            {
                // Later items are cloned from the first and pointed at the same instance through
                // sharedMaterial, so the whole stack uses one material.
                pileItem = (exSprite)Instantiate(instantiated);
                pileItem.renderer.sharedMaterial = instantiatedMaterial;
            }

            pileItem.name = string.Format("StackItem[{0}]", i);
            stackLocation.y = i * STACK_OFFSET_Y;
            stackLocation.z = (_pileCount - i) * STACK_OFFSET_Z;

            Transform pileItemTransform = pileItem.transform;
            pileItemTransform.parent = _stackPanel.transform;
            pileItemTransform.localPosition = stackLocation;

            _pileList.Add(pileItem);
        }
    }

    /// <summary>
    /// Lowers alpha by deltaTime * 0.5 each frame until it reaches zero, then pins it at exactly 0,
    /// drops the item from the fading list and destroys it.
    /// </summary>
    private IEnumerator RemovePileItemCoroutine(exSprite pileItem, bool destroySaleProcess=false)
    {
        Color c = pileItem.color;
        while (pileItem.color.a > 0)
        {
            c.a -= Time.deltaTime * DISAPPEAR_SPEED;
            pileItem.color = c;
            yield return null;
        }
        c.a = 0;
        pileItem.color = c;
        
        _removedPileList.Remove(pileItem);
        Destroy(pileItem.gameObject);
    }

    /// <summary>
    /// Runs once; later calls return early. The float tween goes from 0 to 1 with duration argument
    /// 1, HideCallback turns each value into child alpha 1 - value, and Destroy runs when the tween
    /// finishes.
    /// </summary>
    public void DestroyAnimated()
    {
        if (_isDestroyed)
        {
            return;
        }

        _isDestroyed = true;
        Action finishCallback = Destroy;
        MyTween.AddFloatTween(HideCallback, EasingType.Linear, 1, 0, 1, null, finishCallback);
    }

    private void HideCallback(float value)
    {
        Utilities.SetAllExChildAlpha(gameObject, 1.0f - value);
    }

    /// <summary>
    /// Removes the whole object along with the material instances CreateStack made.
    /// </summary>
    private void Destroy()
    {
        Object.Destroy(gameObject);
        foreach (Material material in _instantiatedMaterials)
        {
            Destroy(material);
        }
    }
}
