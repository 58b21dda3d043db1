/*
 * An EditText that reports the Enter key through EnterPressed. Once InitializeExtension has
 * supplied a layout and two top positions, it moves that layout between them. A touch moves the
 * layout to the show position and requests focus. LostFocus and EmailSubmitting hide the keyboard,
 * move the layout back and, depending on their flags, clear the text, status and progress views.
 */
using System;
using Android.Content;
using Android.Widget;
using Android.Util;
using Android.Views.InputMethods;
using Android.Runtime;
using Android.Views;
using Android.App;

namespace Framework
{
	public class EditTextExtension : EditText
	{
		View _adjustmentlayout;
		View _progresslayout;
		ImageView _progresslogo;
		TextView _emailstatus;
		int _showtop;
		int _hidetop;

		#region Event Handling Init

		public event EventHandler EnterPressed;

		#endregion

		#region Constructors

		public EditTextExtension(Context context) : base(context) {}
		public EditTextExtension(Context context, IAttributeSet attrs) : base(context, attrs) {}
		public EditTextExtension(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {}
		public EditTextExtension(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) {}

		#endregion

		#region Event Handling

		public void RaiseEnterPressed ()
		{
			if (EnterPressed != null)
				EnterPressed (this, new EventArgs ());
		}

		#endregion

		public override bool OnTouchEvent (MotionEvent e)
		{
			ShowKeyboardAndAdjustView ();
			return base.OnTouchEvent (e);
		}
		//Trigger view on focus for enter key registration 
		public override bool OnKeyDown (Keycode keyCode, KeyEvent e)
		{
			// Enter is consumed here and never reaches the base EditText; it only raises
			// EnterPressed. Every other key is passed to the base.
			if (e.KeyCode == Keycode.Enter)
			{
				RaiseEnterPressed ();
				return true;
			}
			else
			{
				return base.OnKeyDown (keyCode, e);
			}
		}

		/// <summary>
		/// Until this is called, _adjustmentlayout is null: a touch only requests focus and the
		/// hide methods do nothing.
		/// </summary>
		public void InitializeExtension(View view, int showtop, int hidetop, 
			View progressview, ImageView progresslogo, TextView status)
		{
			_adjustmentlayout = view;
			_showtop = showtop;
			_hidetop = hidetop;
			_progresslayout = progressview;
			_progresslogo = progresslogo;
			_emailstatus = status;
		}

		public void LostFocus(bool clearfields, bool clearstatus)
		{
			HideKeyboardAndAdjustView (clearfields, clearstatus, true);
		}

		public void EmailSubmitting()
		{
			HideKeyboardAndAdjustView (false, true, false);
		}

		private void ShowKeyboardAndAdjustView()
		{
			if (_adjustmentlayout != null) {
				_adjustmentlayout.Top = _showtop;
			}
			RequestFocus ();
		}

		/// <summary>
		/// When clearstatus or hideprogress is true, the status or progress views given to
		/// InitializeExtension must be non-null. EmailSubmitting hides the status but leaves the
		/// progress view shown and its animation running.
		/// </summary>
		private void HideKeyboardAndAdjustView(bool clearfields, bool clearstatus, bool hideprogress)
		{
			if (_adjustmentlayout != null) {
				InputMethodManager imm = (InputMethodManager)Application.Context.GetSystemService(Context.InputMethodService);

				imm.HideSoftInputFromWindow(this.WindowToken, HideSoftInputFlags.None);
				if (clearfields)
				{
					this.Text = "";
				}
				if (clearstatus) {
					_emailstatus.Visibility = ViewStates.Invisible;
				}
				if (hideprogress) {
					_progresslayout.Visibility = ViewStates.Invisible;
					_progresslogo.ClearAnimation();
				}
				_adjustmentlayout.Top = _hidetop;
			}
		}
	}
}
