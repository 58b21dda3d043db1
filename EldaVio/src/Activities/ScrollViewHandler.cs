using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace EldaVio.Activities
{
	/// <summary>
	/// ScrollView that raises ScrollEnded each time it is scrolled to the bottom of its content.
	/// </summary>
	public class ScrollViewHandler : ScrollView
	{
		public event EventHandler ScrollEnded;

		public ScrollViewHandler(Context context, IAttributeSet attrs) : base(context, attrs) { }

		protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
		{
			// What is left below the shown part: the content's bottom less the height shown and the
			// height scrolled past.
			View content = GetChildAt(ChildCount - 1);
			if (content != null && content.Bottom - (Height + ScrollY) <= 0 && ScrollEnded != null)
			{
				ScrollEnded(this, EventArgs.Empty);
			}

			base.OnScrollChanged(l, t, oldl, oldt);
		}
	}
}
