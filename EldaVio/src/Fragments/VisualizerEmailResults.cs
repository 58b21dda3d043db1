/*
 * Lets the user enter an email address, asks a web service to send the visualizer results there,
 * and then moves to a confirmation screen. OnCreateView inflates the layout into the static
 * FragmentView and routes both the send button and the field's enter key to CheckEnteredEmail.
 * CheckEnteredEmail either shows the validation message or calls SendVisualizerEmail.
 * SendVisualizerEmail shows a confirmation overlay, runs the request on a thread-pool thread and
 * hands the result back to the UI thread. There, success pushes VisualizerEmailConfirmed and
 * failure shows an alert.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Util;
using Framework;
using EldaVio.Framework;
using MobileFramework;
using EldaVio.Activities;

namespace EldaVio.Fragments
{
    public class VisualizerEmailResults : Fragment
    {
        /// <summary>
        /// Static, so every instance of this fragment shares it and it holds whichever view
        /// OnCreateView inflated last. Every handler finds its controls through it, including the
        /// callback that runs after the web request.
        /// </summary>
        private static View FragmentView;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Common.ConstructTreatmentSelections();

            // The page name is first stored in the shared Common.TrackerPageSelected and then
            // passed to AddPageItem, so these two lines must stay in this order.
            Common.TrackerPageSelected = "Visualizer: Email Results : Home";
            Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, Common.Tracker.TrackingTreatmentSelections, "", "");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            FragmentView = inflater.Inflate(Resource.Layout.VisualizerEmailResults, container, false);

            // Gives the email field the views it works with: the outer container, the confirmation
            // overlay with its image, and the validation message that CheckEnteredEmail makes
            // visible.
            FragmentView.FindViewById<global::Framework.EditTextExtension>(Resource.Id.txtEmail).InitializeExtension(
                FragmentView.FindViewById<RelativeLayout>(Resource.Id.vwActivityContainer),
                -100,
                0,
                FragmentView.FindViewById<RelativeLayout>(Resource.Id.vwConfirmation),
                FragmentView.FindViewById<ImageView>(Resource.Id.imgConfirmation),
                FragmentView.FindViewById<TextView>(Resource.Id.txtValidateMsg));

            //Google Voice Search does not send an ACTION_DONE event.  Doing a lost focus hides the bug in the UI if a user clicks Go vs. clicking in the white area.
            FragmentView.FindViewById<global::Framework.EditTextExtension>(Resource.Id.txtEmail).LostFocus(true, true);

            FragmentView.FindViewById<Button>(Resource.Id.btnHome).Click += btnHome_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnBack).Click += btnBack_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnSendEmail).Click += btnSendEmail_Click;
            // A tap on the container outside the field calls LostFocus(false, false), the same
            // call CheckEnteredEmail uses to hide the keyboard.
            FragmentView.FindViewById<RelativeLayout>(Resource.Id.vwActivityContainer).Click += vwActivityContainer_Click;
            // The enter key and the send button both go through CheckEnteredEmail, so the address
            // is validated before anything is sent.
            FragmentView.FindViewById<global::Framework.EditTextExtension>(Resource.Id.txtEmail).EnterPressed += txtEmail_EnterPressed;
            FragmentView.FindViewById<Button>(Resource.Id.lnkPrivacyPolicy).Click += lnkPrivacyPolicy_Click;

            return FragmentView;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Requests a full garbage collection once the fragment is torn down, instead of
            // waiting for the runtime's next collection.
            System.GC.Collect();
        }

        #region Private Methods

        /// <summary>
        /// A valid address is passed to SendVisualizerEmail and an invalid one shows the validation
        /// message. The click is tracked in both cases, and on the valid path that happens after
        /// the request has only been queued, not finished. Exceptions are logged by message and
        /// otherwise swallowed.
        /// </summary>
        private void CheckEnteredEmail()
        {
            try
            {
                if (Common.ValidateEmail(FragmentView.FindViewById<EditText>(Resource.Id.txtEmail).Text))
                {
                    SendVisualizerEmail();
                }
                else
                {
                    FragmentView.FindViewById<TextView>(Resource.Id.txtValidateMsg).Visibility = Android.Views.ViewStates.Visible;

                    //Hide the keyboard if the email is not valid.
                    FragmentView.FindViewById<EditTextExtension>(Resource.Id.txtEmail).LostFocus(false, false);
                }

                Common.TrackerPageSelected = "Visualizer: Email Results : Send Email Click";
                Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, Common.Tracker.TrackingTreatmentSelections, "", "");
            }
            catch (System.Exception ex)
            {
                ErrorHandling.LogError("VisualizerEmailResults", "CheckEnteredEmail", ex.Message);
            }
        }

        private void SendVisualizerEmail()
        {
            try
            {
                // When the service check fails, nothing more happens here: no overlay and no
                // request.
                if (FrameworkModel.CheckForServiceAvailability(Activity, true))
                {
                    // The overlay and the rotating logo are started before the request is queued,
                    // so they are visible during the one-second wait and the request.
                    FragmentView.FindViewById<RelativeLayout>(Resource.Id.vwConfirmation).Visibility = Android.Views.ViewStates.Visible;

                    AndroidEnvironment.InitializeRotateLogo(FragmentView.FindViewById<ImageView>(Resource.Id.imgConfirmation));

                    FragmentView.FindViewById<EditTextExtension>(Resource.Id.txtEmail).EmailSubmitting();
                    // The address is read here on the UI thread, as it was validated.
                    string email = FragmentView.FindViewById<EditTextExtension>(Resource.Id.txtEmail).Text;

                    System.Threading.ThreadPool.QueueUserWorkItem
                    (
                        new System.Threading.WaitCallback
                        (
                            delegate
                            {
                                // Waits one second before the request; this runs on a pool thread,
                                // so the screen does not freeze.
                                System.Threading.Thread.Sleep(1000);

                                // The request runs on this pool thread; its outcome is shown on
                                // the UI thread, and only while this screen is still attached.
                                bool sent = WebServiceHandler.RequestVisualizerResults(email);
                                Activity?.RunOnUiThread
                                (
                                    () =>
                                    {
                                        if (sent)
                                        {
                                            //Goto Confirmed Screen
                                            ((Frame)Activity).PushFragment(new VisualizerEmailConfirmed());

                                            // The tracker event is recorded only on success, after
                                            // the confirmed screen has been pushed.
                                            Common.Tracker.AddEventItem(Common.DeviceName, "event9", "", "", "", Common.Tracker.TrackingTreatmentSelections, "", "");
                                        }
                                        else
                                        {
                                            // On failure nothing is pushed, so the user stays on
                                            // this screen under the alert.
                                            var alert = new AlertNotification(Activity, "SYRONEX", "We are unable to send your request at this time.");
                                            alert.ShowAlert();
                                        }

                                        //On Error, Close Keyboard
                                        //On Success, Open Screen Behind Keyboard Will Close
                                        //If On return key, Keyboard is already closed
                                        FragmentView.FindViewById<EditTextExtension>(Resource.Id.txtEmail).LostFocus(false, false);
                                    }
                                );
                            }
                        )
                    );
                }
            }
            catch (System.Exception ex)
            {
                // If an exception occurs before the work item is queued, the field loses focus and
                // the error is logged; no alert is shown.
                FragmentView.FindViewById<EditTextExtension>(Resource.Id.txtEmail).LostFocus(false, false);

                ErrorHandling.LogError("VisualizerEmailResults", "SendVisualizerEmail", ex.Message);
            }
        }

        #endregion

        #region Select Events

        /// <summary>
        /// Navigation casts the hosting activity to Frame, so the cast throws if the host is not a
        /// Frame.
        /// </summary>
        private void btnHome_Click(object sender, System.EventArgs e)
        {
            ((Frame)Activity).PushFragment(new Home());
        }

        private void btnBack_Click(object sender, System.EventArgs e)
        {
            ((Frame)Activity).PushFragment(new VisualizerComplete());
        }

        private void btnSendEmail_Click(object sender, System.EventArgs e)
        {
            CheckEnteredEmail();
        }

        private void vwActivityContainer_Click(object sender, System.EventArgs e)
        {
            FragmentView.FindViewById<EditTextExtension>(Resource.Id.txtEmail).LostFocus(false, false);
        }

        private void txtEmail_EnterPressed(object sender, System.EventArgs e)
        {
            CheckEnteredEmail();
        }

        private void lnkPrivacyPolicy_Click(object sender, System.EventArgs e)
        {
            FrameworkModel.LocalFragmentPrivacyPolicyAction(this);
        }

        #endregion
    }
}
