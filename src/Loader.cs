/*
 * Shows loading progress as a fill bar and a series of pictures, splitting the whole 0..1 range
 * into stages given by cumulative end points in _intervals. Callers set intervalProgress for the
 * current stage and call IncrementInterval to move on to the next stage. The setter maps stage
 * progress into overall _progress and redraws both the bar and the picture. Reset returns to stage
 * 0, and Show or Hide toggles the whole object.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class Loader : MonoBehaviour, ILoader
{
    #region serialize

    [SerializeField] private float _fillbarWidth = 800;
    /// <summary>
    /// Cumulative stage end points in increasing order, the last normally 1; for example {0.3, 0.7,
    /// 1} gives three stages.
    /// </summary>
    [SerializeField] private float[] _intervals;

    /// <summary>
    /// Only one of these pictures is active at a time, chosen by overall progress.
    /// </summary>
    [SerializeField] private GameObject[] _loadPics;

    [SerializeField] private exSprite _progressbarFill;

    #endregion


    /// <summary>
    /// Index into _loadPics of the picture currently active.
    /// </summary>
    private int _activeLoaderPic;

    private int _currentInterval;

    private float _intervalProgress;

    #region Internal state

    /// <summary>
    /// Overall progress from 0 to 1, derived from the current stage and its progress.
    /// </summary>
    private float _progress;

    #endregion

    #region Properties

    /// <summary>
    /// Progress that measured by resource status: from 0 to 1
    /// </summary>
    public float intervalProgress
    {
        get { return _intervalProgress; }
        set
        {
            value = Mathf.Clamp01(value);
            _intervalProgress = value;

            //calculate total progress from array 
            if (_currentInterval >= _intervals.Length)
            {
                // Past the last stage the loader shows full progress.
                value = 1;
            }
            else if (_currentInterval == 0)
            {
                // The first stage runs from 0 to its own end point, so 0.5 in stage 0 of {0.3,
                // 0.7, 1} gives 0.15.
                value *= _intervals[_currentInterval];
            }
            else
            {
                // Later stages interpolate from the previous end point: stage 1 at 0.5 gives
                // 0.5*(0.7-0.3)+0.3 = 0.5.
                var prev = _intervals[_currentInterval - 1];
                value = value*(_intervals[_currentInterval] - prev) + prev;
            }

            _progress = Mathf.Clamp01(value);

            RefreshProgressbarFill();
            RefreshActiveLoaderPicture();
        }
    }

    /// <summary>
    /// Progress bar width
    /// </summary>
    public float FillbarWidth
    {
        get { return _fillbarWidth; }
        set
        {
            _fillbarWidth = value;
            RefreshProgressbarFill();
        }
    }

    #endregion

    /// <summary>
    /// Set value to new interval
    /// </summary>
    public void IncrementInterval()
    {
        _currentInterval++;

        // Reaching exactly one past the last stage fills the bar; going further only warns and
        // leaves progress unchanged.
        if (_currentInterval == _intervals.Length)
        {
            intervalProgress = 1;
            print("max interval");
            return;
        }
        if (_currentInterval > _intervals.Length)
        {
            Debug.LogWarning("interval is out of range");
            return;
        }

        // Each new stage starts at its beginning, which equals the previous stage's end point.
        intervalProgress = 0;
    }

    /// <summary>
    /// Reset to initial play
    /// </summary>
    public void Reset()
    {
        _currentInterval = 0;
        intervalProgress = 0;
    }

    #region ILoader members

    /// <summary>
    /// Hide loader	
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Show loader
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
    }

    #endregion

    #region Unity messages

    private void Awake()
    {
        // The progress setter indexes _intervals, so an empty array is replaced by a single stage
        // covering the whole range.
        if (_intervals.Length == 0)
        {
            Debug.LogWarning("no intervals sepcified for loader, using one");
            _intervals = new float[] {1f};
        }

        _progressbarFill.width = 0;
        // Forced because _activeLoaderPic starts at 0, so an unforced refresh at zero progress
        // would skip activating the first picture.
        RefreshActiveLoaderPicture(true);
    }


    private void OnEnable()
    {
        // Brings the bar and picture in line with the stored progress each time the loader is
        // enabled.
        RefreshProgressbarFill();
        RefreshActiveLoaderPicture(true);
    }

    #endregion

    #region Interface

    private void RefreshActiveLoaderPicture(bool forceRefresh = false)
    {
        if (_loadPics.Length == 0)
            return;

        // Maps progress to a picture index: with 4 pictures, 0.5 gives 2 and 1.0 gives 4, which
        // SetActiveLoaderPicture clamps to 3.
        var newPic = (int) (_progress*_loadPics.Length);

        if (newPic == _activeLoaderPic && !forceRefresh)
            return;

        SetActiveLoaderPicture(newPic);
    }

    private void SetActiveLoaderPicture(int activePic)
    {
        if (activePic == _loadPics.Length)
            activePic = _loadPics.Length - 1;

        _activeLoaderPic = activePic;

        // Every picture is deactivated before the chosen one is activated, so only one is visible.
        foreach (var loadPic in _loadPics)
        {
            loadPic.SetActive(false);
        }

        _loadPics[_activeLoaderPic].SetActive(true);
    }

    private void RefreshProgressbarFill()
    {
        // Fill width scales with progress: a width of 800 at 0.5 gives 400.
        var newWidth = Mathf.Clamp(_fillbarWidth*_progress, 0, _fillbarWidth);
        _progressbarFill.width = newWidth;
    }

    #endregion
}
