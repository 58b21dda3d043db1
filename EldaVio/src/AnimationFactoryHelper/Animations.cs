/*
 * Gives a scale factor for each point of a flip animation and sets a view's visibility around an
 * animation. GetScale turns progress from 0 to 1 into a scale that moves between 1 and max. The
 * two listener helpers set opposite visibility states at the start and end of an animation.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using EldaVio.Activities;
using Java.Lang;

namespace AnimationFactoryHelper
{
    public static class FlipAnimationExtentions
    {
        public static float GetScale(this FlipAnimation.ScaleUpDownEnum instance, float max, float iter)
        {
            switch (instance)
            {
                case FlipAnimation.ScaleUpDownEnum.SCALE_UP:
                    // Example: max 0.75 and iter 0.25 give 0.75 + 0.25 × 0.25 = 0.8125, rising to
                    // 1 at iter 1.
                    return max + (1.0f - max) * iter;
                case FlipAnimation.ScaleUpDownEnum.SCALE_DOWN:
                    // Example: max 0.75 and iter 0.25 give 1 − 0.0625 = 0.9375, falling to max at
                    // iter 1.
                    return 1.0f - (1.0f - max) * iter;
                case FlipAnimation.ScaleUpDownEnum.SCALE_CYCLE:
                    // The cycle shrinks over the first half and grows back over the second: with
                    // max 0.75, iter 0.25 and iter 0.75 both give 0.875, and iter 0.5 gives 0.75.
                    var half = iter > 0.5f;
                    if (half)
                        return max + (1.0f - max) * (iter - 0.5f) * 2;
                    else
                        return 1.0f - (1.0f - max) * (iter * 2);
            }
            // Any value not matched above gets a scale of 1, meaning no scaling.
            return 1.0f;
        }
    }

    class AnimationListenerAnonymousAnimationClassHelper : Java.Lang.Object, Android.Views.Animations.Animation.IAnimationListener
    {
        private Android.Views.View _view;
        private Android.Views.Animations.Animation _animation;

        public AnimationListenerAnonymousAnimationClassHelper(Android.Views.View view, Android.Views.Animations.Animation animation)
        {
            _view = view;
            _animation = animation;
        }

        public void OnAnimationEnd(Android.Views.Animations.Animation animation)
        {
            // The view is set to Gone at the start and made Visible again when the animation ends.
            _view.Visibility = ViewStates.Visible;
        }

        public void OnAnimationRepeat(Android.Views.Animations.Animation animation)
        {
        }

        public void OnAnimationStart(Android.Views.Animations.Animation animation)
        {
            _view.Visibility = ViewStates.Gone;
        }
    }

    /// <summary>
    /// Sets the opposite visibility of the helper above: the view becomes Visible at the start and
    /// Gone at the end.
    /// </summary>
    class AnimationListenerAnonymousAnimationSetClassHelper : Android.Views.Animations.Animation
    {
        private Android.Views.View v;
        private Android.Views.Animations.AnimationSet animation;

        public AnimationListenerAnonymousAnimationSetClassHelper(Android.Views.View v, Android.Views.Animations.AnimationSet animation)
        {
            this.v = v;
            this.animation = animation;
        }

        public void OnAnimationEnd(Android.Views.Animations.Animation animation)
        {
                v.Visibility = ViewStates.Gone;
        }

        public void OnAnimationRepeat(Android.Views.Animations.Animation animation)
        {
        }

        public void OnAnimationStart(Android.Views.Animations.Animation animation)
        {
            v.Visibility = ViewStates.Visible;
        }
    }
}
