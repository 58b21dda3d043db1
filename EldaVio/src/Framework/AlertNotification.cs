/*
 * Wraps an Android AlertDialog with a single "Ok" button and exposes that press as the OKClicked
 * event. The builder is made in the constructor. Each ShowAlert call sets the title and message
 * and shows a new dialog, and any error is logged rather than thrown.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using MobileFramework;

namespace EldaVio.Framework
{
	public class AlertNotification
	{
		private AlertDialog.Builder alert;
		private string _title = "";
		private string _message = "";

		public AlertNotification (Context context, string title, string message)
		{
			alert = new AlertDialog.Builder (context);
			_title = title;
			_message = message;
		}

		#region EventHandler

		public event EventHandler OKClicked;

		public void RaiseOKClickeddEvent()
		{
			if (OKClicked != null)
				OKClicked (this, new EventArgs());
		}
		#endregion

		public void ShowAlert ()
		{
			try {
				alert.SetTitle (_title).SetMessage (_message).SetPositiveButton ("Ok", (senderAlert, eventargs) => {
					RaiseOKClickeddEvent ();
				}).Show ();
			} catch (Exception ex) {
				ErrorHandling.LogError ("AlertDialog", "ShowAlert", ex.Message);
			}
		}
	}
}
