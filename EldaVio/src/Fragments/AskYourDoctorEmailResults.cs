/*
 * Collects an email address, validates it and sends it through a web service call, moving to the
 * confirmation screen on success. The send button and the Enter key both run CheckEnteredEmail,
 * which either shows the invalid-format label or calls SendAskYourDoctorEmail. That method checks
 * service availability, shows the spinning indicator and queues the request on a pool thread. The
 * result comes back through Activity.RunOnUiThread, where success pushes
 * AskYourDoctorEmailConfirmed and failure shows an alert. All view access goes through the static
 * FragmentView, so the handlers act on the view most recently inflated by any instance.
 */
#region Using Statements
using System;
using System.Threading;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using MobileFramework;
using EldaVio.Activities;
using EldaVio.Framework;
#endregion

namespace EldaVio.Fragments
{
    public class AskYourDoctorEmailResults : Fragment 
    {
        #region Variable Declarations
        /// <summary>
        /// Static and overwritten on every OnCreateView; the outcome of SendAskYourDoctorEmail's
        /// request reaches the email box through this field.
        /// </summary>
        static View FragmentView;
        #endregion
        //-------------------------------------------------------------------------------------------------------------
        #region General Procedures
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Common.TrackerPageSelected = "Ask Your Doctor: Email Yourself Home";
            Common.Tracker.AddPageItem(Common.DeviceName, "Ask Your Doc", Common.TrackerPageSelected, "", "", "");
        }

