using System;

namespace Tween
{
    /// <summary>
    /// Eases a float from a start to an end value over a duration and hands every value to a setter;
    /// Finish sets exactly the end value and calls the complete callback.
    /// </summary>
    public class MyFloatTween : IMyTweenItem
    {
        private readonly Action<float> _setter;
        private readonly EasingDelegate _easing;
        private readonly Action _oncomplete;
        protected readonly float _from;
        protected readonly float _to;

        public MyFloatTween(Action<float> setter, EasingType easing, float duration, float from, float to, object token, Action oncomplete)
        {
            _setter = setter;
            _easing = EasingFunctions.GetEasingFunction(easing);
            _oncomplete = oncomplete;
            _from = from;
            _to = to;
            Duration = duration;
            CancellationToken = token;
            IsActive = true;
        }

        public object CancellationToken { get; private set; }
        public bool IsActive { get; protected set; }
        public float Duration { get; private set; }

        // Time since the start, advanced by MyTween every frame.
        public float Elapsed { get; set; }

        public virtual void Cancel()
        {
            IsActive = false;
        }

        public void UpdateValue(float time)
        {
            SetValue(_easing(time, _from, _to - _from, Duration));
        }

        public virtual void Finish()
        {
            SetValue(_to);
            IsActive = false;
            if (_oncomplete != null)
            {
                _oncomplete();
            }
        }

        protected virtual void SetValue(float value)
        {
            _setter(value);
        }
    }
}
