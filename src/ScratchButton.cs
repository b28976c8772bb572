/*
 * Turns a button into a scratch card that hides one reward under a mask. Touch positions are
 * mapped into mask coordinates, and each move blits a brush texture along the path into a render
 * texture bound to the mask material's _Mask slot. A touch that passes within a set distance of a
 * control point removes that point. When none remain, the card counts as scratched: the mask is
 * filled black, the reward is marked revealed and Scratched is raised. Reward must be assigned
 * before Start, which skips the mask for an already revealed reward and keeps only the matching
 * reward object.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScratchButton : Button
{
    private const string ShaderMaskTextureName = "_Mask";
    /// <summary>
    /// Spacing between brush stamps along a stroke, in brush offset units.
    /// </summary>
    private const float DrawStepSize = 0.3f;
    /// <summary>
    /// World-space distance within which a touch clears a control point.
    /// </summary>
    private const float ControlPointCheckedDistance = 43f;

    public event ScratchButtonDelegate ScratchStarted;
    public event ScratchButtonDelegate Scratched;

    [SerializeField]
    private CustomSprite _mask;
    [SerializeField]
    private Shader _maskShader;
    [SerializeField]
    private Texture2D _maskTexture;
    [SerializeField]
    private Material _drawMaterial;
    [SerializeField]
    private Texture2D _drawTexture;
    [SerializeField]
    private List<Transform> _controlPoints;
    [SerializeField]
    private float _drawTextureScale = 0.25f;
    [SerializeField]
    private GameObject _rewardsGroup;
    [SerializeField]
    private GameObject _cashReward;
    [SerializeField]
    private GameObject _spReward;
    [SerializeField]
    private GameObject _giftCardReward;
    [SerializeField]
    private GameObject _grandPrizeReward;
    [SerializeField]
    private GameObject _scratchEndParticles;

    protected override float TouchMoveClickDelta
    {
        get { return float.PositiveInfinity; }
    }
    private bool IsScratched { get; set; }

    private Vector2 _size;
    private Material _maskMaterial;
    private RenderTexture _maskTextureRenderMask;
    private Vector3 _prevTouchPosition;
    private Vector2 _prevDrawTextureOffset;
    private float _lastSoundTime;

    /// <summary>
    /// True while a stroke is in progress; when it goes from false to true, StartScratch begins a
    /// new stroke.
    /// </summary>
    private bool _isScratching = true;
    /// <summary>
    /// Set once the render-texture mask exists and never cleared afterwards; a revealed reward also
    /// sets it in Start.
    /// </summary>
    private bool _isScratchStarted;

    public bool IsScratchStarted
    {
        get { return _isScratchStarted; }
    }
    
    public ScratchReward Reward { get; set; }

    public ScratchButton()
    {
        IsScratched = false;
    }

    protected override void Awake()
    {
        base.Awake();
        _cachedTransform = transform;
    }

    protected override void Start()
    {
        base.Start();
        _size = _mask.Size;

        // A revealed reward needs no mask, so the button is disabled and the mask sprite removed.
        // Otherwise the mask gets its own material built from _maskShader, which OnDestroy frees.
        if (Reward.IsRevealed)
        {
            IsEnabled = false;
            IsScratched = true;
            _isScratchStarted = true;
            Destroy(_mask);
        }
        else
        {
            _maskMaterial = new Material(_maskShader);
            _mask.material = _maskMaterial;
            _maskMaterial.mainTexture = _maskTexture;
        }

        GameObject reward;
        // Grand prize types share one object. Moving the chosen reward under this button before
        // destroying _rewardsGroup keeps it from being destroyed with that group if it is a child
        // there. An unknown type logs an error and returns with the group untouched.
        switch (Reward.RewardType)
        {
            case ScratchRewardType.GrandPrizeCash:
            case ScratchRewardType.GrandPrizeGiftCards:
            case ScratchRewardType.GrandPrizeDesign:
                reward = _grandPrizeReward;
                break;
            case ScratchRewardType.Cash:
                reward = _cashReward;
                break;
            case ScratchRewardType.SP:
                reward = _spReward;
                break;
            case ScratchRewardType.GiftCards:
                reward = _giftCardReward;
                break;
            default:
                Debug.LogError("Set up KNOWN reward type here!");
                return;
        }

        reward.transform.parent = transform;
        Destroy(_rewardsGroup);
    }

    protected override void Update()
    {
        // Lifting the touch or moving off the button ends the current stroke, so the next touch
        // starts a fresh one.
        if (!IsTouchOver())
        {
            StopScratch();
            return;
        }

        Vector3 pos = GetFirstTouch();
        // An unchanged touch position draws nothing. _prevTouchPosition is not reset when a stroke
        // ends, so a new touch at the exact same pixel is also skipped.
        if (pos == _prevTouchPosition)
        {
            return;
        }

        _prevTouchPosition = pos;

        Vector3 worldPosition = MainCamera.Instance.ScreenToWorldPoint(pos);
        CheckControlPoints(worldPosition);

        Vector3 diff = worldPosition - _cachedTransform.position;

        // Maps the touch to 0..1 across the mask, centered on this transform. Example: size (200,
        // 100) and offset (50, -25) give (0.75, 0.25).
        Vector2 normlizationPosition = (Vector2.one / 2) + new Vector2(diff.x/_size.x, diff.y/_size.y);
        Scratch(normlizationPosition);
    }

    private void StopScratch()
    {
        if (!_isScratching)
        {
            return;
        }

        _isScratching = false;

        RenderTexture.active = null;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Frees the runtime mask material and render texture, which are not destroyed with the
        // object.
        if (_maskMaterial != null)
        {
            Destroy(_maskMaterial);
        }

        if (_maskTextureRenderMask != null)
        {
            Destroy(_maskTextureRenderMask);
        }
    }

    /// <summary>
    /// Converts the mask position into a brush texture offset. With _drawTextureScale 0.25 the
    /// scale is 4, so (0.75, 0.25) becomes (-2.5, -0.5). The first call of a stroke starts it at
    /// that point, so DrawLine then makes a single stamp; later calls join the previous offset to
    /// the new one.
    /// </summary>
    private void Scratch(Vector2 normalizedPosition)
    {
        float drawTextureScale = 1/_drawTextureScale;
        Vector2 rn = normalizedPosition*-drawTextureScale + Vector2.one/2;

        if (!_isScratching)
        {
            StartScratch(rn, drawTextureScale);
            _isScratching = true;
        }

        ScratchSound();
        DrawLine(_prevDrawTextureOffset, rn, drawTextureScale);
        _prevDrawTextureOffset = rn;
    }

    private void ScratchSound()
    {
        // Limits scratch audio to at most once every 0.2 seconds of real time, which
        // Time.timeScale does not affect.
        if (Time.realtimeSinceStartup - _lastSoundTime < 0.2f)
        {
            return;
        }
        _lastSoundTime = Time.realtimeSinceStartup;

        int scratchSound = Random.Range(0, 2);
        switch (scratchSound)
        {
            case 0:
                App.Controller.AudioController.PlaySound(SoundCode.Scratch3);
                break;
            case 1:
                App.Controller.AudioController.PlaySound(SoundCode.Scratch2);
                break;
            default:
                App.Controller.AudioController.PlaySound(SoundCode.Scratch1);
                break;
        }
        App.Controller.AudioController.PlaySound(SoundCode.Scratch1);
    }

    private void StartScratch(Vector2 offset, float scale)
    {
        // The 128 by 128 render texture is made once, on the first stroke, and cleared to white
        // before ScratchStarted is raised. Every stroke then resets the previous offset, so a new
        // stroke does not join the last stroke's end.
        if (!_isScratchStarted)
        {
            _isScratchStarted = true;

            _maskTextureRenderMask = TextureFactory.CreateRender(new Vector2(128, 128));
            RenderTexture.active = _maskTextureRenderMask;
            GL.Clear(true, true, Color.white);
            RenderTexture.active = null;

            ScratchStarted(this);
        }
        _prevDrawTextureOffset = offset;

        // Binding the render texture to _Mask at each stroke start lets the mask shader read the
        // brush marks.
        _maskMaterial.SetTexture(ShaderMaskTextureName, _maskTextureRenderMask);
    }

    private void DrawLine(Vector2 startOffset, Vector2 finishOffset, float scale)
    {
        // Stamps the brush every DrawStepSize along the segment, skipping the start point that the
        // previous call already stamped, then stamps the end point. Example: a distance of 1.0
        // gives 3.33 steps, so stamps fall at 0.3, 0.6 and 0.9 of the way, then at the end.
        float steps = Vector2.Distance(startOffset, finishOffset) / DrawStepSize;
        for (int i = 1; i < steps; i++)
        {
            Vector2 offset = Vector2.Lerp(startOffset, finishOffset, i / steps);
            // The scale and offset on _drawMaterial place the brush within the mask for each
            // Graphics.Blit.
            _drawMaterial.mainTextureScale = Vector2.one * scale;
            _drawMaterial.mainTextureOffset = offset;

            Graphics.Blit(_drawTexture, _maskTextureRenderMask, _drawMaterial);
        }
        _drawMaterial.mainTextureScale = Vector2.one * scale;
        _drawMaterial.mainTextureOffset = finishOffset;

        Graphics.Blit(_drawTexture, _maskTextureRenderMask, _drawMaterial);
    }

    private void CheckControlPoints(Vector2 pos)
    {
        // Once scratched, control points are no longer checked, so EndScratch runs only once.
        if (IsScratched)
        {
            return;
        }

        // Each control point within ControlPointCheckedDistance of the touch is destroyed and
        // removed; positions are compared in x and y only.
        _controlPoints.RemoveAll(cp =>
        {
            if (Vector2.Distance(cp.position, pos) < ControlPointCheckedDistance)
            {
                Destroy(cp.gameObject);
                return true;
            }
            return false;
        });

        if (_controlPoints.Count == 0)
        {
            EndScratch();
        }
    }

    private void EndScratch()
    {
        // Marking the reward revealed makes a later ScratchButton for it start already uncovered.
        // The mask texture is then filled black in place of the white it was cleared to, and
        // Scratched is raised if anyone subscribed.
        IsScratched = true;
        Reward.IsRevealed = true;

        _scratchEndParticles.SetActive(true);

        RenderTexture.active = _maskTextureRenderMask;
        GL.Clear(true, true, Color.black);
        RenderTexture.active = null;

        if (Scratched != null)
        {
            Scratched(this);
        }
    }
}