        public override View OnCreateView(LayoutInflater inflater,
            ViewGroup container,
            Bundle savedInstanceState)
        {
            FragmentView = inflater.Inflate(Resource.Layout.AskYourDoctorEmailResults, container, false);

            // The email box is given the container, the activity indicator, the rotating loader
            // image and the invalid-format label before any other call on it, since LostFocus and
            // EmailSubmitting below act on this same box.
            FragmentView.FindViewById<global::Framework.EditTextExtension>(Resource.Id.txtEmail).InitializeExtension(
                FragmentView.FindViewById<RelativeLayout>(Resource.Id.vwActivityContainer), -100, 0,
                FragmentView.FindViewById<RelativeLayout>(Resource.Id.vwActivityIndicator),
                FragmentView.FindViewById<ImageView>(Resource.Id.imgRotatingLoader),
                FragmentView.FindViewById<TextView>(Resource.Id.lblInvalidEmailFormat));
            // On first show the box is put in its unfocused state with both flags true; every
            // later call in this class passes false, false.
            FragmentView.FindViewById<global::Framework.EditTextExtension>(Resource.Id.txtEmail).LostFocus(true, true);
            // Set OnClick Events
            FragmentView.FindViewById<Button>(Resource.Id.btnHome).Click += btnHome_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnBack).Click += btnBack_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnSendEmail).Click += btnSendEmail_Click;
            // A tap on the container outside the box unfocuses it with the same false, false call
            // used after errors.
            FragmentView.FindViewById<RelativeLayout>(Resource.Id.vwActivityContainer).Click += vwActivityContainer_Click;
            FragmentView.FindViewById<global::Framework.EditTextExtension>(Resource.Id.txtEmail).EnterPressed += txtEmail_EnterPressed;
            FragmentView.FindViewById<Button>(Resource.Id.lnkPrivacyPolicy).Click += lnkPrivacyPolicy_Click;
            
            return FragmentView;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            GC.Collect();
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// The send button and the Enter key share this method, so both validate the same way. The
        /// page item is logged after either branch, so an invalid address is also recorded as a
        /// send click. Any exception is logged with its message and not rethrown.
        /// </summary>
        private void CheckEnteredEmail()
        {
            try
            {
                if (Common.ValidateEmail(FragmentView.FindViewById<EditText>(Resource.Id.txtEmail).Text))
                {
                    SendAskYourDoctorEmail();
                }
                else
                {
                    // On invalid input the label is shown and the box unfocused; nothing is sent
                    // or queued.
                    FragmentView.FindViewById<TextView>(Resource.Id.lblInvalidEmailFormat).Visibility = 
                        ViewStates.Visible;
                    FragmentView.FindViewById<global::Framework.EditTextExtension>(Resource.Id.txtEmail).LostFocus(false, false);					
                }

                Common.TrackerPageSelected = "Ask Your Doctor: Email Yourself : Send Email Click";
                Common.Tracker.AddPageItem(Common.DeviceName, "Ask Your Doc", Common.TrackerPageSelected, "", "", "");
            }
            catch (System.Exception e)
            {
                ErrorHandling.LogError("AskYourDoctorEmailResults", "CheckEnteredEmail", e.Message);
            }
        }

		private void SendAskYourDoctorEmail()
		{
			try
			{
				// When the availability check returns false the method does nothing more, and the
				// box stays as it was.
				if (FrameworkModel.CheckForServiceAvailability(this.Activity, true))
				{
					FragmentView.FindViewById<RelativeLayout>(Resource.Id.vwActivityIndicator).Visibility = 
						ViewStates.Visible;
					AndroidEnvironment.InitializeRotateLogo(FragmentView.FindViewById<ImageView>(Resource.Id.imgRotatingLoader));
					FragmentView.FindViewById<global::Framework.EditTextExtension>(Resource.Id.txtEmail).EmailSubmitting();
					// The address is read here on the UI thread, as it was validated.
					string email = FragmentView.FindViewById<global::Framework.EditTextExtension>(Resource.Id.txtEmail).Text;

                    // Only the address string is captured for the pool thread; views are touched
                    // only inside RunOnUiThread, as Android allows UI work only on its main
                    // thread.
                    ThreadPool.QueueUserWorkItem(o =>
                        {
                            // Waits one second on a pool thread so the spinner is visible before
                            // the request is sent.
                            Thread.Sleep(1000);
							// The web request runs on this pool thread; its outcome is shown on
							// the UI thread, and only while this screen is still attached.
							bool sent = WebServiceHandler.RequestAskYourDoctor(email);
							// For example, leaving with Home during the one-second wait detaches
							// the fragment, Activity becomes null, and the outcome is dropped with
							// no alert or navigation.
							Activity?.RunOnUiThread(() =>
								{
									if (sent)
									{
										((Frame)Activity).PushFragment(new AskYourDoctorEmailConfirmed());
										Common.Tracker.AddEventItem(Common.DeviceName, "event14", "", "", "", "", "", "");
									}
									else
									{
										// On failure an alert is shown, and the box leaves its
										// submitting state, which hides the indicator.
										AlertNotification Alert = new AlertNotification(this.Activity, "SYRONEX", "We are unable to send your request at this time.");
										Alert.ShowAlert();
										FragmentView.FindViewById<global::Framework.EditTextExtension>(Resource.Id.txtEmail).LostFocus(false, false);
									}
								});
                        }
                    );
				}
			}
			catch (Exception e)
			{
				// Only exceptions raised while starting the send land here; those on the pool
				// thread happen after this method has returned and are not caught by it.
				FragmentView.FindViewById<global::Framework.EditTextExtension>(Resource.Id.txtEmail).LostFocus(false, false);
				ErrorHandling.LogError("AskYourDoctorEmailResults", "SendAskYourDoctorEmail", e.Message);
				FragmentView.FindViewById<global::Framework.EditTextExtension>(Resource.Id.txtEmail).LostFocus(false, false);
			}
		}
        
        /// <summary>
        /// Home and Back push new fragment instances through Frame; Back goes to
        /// AskYourDoctorQuestions rather than to an earlier instance.
        /// </summary>
        private void btnHome_Click(object sender, EventArgs e)
        {
            ((Frame)Activity).PushFragment(new Home());
        }
		private void btnBack_Click(object sender, EventArgs e)
		{
			((Frame)Activity).PushFragment(new AskYourDoctorQuestions());
		}
		private void btnSendEmail_Click(object sender, EventArgs e)
		{
			CheckEnteredEmail();
		}
		private void vwActivityContainer_Click(object sender, EventArgs e)
		{
			FragmentView.FindViewById<global::Framework.EditTextExtension>(Resource.Id.txtEmail).LostFocus(false, false);
		}
		private void txtEmail_EnterPressed(object sender, EventArgs e)
		{
			CheckEnteredEmail();
		}
		private void lnkPrivacyPolicy_Click(object sender, EventArgs e)
		{
			FrameworkModel.LocalFragmentPrivacyPolicyAction(this);
		}
        #endregion
        //-------------------------------------------------------------------------------------------------------------
        #region Public Procedures
        #endregion
        //-------------------------------------------------------------------------------------------------------------
        #region Private Procedures 
        #endregion
    }
}
