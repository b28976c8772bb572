/*
 * Animates one reward on the You Won popup. Init must run before Start: it reparents the item to
 * its pivot, keeps the picture for the reward type, destroys the unused pictures, and fills or
 * removes the amount counter. Start slides the item in from minus the screen width while spinning
 * it. When the spin ends, the counter stretches in and grand prizes get a picture that fades out
 * and back in for as long as the component stays enabled. OnDestroy cancels both tween tokens so
 * no callback touches a destroyed object.
 */
using System;
using UnityEngine;
using System.Collections;
using Tween;

public class YouWonScreenRewardItem : MonoBehaviour
{
    [SerializeField]
    private GameObject _rewardPrefabsParent;
    [SerializeField]
    private exSpriteFont _counterLabel;
    [SerializeField]
    private GameObject _counter;

    [SerializeField]
    private exSprite _grandPrizePicture;

    [SerializeField]
    private GameObject _spReward;
    [SerializeField]
    private GameObject _cashReward;
    [SerializeField]
    private GameObject _giftReward;
    [SerializeField]
    private GameObject _designReward;

    [SerializeField]
    private GenericImagePreview _designPreview;

    [SerializeField]
    private float _counterAppearTime = 0.8f;

    [SerializeField]
    private float _appearMoveTime = 0.8f;
    [SerializeField]
    private float _appearRotationTime = 2f;

    [SerializeField]
    private float _grandPrizeSlideAppearTime = 2f;

    /// <summary>
    /// Tokens that group this item's tweens for cancellation. Token 1 is reused for the counter
    /// tween, which starts when the rotation tween ends.
    /// </summary>
    private readonly object _tweenToken1 = new object();
    private readonly object _tweenToken2 = new object();

    private ScratchReward _reward;
    private GameObject _rewardPicture;

    private bool _grandPrizeSlide;

    private Vector3 _startPosition;

    void Awake()
    {
        // The counter stays hidden until the spin ends.
        _rewardPrefabsParent.SetActive(false);
        _counter.SetActive(false);
    }

    public void Init(ScratchReward reward, Transform pivot)
    {
        transform.parent = pivot;
        _reward = reward;

        // Grand and normal cash or gift card rewards share a picture; a design reward also shows
        // the design's large thumbnail.
        switch (_reward.RewardType)
        {
            case ScratchRewardType.GrandPrizeCash:
            case ScratchRewardType.Cash:
                    _rewardPicture = _cashReward;
                break;
            case ScratchRewardType.GrandPrizeGiftCards:
            case ScratchRewardType.GiftCards:
                _rewardPicture = _giftReward;
                break;
            case ScratchRewardType.GrandPrizeDesign:
                _rewardPicture = _designReward;
                _designPreview.Image = reward.Design.LargeThumbnailImage;
                break;
            case ScratchRewardType.SP:
                _rewardPicture = _spReward;
                break;
            default:
                Debug.LogError("Unknown reward type");
                return;
        }

        // Moving the chosen picture under this item before destroying _rewardPrefabsParent keeps
        // it from being destroyed with that parent if it is a child there.
        _rewardPicture.transform.parent = transform;
        Destroy(_rewardPrefabsParent);

        // Only grand prizes keep the grand prize picture and get the fading slide.
        switch (_reward.RewardType)
        {
            case ScratchRewardType.GrandPrizeCash:
            case ScratchRewardType.GrandPrizeGiftCards:
            case ScratchRewardType.GrandPrizeDesign:
                _grandPrizeSlide = true;
                break;
            case ScratchRewardType.Cash:
            case ScratchRewardType.SP:
            case ScratchRewardType.GiftCards:
                Destroy(_grandPrizePicture.gameObject);
                _grandPrizeSlide = false;
                break;
        }

        // A design has no amount, so its counter is destroyed; AppearFinishedCallback checks the
        // type again so it never touches that counter.
        if (_reward.RewardType == ScratchRewardType.GrandPrizeDesign)
        {
            Destroy(_counter);
        }
        else
        {
            _counterLabel.text = _reward.Amount.ToString();
        }
    }

    void Start()
    {
        Contract.NotNull(_reward);

        _startPosition = Vector3.zero;
        // Starts at minus the camera's ScreenRect width along local x, and the move tween brings
        // it back to the pivot.
        _startPosition.x = -MainCamera.Instance.ScreenRect.width;
        transform.localPosition = _startPosition;

        object token = _tweenToken1;
        // The move uses _appearMoveTime and the rotation _appearRotationTime. Only the rotation's
        // finish triggers the counter and slide, so with the defaults they wait for the longer
        // rotation (2).
        MyTween.AddFloatTween(AppearMoveCallback, EasingType.CubicOut, _appearMoveTime,
            0.0f, 1, token, null);

        Action finishAction = AppearFinishedCallback;
        token = _tweenToken2;
        MyTween.AddFloatTween(AppearRotationCallback, EasingType.CubicOut, _appearRotationTime,
            0f, 1f, token, finishAction);
    }

    void OnDestroy()
    {
        MyTween.CancelTweensByToken(_tweenToken1);
        MyTween.CancelTweensByToken(_tweenToken2);
    }

    void AppearMoveCallback(float value)
    {
        transform.localPosition = Vector3.Lerp(_startPosition, Vector3.zero, value);
    }

    void AppearRotationCallback(float value)
    {
        // A value of 1 gives -720 degrees, two full turns about z, ending upright.
        transform.localRotation = Quaternion.Euler(0f, 0f, -value * 720);
    }

    private void AppearFinishedCallback()
    {
        if (_reward.RewardType != ScratchRewardType.GrandPrizeDesign)
        {
            _counter.SetActive(true);
            // The counter starts at zero width; ShowCounterCallback widens it to full size while
            // its height stays 1.
            _counter.transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
            object token = _tweenToken1;
            MyTween.AddFloatTween(ShowCounterCallback, EasingType.Linear, _counterAppearTime, 
                0, 1, token, null);
        }

        if (_grandPrizeSlide)
        {
            StartCoroutine(GrandPrizeSlideCouroutine());
        }
    }

    private void ShowCounterCallback(float value)
    {
        Vector3 scale = Vector3.one;
        scale.x = value;
        _counter.transform.localScale = scale;
    }

    /// <summary>
    /// Value starts at 1 and moves upward, so the first frame overshoots, clamps to 1 and reverses.
    /// Alpha then eases through CubicInOut down to 0 and back, bouncing between the two. Example:
    /// with time 2, alphaDelta is 0.5 per second, so each fade out or in takes about 2 seconds.
    /// </summary>
    private IEnumerator GrandPrizeSlideCouroutine()
    {
        Color clr = _grandPrizePicture.color;
        float value = 1;
        float alphaDelta = 1 / _grandPrizeSlideAppearTime;

        var func = EasingFunctions.GetEasingFunction(EasingType.CubicInOut);
        while (enabled)
        {
            value += Time.deltaTime * alphaDelta;
            clr.a = func(value, 0, 1, 1);
            _grandPrizePicture.color = clr;

            if (value < 0 || value > 1)
            {
                value = Mathf.Clamp01(value);
                alphaDelta = -alphaDelta;
            }

            yield return null;
        }
    }
}
