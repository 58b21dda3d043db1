// Stand-in for Android.Views: views with their visibility and animation.
using Android.Content;
using Android.Views.Animations;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }

        public Context Context { get; private set; }
        public virtual ViewStates Visibility { get; set; }
        public bool DrawingCacheEnabled { get; set; }
        public Animation Animation { get; private set; }

        public void StartAnimation(Animation animation)
        {
            Animation = animation;
            animation.Start();
        }

        public void ClearAnimation()
        {
            if (Animation != null) { Animation.Cancel(); }
            Animation = null;
        }
    }
}
