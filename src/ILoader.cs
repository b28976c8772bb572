/*
 * Progress loader contract: a settable float intervalProgress, plus IncrementInterval and Reset.
 */
using UnityEngine;

public interface ILoader
{
    float intervalProgress { get; set; }

    void IncrementInterval();
    void Reset();
}
