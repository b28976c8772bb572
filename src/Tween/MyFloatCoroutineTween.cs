using System;
using System.Collections;

namespace Tween
{
    /// <summary>
    /// A float tween read by a coroutine: the coroutine gets the progress and runs while it is active,
    /// reading its Value every frame.
    /// </summary>
    public class MyFloatCoroutineTween : MyFloatTween
    {
        public class MyTweenProgress
        {
            public float Value { get; internal set; }
            public bool IsActive { get; internal set; }
        }

        private readonly MyTweenProgress _progress = new MyTweenProgress();
        private bool _endValueSet;

        public MyFloatCoroutineTween(Func<MyTweenProgress, IEnumerator> updater, EasingType easing, float duration, float from, float to, Action oncomplete)
            : base(null, easing, duration, from, to, null, oncomplete)
        {
            _progress.Value = from;
            _progress.IsActive = true;
            MyTween.Runner.StartCoroutine(updater(_progress));
        }

        public override void Cancel()
        {
            base.Cancel();
            _progress.IsActive = false;
        }

        // The end value is held for one more frame, so the coroutine applies it before it sees the
        // progress end.
        public override void Finish()
        {
            if (!_endValueSet)
            {
                _endValueSet = true;
                SetValue(_to);
                return;
            }
            _progress.IsActive = false;
            base.Finish();
        }

        protected override void SetValue(float value)
        {
            _progress.Value = value;
        }
    }
}
