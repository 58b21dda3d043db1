using System;
using Android.Content;
using Android.Views;
using EldaVio.Framework;
using MobileFramework;

namespace EldaVio.Activities
{
	/// <summary>
	/// Before/after divider. A drag on the container moves the divider to the finger: the before
	/// side holds the part left of it and the after side the part right of it, while both photos
	/// keep the container's width and stay where they are on screen.
	/// </summary>
	class ImageSliderHandler : Java.Lang.Object, View.IOnTouchListener
	{
		ViewGroup _container;
		ViewGroup _beforeside;
		ViewGroup _afterside;
		ViewGroup _beforephoto;
		ViewGroup _afterphoto;
		Context _context;
		/// <summary>
		/// "beforeafter" for the before/after library, whose first drag per patient is tracked.
		/// </summary>
		string _key;

		public ImageSliderHandler(ViewGroup container, ViewGroup beforeside, ViewGroup afterside, ViewGroup beforephoto, ViewGroup afterphoto, Context context, string key)
		{
			this._container = container;
			this._beforeside = beforeside;
			this._afterside = afterside;
			this._beforephoto = beforephoto;
			this._afterphoto = afterphoto;
			this._context = context;
			this._key = key;
		}

		public bool OnTouch(View v, MotionEvent e)
		{
			try
			{
				switch (e.ActionMasked)
				{
					case MotionEventActions.Down:
						MoveDivider((int)e.GetX());
						break;

					case MotionEventActions.Move:
						MoveDivider((int)e.GetX());

						if (_key == "beforeafter" && !FrameworkModel.EventTracking_Captured)
						{
							Common.Tracker.AddEventItem(Common.DeviceName, "event11", FrameworkModel.BandMessage, "", "", "", Common.TrackerPageSelected, "");
							FrameworkModel.EventTracking_Captured = true;
						}
						break;
				}
			}
			catch (Exception ex)
			{
				ErrorHandling.LogError("ImageSliderHandler", "OnTouch", ex.Message);
			}

			return true;
		}

		/// <summary>
		/// The divider stays within the container. Example: a container 720 wide and a finger at
		/// 500 give a before side 500 wide and an after side 220 wide.
		/// </summary>
		private void MoveDivider(int x)
		{
			int width = _container.Width;
			int divider = Math.Max(0, Math.Min(x, width));

			ViewGroup.LayoutParams before = _beforeside.LayoutParameters;
			before.Width = divider;
			_beforeside.LayoutParameters = before;

			ViewGroup.LayoutParams after = _afterside.LayoutParameters;
			after.Width = width - divider;
			_afterside.LayoutParameters = after;

			_beforephoto.LayoutParameters.Width = width;
			_afterphoto.LayoutParameters.Width = width;
		}
	}
}
