// Stand-in for Android.Widget: the widgets the project's screens use.
using System;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }

        int progress;

        public virtual int Max { get; set; } = 100;

        /// <summary>Kept within 0..Max, as a device's progress bar keeps it.</summary>
        public virtual int Progress
        {
            get { return progress; }
            set { progress = Math.Max(0, Math.Min(value, Max)); }
        }
    }
}
