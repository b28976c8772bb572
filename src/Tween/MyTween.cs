/*
 * Keeps a list of float tweens on one runner object and advances each by the frame's delta time in
 * Update. A tween whose elapsed time reaches its duration is finished, and the others get their
 * eased value. Inactive tweens are removed after each pass, so a Finish that leaves its tween
 * active keeps it in the list for another frame. Translation tweens ease a float from 0 to 1 and
 * map it between the two positions. Cancelling matches tokens by reference and drops the tween at
 * once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Tween
{
    /// <summary>
    /// Runs tweens frame by frame on a hidden object created on first use. A tween can be cancelled
    /// by its token (translation tweens use their transform as token); a cancelled tween calls
    /// nothing more.
    /// </summary>
    public class MyTween : MonoBehaviour
    {
        private static MyTween _runner;
        private readonly List<MyFloatTween> _tweens = new List<MyFloatTween>();

        internal static MyTween Runner
        {
            get
            {
                // If the runner object was destroyed, Unity's overloaded null check is true here
                // and a new runner is made.
                if (_runner == null)
                {
                    GameObject runnerObject = new GameObject("MyTween");
                    DontDestroyOnLoad(runnerObject);
                    _runner = runnerObject.AddComponent<MyTween>();
                }
                return _runner;
            }
        }

        /// <summary>
        /// The number of tweens still running.
        /// </summary>
        public static int TokenCount
        {
            // Reads _runner directly, not Runner, so asking for the count never creates the
            // runner.
            get { return _runner == null ? 0 : _runner._tweens.Count; }
        }

        public static void AddFloatTween(Action<float> callback, EasingType easing, float duration, float from, float to, object token = null, Action oncomplete = null)
        {
            Add(new MyFloatTween(callback, easing, duration, from, to, token, oncomplete));
        }

        public static void AddCoroutineTween(Func<MyFloatCoroutineTween.MyTweenProgress, IEnumerator> updater, EasingType easing, float duration, float from, float to, Action oncomplete = null)
        {
            Add(new MyFloatCoroutineTween(updater, easing, duration, from, to, oncomplete));
        }

        public static void AddTranslationTween(Transform target, Vector3 to, EasingType easing, float duration, Action oncomplete = null, bool local = false)
        {
            AddTranslationTween(target, local ? target.localPosition : target.position, to, easing, duration, oncomplete, local);
        }

        public static void AddTranslationTween(Transform target, Vector3 from, Vector3 to, EasingType easing, float duration, Action oncomplete = null, bool local = false)
        {
            Action<float> move = value =>
            {
                // The end is set as given: from + (to - from) * 1 can miss it by a rounding.
                Vector3 position = value == 1f ? to : from + (to - from) * value;
                if (local)
                {
                    target.localPosition = position;
                }
                else
                {
                    target.position = position;
                }
            };
            Add(new MyFloatTween(move, easing, duration, 0f, 1f, target, oncomplete));
        }

        public static void CancelTweensByToken(object token)
        {
            if (_runner == null)
            {
                return;
            }
            // Iterates a copy so that the list can be changed inside the loop; passing null
            // cancels every tween that was added without a token.
            foreach (MyFloatTween tween in _runner._tweens.ToArray())
            {
                if (ReferenceEquals(tween.CancellationToken, token))
                {
                    tween.Cancel();
                    _runner._tweens.Remove(tween);
                }
            }
        }

        private static void Add(MyFloatTween tween)
        {
            Runner._tweens.Add(tween);
        }

        private void Update()
        {
            // A copy, because Finish runs oncomplete callbacks that may add or cancel tweens
            // during the pass.
            foreach (MyFloatTween tween in _tweens.ToArray())
            {
                if (!tween.IsActive)
                {
                    continue;
                }
                tween.Elapsed += Time.deltaTime;
                // Finish is called with no UpdateValue that frame; e.g. with duration 0.5, an
                // elapsed time of 0.48 + 0.03 finishes, and the end value is set exactly.
                if (tween.Elapsed >= tween.Duration)
                {
                    tween.Finish();
                }
                else
                {
                    tween.UpdateValue(tween.Elapsed);
                }
            }
            _tweens.RemoveAll(tween => !tween.IsActive);
        }
    }
}
