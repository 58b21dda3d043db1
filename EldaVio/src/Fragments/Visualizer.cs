/*
 * Holds the two final visualizer screens: the results screen and the email-sent screen. Both call
 * Common.ConstructTreatmentSelections in OnCreate before reporting a page with
 * Common.Tracker.TrackingTreatmentSelections, and they pass that same value with later clicks.
 * Navigation, including Back, pushes new fragment instances on the Frame activity. The
 * find-a-doctor click and the FrameworkModel action clicks first log an event carrying the
 * previous page name, then overwrite TrackerPageSelected and log the new page.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using EldaVio.Activities;
using EldaVio.Framework;
using MobileFramework;

namespace EldaVio.Fragments
{
	public class VisualizerComplete : Fragment
	{		
		/// <summary>
		/// Static and shared by all instances of this class; each OnCreateView replaces it.
		/// </summary>
		private static View FragmentView = null;
		
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);			
			
			// Must run ahead of the tracking call below, which reads
			// Common.Tracker.TrackingTreatmentSelections.
			Common.ConstructTreatmentSelections();
				
			Common.TrackerPageSelected = "Visualizer: Visualizer Complete : Home";
			Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, Common.Tracker.TrackingTreatmentSelections, "", "");			
		}
		
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			FragmentView = inflater.Inflate(Resource.Layout.VisualizerComplete, container, false);

			FragmentView.FindViewById<Button>(Resource.Id.btnHome).Click += btnHome_Click;
			FragmentView.FindViewById<Button>(Resource.Id.btnBack).Click += btnBack_Click;
			FragmentView.FindViewById<Button>(Resource.Id.btnEmailResults).Click += btnEmailResults_Click;
			FragmentView.FindViewById<Button>(Resource.Id.btnFindADoctor).Click += btnFindADoctor_Click;
			FragmentView.FindViewById<Button>(Resource.Id.btnBrilliantDistinctions).Click += btnBrilliantDistinctions_Click;
			
			return FragmentView;
		}
		
		public override void OnDestroy()
		{
			base.OnDestroy();
			
			System.GC.Collect();
		}
		
		private void btnHome_Click(object sender, System.EventArgs e)
		{
			((Frame)Activity).PushFragment(new Home());
		}
		
		/// <summary>
		/// Back is a forward push of a new VisualizerTreatment instance, not a return to an earlier
		/// one.
		/// </summary>
		private void btnBack_Click(object sender, System.EventArgs e)
		{
			((Frame)Activity).PushFragment(new VisualizerTreatment());
		}
		
		/// <summary>
		/// Unlike Home and Back, this click is tracked, but it passes an empty selections argument.
		/// </summary>
		private void btnEmailResults_Click(object sender, System.EventArgs e)
		{
			((Frame)Activity).PushFragment(new VisualizerEmailResults());

			Common.TrackerPageSelected = "Visualizer: Visualizer Complete : Email Results Click";
			Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, "", "", "");
		}

		private void btnFindADoctor_Click(object sender, System.EventArgs e)
		{
			// Both actions receive the visualizer URL data, not the home data used on the Home
			// screen.
			FrameworkModel.LocalFindADoctorAction(this, Common.VisualizerFindADoctorURLData);
			Common.FindADoctorAction(Common.VisualizerFindADoctorURLData, Common.DeviceName);

			// TrackerPageSelected is read here before it is reassigned, so the event carries the
			// prior page name. On a first click, that is the name set in OnCreate.
			Common.Tracker.AddEventItem(Common.DeviceName, "event10", "", "", "", Common.Tracker.TrackingTreatmentSelections, "", Common.TrackerPageSelected);

			Common.TrackerPageSelected = "Visualizer: Visualizer Complete : Find a Doctor Click";
			// Reuses the selections value built in OnCreate; it is not rebuilt for each click.
			Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, Common.Tracker.TrackingTreatmentSelections, "", Common.TrackerPageSelected);
		}

		private void btnBrilliantDistinctions_Click(object sender, System.EventArgs e)
		{
			// Follows the same order as find-a-doctor: the action, then an event with the prior
			// page name, then the new page item.
			FrameworkModel.LocalBrilliantDistinctionsAction(this);
			
			Common.Tracker.AddEventItem(Common.DeviceName, "event18", "", "", "", Common.Tracker.TrackingTreatmentSelections, "", Common.TrackerPageSelected);
			
			Common.TrackerPageSelected = "Visualizer: Visualizer Complete : BD Click";
			Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, Common.Tracker.TrackingTreatmentSelections, "", Common.TrackerPageSelected);
		}
	}
	
	public class VisualizerEmailConfirmed : Fragment
	{		
		private static View FragmentView = null;
		
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);	
			
			// Rebuilt on this screen as well, before its own page item reads the value.
			Common.ConstructTreatmentSelections();
				
			Common.TrackerPageSelected = "Visualizer: Email Sent : Home";
			Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, Common.Tracker.TrackingTreatmentSelections, "", "");			
		}
		
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			FragmentView = inflater.Inflate(Resource.Layout.VisualizerEmailConfirmed, container, false);
			
			FragmentView.FindViewById<Button>(Resource.Id.btnHome).Click += btnHome_Click;
			FragmentView.FindViewById<Button>(Resource.Id.btnBack).Click += btnBack_Click;
			FragmentView.FindViewById<Button>(Resource.Id.btnSendAnotherEmail).Click += btnSendAnotherEmail_Click;
			FragmentView.FindViewById<Button>(Resource.Id.btnFindADoctor).Click += btnFindADoctor_Click;
			FragmentView.FindViewById<Button>(Resource.Id.btnAboutSyronex).Click += btnAboutSyronex_Click;
			FragmentView.FindViewById<Button>(Resource.Id.btnBrilliantDistinctions).Click += btnBrilliantDistinctions_Click;
			
			return FragmentView;
		}
		
		public override void OnDestroy()
		{
			base.OnDestroy();
			
			System.GC.Collect();
		}
		
		private void btnHome_Click(object sender, System.EventArgs e)
		{
			((Frame)Activity).PushFragment(new Home());
		}
		
		/// <summary>
		/// Back and send-another both push a new VisualizerEmailResults, but only send-another is
		/// tracked.
		/// </summary>
		private void btnBack_Click(object sender, System.EventArgs e)
		{
			((Frame)Activity).PushFragment(new VisualizerEmailResults());
		}

		private void btnSendAnotherEmail_Click(object sender, System.EventArgs e)
		{
			((Frame)Activity).PushFragment(new VisualizerEmailResults());

			Common.TrackerPageSelected = "Visualizer: Email Sent : Send Another Click";
			Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, Common.Tracker.TrackingTreatmentSelections, "", "");
		}
		
		private void btnFindADoctor_Click(object sender, System.EventArgs e)
		{
			FrameworkModel.LocalFindADoctorAction(this, Common.VisualizerFindADoctorURLData);
			Common.FindADoctorAction(Common.VisualizerFindADoctorURLData, Common.DeviceName);
			
			// Carries the page name from before this click, as in VisualizerComplete.
			Common.Tracker.AddEventItem(Common.DeviceName, "event10", "", "", "", Common.Tracker.TrackingTreatmentSelections, "", Common.TrackerPageSelected);

			Common.TrackerPageSelected = "Visualizer: Email Sent : Find a Doctor Click";
			Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, Common.Tracker.TrackingTreatmentSelections, "", Common.TrackerPageSelected);
		}
		
		private void btnAboutSyronex_Click(object sender, System.EventArgs e)
		{
			FrameworkModel.LocalAboutSyronexAction(this);
			
			Common.TrackerPageSelected = "Visualizer: Email Sent : About Syronex Click";
			// Passes the selections but leaves the final argument empty, unlike the find-a-doctor
			// and action clicks on this screen.
			Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, Common.Tracker.TrackingTreatmentSelections, "", "");
		}
		
		private void btnBrilliantDistinctions_Click(object sender, System.EventArgs e)
		{
			FrameworkModel.LocalBrilliantDistinctionsAction(this);
	
			Common.Tracker.AddEventItem(Common.DeviceName, "event18", "", "", "", Common.Tracker.TrackingTreatmentSelections, "", Common.TrackerPageSelected);

			Common.TrackerPageSelected = "Visualizer: Email Sent : BD Click";
			Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, Common.Tracker.TrackingTreatmentSelections, "", Common.TrackerPageSelected);
		}
	}
}
