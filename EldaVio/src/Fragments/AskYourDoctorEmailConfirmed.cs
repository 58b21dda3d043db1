/*
 * Shows the screen that follows a successful send, and turns each of its six buttons into either a
 * switch to another fragment through the hosting Frame activity or a call into FrameworkModel and
 * Common helpers. OnCreate records a page view with the shared Common.Tracker before any view
 * exists. OnCreateView then inflates the layout into the static FragmentView and wires the click
 * handlers. Each handler that logs sets Common.TrackerPageSelected first and passes that same
 * value to AddPageItem, so the field and the report agree.
 */
#region Using Statements
using System;

using Android.App;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using MobileFramework;
using EldaVio.Activities;
using EldaVio.Framework;
#endregion

namespace EldaVio.Fragments
{
    public class AskYourDoctorEmailConfirmed : Fragment 
    {
        #region Variable Declarations
        /// <summary>
        /// Static, so it is shared by every instance of this fragment and replaced on each
        /// OnCreateView.
        /// </summary>
        static View FragmentView;
        #endregion
        //-------------------------------------------------------------------------------------------------------------
        #region General Procedures
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Common.TrackerPageSelected = "Ask Your Doctor: Email Sent Home";
            Common.Tracker.AddPageItem(Common.DeviceName, "Ask Your Doc", Common.TrackerPageSelected, "", "", "");
        }

        public override View OnCreateView(LayoutInflater inflater,
            ViewGroup container,
            Bundle savedInstanceState)
        {
            // attachToRoot is false because the view is returned to the framework, which adds it
            // to container itself.
            FragmentView = inflater.Inflate(Resource.Layout.AskYourDoctorEmailConfirmed, container, false);

            // Set OnClick Events
            FragmentView.FindViewById<Button>(Resource.Id.btnHome).Click += btnHome_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnBack).Click += btnBack_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnSendAnotherEmail).Click += btnSendAnotherEmail_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnVisualize).Click += btnVisualize_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnFindADoctor).Click += btnFindADoctor_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnAboutSyronex).Click += btnAboutSyronex_Click;

            return FragmentView;
        }

		public override void OnDestroy()
		{
			base.OnDestroy();
			// Forces a garbage collection once the fragment is destroyed; anything still reachable
			// through the static FragmentView is not freed by it.
			GC.Collect();
		}
        #endregion

        #region Event Handlers
		/// <summary>
		/// The navigation handlers cast Activity to Frame, so this fragment must be hosted by a
		/// Frame activity or a click throws InvalidCastException.
		/// </summary>
		private void btnHome_Click(object sender, EventArgs e)
		{
			((Frame)Activity).PushFragment(new Home());
		}
		private void btnBack_Click(object sender, EventArgs e)
		{
			((Frame)Activity).PushFragment(new AskYourDoctorEmailResults());
		}
		/// <summary>
		/// The entry screen is pushed before the page item is logged, so the name recorded
		/// describes the click, not the screen now shown.
		/// </summary>
		private void btnSendAnotherEmail_Click(object sender, EventArgs e)
		{
			((Frame)Activity).PushFragment(new AskYourDoctorEmailResults());
			Common.TrackerPageSelected = "Ask Your Doctor: Email Sent : Send Another Email";
			Common.Tracker.AddPageItem(Common.DeviceName, "Ask Your Doc", Common.TrackerPageSelected, "", "", "");
		}
		private void btnVisualize_Click(object sender, EventArgs e)
		{
			((Frame)Activity).PushFragment(new VisualizerStart());
			Common.TrackerPageSelected = "Ask Your Doctor: Email Sent : Visualize";
			Common.Tracker.AddPageItem(Common.DeviceName, "Ask Your Doc", Common.TrackerPageSelected, "", "", "");
		}
		private void btnFindADoctor_Click(object sender, EventArgs e)
		{
			// One click runs two actions, the FrameworkModel one with this fragment and the Common
			// one with the device name, then logs an event and a page item; only here is the page
			// name also passed as the last AddPageItem argument, which the other handlers leave
			// empty.
			FrameworkModel.LocalFindADoctorAction(this, Common.AskDoctorFindADoctorURLData);
			Common.FindADoctorAction(Common.AskDoctorFindADoctorURLData, Common.DeviceName);
			Common.Tracker.AddEventItem(Common.DeviceName, "event10", "", "", "", "", "", "");
			Common.TrackerPageSelected = "Ask Your Doctor: Email Sent : Find a Doctor";
			Common.Tracker.AddPageItem(Common.DeviceName, "Ask Your Doc", Common.TrackerPageSelected, "", "", Common.TrackerPageSelected);
		}
		private void btnAboutSyronex_Click(object sender, EventArgs e)
		{
			// Unlike the navigation buttons, this passes the fragment itself to FrameworkModel
			// instead of pushing a new screen.
			FrameworkModel.LocalAboutSyronexAction(this);
			Common.TrackerPageSelected = "Ask Your Doctor: Email Sent : About Syronex";
			Common.Tracker.AddPageItem(Common.DeviceName, "Ask Your Doc", Common.TrackerPageSelected, "", "", "");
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
