/*
 * Contract for a timed tween item with a duration, activity flag and cancellation token, driven
 * through UpdateValue, Finish and Cancel.
 */
namespace Tween
{
    public interface IMyTweenItem
    {
        object CancellationToken { get; }
        bool IsActive { get; }
        float Duration { get; }

        void Cancel();
        void UpdateValue(float time);
        void Finish();
    }
}
