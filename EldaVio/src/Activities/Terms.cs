/*
 * Shows the terms text and keeps the user on this screen until they accept. The "I Understand"
 * button is enabled once the ScrollViewHandler raises ScrollEnded. Clicking it saves the
 * FirstTimeTermsRead setting, starts Frame and finishes this activity, and page views are tracked
 * along the way.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Android.Content.PM;
using Android.Content.Res;
using Android.Media;
using Android.Net;
using Android.Net.Wifi;
using Android.OS.Storage;
using MobileFramework;
using EldaVio.Framework;

namespace EldaVio.Activities
{
    [Activity(Theme = "@style/Theme.NoTitleBar")]
    public class Terms : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            RequestedOrientation = Android.Content.PM.ScreenOrientation.SensorPortrait;
            SetContentView(Resource.Layout.Terms);

            //fill the page with data
            FindViewById<TextView>(Resource.Id.txtTermsContent).Text = Common.TermsContent;

            //set handlers
            FindViewById<ScrollViewHandler>(Resource.Id.scrollTerms).ScrollEnded += scroller_ScrollEnded;
            FindViewById<Button>(Resource.Id.btnIUnderstand).Click += btnIUnderstand_Click;
            FindViewById<Button>(Resource.Id.lnkPrivacyPolicy).Click += lnkPrivacyPolicy_Click;

            // The shared selected page is set before logging, so later tracking calls that read
            // TrackerPageSelected also carry "Terms of Use".
            Common.TrackerPageSelected = "Terms of Use";
            Common.Tracker.AddPageItem(Common.DeviceName, "Misc", Common.TrackerPageSelected, "", "", "");
        }

        /// <summary>
        /// With no base call, back does nothing, so accepting the terms is the way on to Frame.
        /// </summary>
        public override void OnBackPressed()
        {
            //disabled
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // After the base teardown, FrameworkModel unbinds the drawables under contentTerms,
            // and then a collection is forced.
            FrameworkModel.UnbindDrawables(FindViewById<RelativeLayout>(Resource.Id.contentTerms));
            GC.Collect();
        }

        #region Events

        /// <summary>
        /// This event prevents the button from being clickable until the user has scrolled to the very bottom
        /// of the terms and conditions.
        /// </summary>
        private void scroller_ScrollEnded(object sender, EventArgs e)
        {
            //change button to enabled
            var button = FindViewById<Button>(Resource.Id.btnIUnderstand);
            // Nothing here turns the button off again, so later ScrollEnded events only set the
            // same state once more.
            button.Enabled = true;
            button.SetTextColor(Android.Graphics.Color.White);
        }

        private void btnIUnderstand_Click(object sender, EventArgs e)
        {
            // The acceptance is stored as the string "true" before Frame is started.
            AppSettings.SaveSetting("FirstTimeTermsRead", "true");
            StartActivity(typeof(Frame));
            // Finish takes Terms off the activity stack, so back from Frame cannot return here.
            Finish();

            // These lines still run after Finish, because Finish only asks for the activity to
            // close.
            Common.TrackerPageSelected = "Terms of Use: I Understand Click";
            Common.Tracker.AddPageItem(Common.DeviceName, "Misc", Common.TrackerPageSelected, "", "", "");

            GC.Collect();
        }

        /// <summary>
        /// Launch overlay privacy policy panel
        /// </summary>
        private void lnkPrivacyPolicy_Click(object sender, EventArgs e)
        {
            // Passes this activity to FrameworkModel, which handles showing the privacy policy.
            FrameworkModel.LocalActivityPrivacyPolicyAction(this);
        }

        #endregion
    }
}
