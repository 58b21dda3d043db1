// Stand-in for Android.Views.Animations: animations that keep their settings and, from the time
// they start, give the transformation of the moment to the view that draws them.
using System;
using Android.Graphics;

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

    public class Transformation : Java.Lang.Object
    {
        public Matrix Matrix { get; } = new Matrix();
    }

    public class Animation : Java.Lang.Object
    {
        public const int Infinite = -1;

        public interface IAnimationListener
        {
            void OnAnimationEnd(Animation animation);
            void OnAnimationRepeat(Animation animation);
            void OnAnimationStart(Animation animation);
        }

        public class AnimationEndEventArgs : EventArgs
        {
            public AnimationEndEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; private set; }
        }

        long startTime;

        public IInterpolator Interpolator { get; set; }
        public int RepeatCount { get; set; }
        public long Duration { get; set; }
        public bool FillAfter { get; set; }
        public bool HasStarted { get; private set; }
        public bool HasEnded { get; private set; }
        public virtual void Initialize(int width, int height, int parentWidth, int parentHeight) { }

        public virtual void Start()
        {
            // Start stamps the start time from Environment.TickCount64 at once, so
            // GetTransformation needs times on that clock; Android's Start only marks the start
            // time unset and takes it from the first GetTransformation call.
            startTime = Environment.TickCount64;
            HasStarted = true;
            HasEnded = false;
        }

        public virtual void Cancel() { HasEnded = true; }

        /// <summary>Fills t for the given time in milliseconds; false once the animation is over.</summary>
        public bool GetTransformation(long currentTime, Transformation t)
        {
            float normalized = Duration > 0 ? (currentTime - startTime) / (float)Duration : 1;
            bool more = RepeatCount == Infinite || normalized < RepeatCount + 1;
            normalized = more ? normalized % 1 : 1;
            if (HasEnded && !FillAfter) { return false; }
            ApplyTransformation(Interpolator != null ? Interpolator.GetInterpolation(normalized) : normalized, t);
            if (!more) { HasEnded = true; }
            return more;
        }

        protected virtual void ApplyTransformation(float interpolatedTime, Transformation t) { }

        protected float ResolveSize(Dimension type, float value, int size, int parentSize)
        {
            switch (type)
            {
                case Dimension.RelativeToSelf: return size * value;
                case Dimension.RelativeToParent: return parentSize * value;
                default: return value;
            }
        }
    }

    public class AnimationSet : Animation
    {
        /// <summary>
        /// shareInterpolator is ignored and the set holds no child animations, so it adds nothing
        /// to a transformation, unlike Android, where it combines the animations added to it.
        /// </summary>
        public AnimationSet(bool shareInterpolator) { }
    }

    public class RotateAnimation : Animation
    {
        readonly Dimension pivotXType, pivotYType;
        readonly float pivotXValue, pivotYValue;
        float pivotX, pivotY;

        public RotateAnimation(float fromDegrees, float toDegrees, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue)
        {
            FromDegrees = fromDegrees;
            ToDegrees = toDegrees;
            this.pivotXType = pivotXType;
            this.pivotXValue = pivotXValue;
            this.pivotYType = pivotYType;
            this.pivotYValue = pivotYValue;
        }

        public float FromDegrees { get; private set; }
        public float ToDegrees { get; private set; }

        public override void Initialize(int width, int height, int parentWidth, int parentHeight)
        {
            pivotX = ResolveSize(pivotXType, pivotXValue, width, parentWidth);
            pivotY = ResolveSize(pivotYType, pivotYValue, height, parentHeight);
        }

        protected override void ApplyTransformation(float interpolatedTime, Transformation t)
        {
            t.Matrix.SetRotate(FromDegrees + (ToDegrees - FromDegrees) * interpolatedTime, pivotX, pivotY);
        }
    }
}
