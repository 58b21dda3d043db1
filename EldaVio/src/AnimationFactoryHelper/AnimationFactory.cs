using System;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

namespace AnimationFactoryHelper
{
	public static class AnimationFactory
	{
		public enum FlipDirection { LEFT_RIGHT, RIGHT_LEFT }

		/// <summary>
		/// Turns the shown child away by a quarter turn and the next child in from the other side,
		/// then shows the next child. Each half takes half a second.
		/// </summary>
		public static void FlipTransition(ViewAnimator viewAnimator, FlipDirection dir)
		{
			View fromView = viewAnimator.CurrentView;
			View toView = viewAnimator.GetChildAt((viewAnimator.DisplayedChild + 1) % viewAnimator.ChildCount);
			float turn = dir == FlipDirection.LEFT_RIGHT ? 90 : -90;

			Animation outFlip = new FlipAnimation(0, turn, fromView.Width / 2f, fromView.Height / 2f, 0.75f, FlipAnimation.ScaleUpDownEnum.SCALE_DOWN);
			outFlip.Duration = 500;
			outFlip.Interpolator = new LinearInterpolator();
			Animation inFlip = new FlipAnimation(-turn, 0, toView.Width / 2f, toView.Height / 2f, 0.75f, FlipAnimation.ScaleUpDownEnum.SCALE_UP);
			inFlip.Duration = 500;
			inFlip.Interpolator = new LinearInterpolator();

			viewAnimator.OutAnimation = outFlip;
			viewAnimator.InAnimation = inFlip;
			viewAnimator.ShowNext();
		}
	}

	/// <summary>
	/// A turn about the view's vertical centre line from fromDegrees to toDegrees, seen straight
	/// on, with the view scaled by ScaleUpDownEnum towards scale as it turns.
	/// </summary>
	public class FlipAnimation : Animation
	{
		public enum ScaleUpDownEnum { SCALE_UP, SCALE_DOWN, SCALE_CYCLE }

		private float _fromDegrees;
		private float _toDegrees;
		private float _centerX;
		private float _centerY;
		private float _scale;
		private ScaleUpDownEnum _scaleType;

		public FlipAnimation(float fromDegrees, float toDegrees, float centerX, float centerY, float scale, ScaleUpDownEnum scaleType)
		{
			_fromDegrees = fromDegrees;
			_toDegrees = toDegrees;
			_centerX = centerX;
			_centerY = centerY;
			_scale = scale;
			_scaleType = scaleType;
		}

		protected override void ApplyTransformation(float interpolatedTime, Transformation t)
		{
			float degrees = _fromDegrees + (_toDegrees - _fromDegrees) * interpolatedTime;
			float scale = _scaleType.GetScale(_scale, interpolatedTime);
			// Turned by a given angle, the view's width is seen shortened by that angle's cosine.
			float width = (float)Math.Abs(Math.Cos(degrees * Math.PI / 180));
			t.Matrix.PreScale(width * scale, scale, _centerX, _centerY);
		}
	}
}
