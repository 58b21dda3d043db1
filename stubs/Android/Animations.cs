// Stand-in for Android.Views.Animations: animations keep their settings and start/cancel state.
namespace Android.Views.Animations
{
    public enum Dimension { Absolute = 0, RelativeToSelf = 1, RelativeToParent = 2 }

    public interface IInterpolator
    {
        float GetInterpolation(float input);
    }

    public class LinearInterpolator : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation(float input) { return input; }
    }

    public class Animation : Java.Lang.Object
    {
        public const int Infinite = -1;

        public IInterpolator Interpolator { get; set; }
        public int RepeatCount { get; set; }
        public long Duration { get; set; }
        public bool HasStarted { get; private set; }
        public bool HasEnded { get; private set; }

        public virtual void Start() { HasStarted = true; HasEnded = false; }
        public virtual void Cancel() { HasEnded = true; }
    }

    public class RotateAnimation : Animation
    {
        public RotateAnimation(float fromDegrees, float toDegrees, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue)
        {
            FromDegrees = fromDegrees;
            ToDegrees = toDegrees;
        }

        public float FromDegrees { get; private set; }
        public float ToDegrees { get; private set; }
    }
}
