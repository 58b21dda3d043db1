using System;
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Framework
{
	/// <summary>
	/// Shows a photo fitted to the view; one finger drags it, two fingers pinch-zoom it about
	/// their midpoint. Draw renders it where the user left it.
	/// </summary>
	public class GestureView : View
	{
		public Bitmap bitmap;

		private Matrix _matrix = new Matrix();
		private Matrix _savedmatrix = new Matrix();
		private bool _fitted = false;
		private bool _dragging = false;
		private bool _zooming = false;
		private float _startx;
		private float _starty;
		private float _startspacing;
		private float _midx;
		private float _midy;

		public GestureView(Context context, Bitmap bitmap) : base(context)
		{
			this.bitmap = bitmap;
		}

		public override bool OnTouchEvent(MotionEvent e)
		{
			FitToView();

			switch (e.ActionMasked)
			{
				case MotionEventActions.Down:
					_savedmatrix.Set(_matrix);
					_startx = e.GetX();
					_starty = e.GetY();
					_dragging = true;
					break;

				case MotionEventActions.PointerDown:
					_startspacing = Spacing(e);
					// Fingers that land almost together give no usable spacing to scale against.
					if (_startspacing > 10f)
					{
						_savedmatrix.Set(_matrix);
						_midx = (e.GetX(0) + e.GetX(1)) / 2;
						_midy = (e.GetY(0) + e.GetY(1)) / 2;
						_dragging = false;
						_zooming = true;
					}
					break;

				case MotionEventActions.Move:
					if (_dragging)
					{
						_matrix.Set(_savedmatrix);
						_matrix.PostTranslate(e.GetX() - _startx, e.GetY() - _starty);
					}
					else if (_zooming && e.PointerCount > 1)
					{
						float spacing = Spacing(e);
						if (spacing > 10f)
						{
							_matrix.Set(_savedmatrix);
							float scale = spacing / _startspacing;
							_matrix.PostScale(scale, scale, _midx, _midy);
						}
					}
					break;

				case MotionEventActions.Up:
				case MotionEventActions.PointerUp:
					_dragging = false;
					_zooming = false;
					break;
			}

			Invalidate();
			return true;
		}

		public override void Draw(Canvas canvas)
		{
			base.Draw(canvas);
			FitToView();
			canvas.DrawBitmap(bitmap, _matrix, new Paint(Paint.PaintFlags.FilterBitmap));
		}

		/// <summary>
		/// The first time the view has a size, the photo is scaled to fit it and centred.
		/// </summary>
		private void FitToView()
		{
			if (_fitted || Width == 0 || Height == 0)
			{
				return;
			}
			float scale = Math.Min((float)Width / bitmap.Width, (float)Height / bitmap.Height);
			_matrix.SetScale(scale, scale);
			_matrix.PostTranslate((Width - bitmap.Width * scale) / 2, (Height - bitmap.Height * scale) / 2);
			_fitted = true;
		}

		private static float Spacing(MotionEvent e)
		{
			float x = e.GetX(0) - e.GetX(1);
			float y = e.GetY(0) - e.GetY(1);
			return (float)Math.Sqrt(x * x + y * y);
		}
	}
}
