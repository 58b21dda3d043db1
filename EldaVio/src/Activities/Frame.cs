/*
 * Runs the app's main screen after the terms screen: it fills the info and ISI texts and the
 * version label, loads the Home fragment into contentFrame, and wires the ISI sliding drawer and
 * the info buttons. The ISI drawer and the info panel are kept apart: OpenISI hides the info
 * panel, and OpenInfo closes the drawer through CloseISI(true). The ISI tap-to-close button and
 * the scroll-down image trade visibility as the drawer opens and closes. Each time the activity
 * stops, queued tracking items and a log file are sent, and the back button is ignored.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Graphics;
using Android.Webkit;
using Android.Widget;
using Android.Hardware;
using MobileFramework;
using EldaVio.Framework;
using EldaVio.Fragments;
using EldaVio.Activities;
using AnimationFactoryHelper;

namespace EldaVio.Activities
{
    [Activity(Theme = "@style/Theme.NoTitleBar")]
    public class Frame : Activity
    {
        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);

            // Any failure during setup is only logged, so the screen can come up with some views
            // left unfilled or unwired instead of crashing.
            try
            {
                RequestedOrientation = Android.Content.PM.ScreenOrientation.SensorPortrait;
                SetContentView(Resource.Layout.Frame);

                // AdjustNothing stops the window from resizing or panning when the soft keyboard
                // appears, so the drawer and panels keep their positions.
                Window.SetSoftInputMode(SoftInput.AdjustNothing);

                FindViewById<TextView>(Resource.Id.txtInfoContent).Text = Common.FrameInfoContent;
                FindViewById<TextView>(Resource.Id.txtIsiContent).Text = Common.FrameISIContent;

                TextView txtVersion = FindViewById<TextView>(Resource.Id.lblFrameVersion);
                txtVersion.Text = "Version " + Common.AppVersion;

                SlidingDrawer isislider = FindViewById<SlidingDrawer>(Resource.Id.drawerISI);
                // The drawer's own close event passes false because the drawer is already closing,
                // so only the buttons need updating.
                isislider.DrawerOpen += delegate { OpenISI(); };
                isislider.DrawerClose += delegate { CloseISI(false); };

                // Home is placed through PushFragment, so a failure there is logged by that method
                // and the button wiring below still runs.
                PushFragment(new Home());

                FindViewById<Button>(Resource.Id.btnISITapToClose).Click += btnTapToClose_Click;
                FindViewById<Button>(Resource.Id.btnInfoShowRight).Click += btnInfoShow_Click;
                FindViewById<Button>(Resource.Id.btnInfoCloseLeft).Click += btnInfoClose_Click;
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError ("Frame", "OnCreate", ex.Message);
            }
        }

        protected override void OnRestart ()
        {
            base.OnRestart ();
        }

        protected override void OnStop ()
        {
            // OnStop runs whenever the activity stops being visible, including when the app goes
            // to the background, so these sends can happen more than once per session.
            SendEvents ();
            base.OnStop ();
        }

        /// <summary>
        /// Not calling the base method means the back button does nothing on this screen.
        /// </summary>
        public override void OnBackPressed ()
        {
        }

        private void SendEvents () //if it makes it through this point - we consider that the user is done using the app
        {
            // Tracking items are posted first, then FrameworkModel sends the log file using this
            // activity as its context.
            Common.Tracker.PostTrackingItemsToOmniture ();
            FrameworkModel.SendLogFileToService (this);
        }

        private void OpenISI ()
        {
            try
            {
                // The info panel is hidden first so it never shows at the same time as the open
                // ISI.
                CloseInfo ();

                // The info show button stays hidden while the ISI is open, and CloseISI makes it
                // visible again.
                FindViewById<Button> (Resource.Id.btnInfoShowRight).Visibility = Android.Views.ViewStates.Invisible;
                Button buttoncontrol = FindViewById<Button> (Resource.Id.btnISITapToClose);
                ImageView scrollimage = FindViewById<ImageView> (Resource.Id.btnISIScrollDownImage);

                buttoncontrol.Visibility = Android.Views.ViewStates.Visible;
                scrollimage.Visibility = Android.Views.ViewStates.Invisible;

                //track
                Common.Tracker.AddPageItem (Common.DeviceName, "Misc", "ISI Open", "", Common.TrackerPageSelected, "");
                // The open is recorded both as a page item and as an event, each tagged with
                // whichever page TrackerPageSelected currently holds, such as "Privacy Policy"
                // after OpenInfo.
                Common.Tracker.AddEventItem(Common.DeviceName, "event16", "", "", "", "", Common.TrackerPageSelected, "");
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError ("Frame", "ISIOpened", ex.Message);
            }
        }

        private void CloseISI (bool closeslider)
        {
            try
            {
                // True when called from the tap-to-close button or from OpenInfo, which must shut
                // the drawer themselves; false from the drawer's own close event.
                if (closeslider)
                {
                    SlidingDrawer ISIDocking = FindViewById<SlidingDrawer>(Resource.Id.drawerISI);
                    ISIDocking.Close();
                }

                Button buttoncontrol = FindViewById<Button> (Resource.Id.btnISITapToClose);
                ImageView scrollimage = FindViewById<ImageView> (Resource.Id.btnISIScrollDownImage);

                buttoncontrol.Visibility = Android.Views.ViewStates.Invisible;
                scrollimage.Visibility = Android.Views.ViewStates.Visible;

                //info button
                FindViewById<Button> (Resource.Id.btnInfoShowRight).Visibility = Android.Views.ViewStates.Visible;
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError ("Frame", "CloseISI", ex.Message);
            }
        }

        private void OpenInfo ()
        {
            try
            {
                // Passing true makes the drawer shut, and not just its buttons, before the info
                // panel shows.
                CloseISI(true);

                ViewFlipper v = FindViewById<ViewFlipper> (Resource.Id.vfInfo);
                v.Visibility = Android.Views.ViewStates.Visible;
                // The flipper is made visible first so the flip transition runs on a shown view.
                AnimationFactory.FlipTransition (v, AnimationFactory.FlipDirection.LEFT_RIGHT);

                //track
                Common.TrackerPageSelected = "Privacy Policy";
                // TrackerPageSelected keeps "Privacy Policy" after this, so later ISI tracking
                // events are tagged with it until another screen changes it.
                Common.Tracker.AddPageItem(Common.DeviceName, "Misc", Common.TrackerPageSelected, "", "", "");
            } 
            catch (Exception ex)
            {
                ErrorHandling.LogError("Frame", "OpenInfo", ex.Message);
            }
        }

        private void CloseInfo ()
        {
            try
            {
                ViewFlipper v = FindViewById<ViewFlipper>(Resource.Id.vfInfo);
                // Closing only hides the flipper, with no reverse animation.
                v.Visibility = Android.Views.ViewStates.Invisible;
            } 
            catch (Exception ex)
            {
                ErrorHandling.LogError("Frame", "CloseInfo", ex.Message);
            }
        }

        /// <summary>
        /// Replaces whatever fragment is in contentFrame with frag, and no back stack entry is
        /// added, so earlier fragments cannot be brought back through the fragment back stack.
        /// </summary>
        public void PushFragment(Fragment frag)
        {
            try
            {
                using (var transaction = FragmentManager.BeginTransaction())
                {
                    transaction.Replace(Resource.Id.contentFrame, frag);
                    transaction.Commit();
                    // Commit only schedules the transaction, so this collection runs before the
                    // new fragment is attached.
                    GC.Collect();
                }
            } 
            catch (Exception ex)
            {
                ErrorHandling.LogError("Frame", "PushFragment", ex.Message);
            }
        }

        private void btnInfoShow_Click (object sender, EventArgs e)
        {
            OpenInfo ();
        }

        private void btnInfoClose_Click(object sender, EventArgs e)
        {
            CloseInfo ();
        }

        private void btnTapToClose_Click (object sender, EventArgs e)
        {
            CloseISI (true);
        }
    }
}
