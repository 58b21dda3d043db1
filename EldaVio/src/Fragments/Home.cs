/*
 * Serves as the main menu. Each time it is created, it sets four treatment flags in Common to
 * true, stores an empty ResultsTimestamp setting, and reports the home page. Four buttons push new
 * fragments through the Frame activity, while the find-a-doctor and about buttons call
 * FrameworkModel actions on this fragment instead. Each click writes Common.TrackerPageSelected
 * before passing it to the tracker.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using EldaVio.Activities;
using EldaVio.Framework;
using MobileFramework;
using MobileFramework.Controllers;
using System;

namespace EldaVio.Fragments
{
	public class Home : Fragment
	{		
		/// <summary>
		/// Static and shared by all Home instances; each OnCreateView replaces it.
		/// </summary>
		private static View FragmentView = null;
		
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);	
			
			// Runs before tracking. Because the home buttons shown push a new Home, each return
			// through them reruns these resets.
			Resets();
			
			Common.TrackerPageSelected = "Home Screen";
			Common.Tracker.AddPageItem(Common.DeviceName, "Home", Common.TrackerPageSelected, "", "", "");
		}
		
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			FragmentView = inflater.Inflate(Resource.Layout.HomeScreen, container, false);
			
			FragmentView.FindViewById<Button>(Resource.Id.btnVisualizeNow).Click += btnVisualizeNow_Click;
			FragmentView.FindViewById<Button>(Resource.Id.btnBeforeAfter).Click += btnBeforeAfter_Click;
			FragmentView.FindViewById<Button>(Resource.Id.btnAskYourDoctor).Click += btnAskYourDoctor_Click;
			FragmentView.FindViewById<Button>(Resource.Id.btnTreatmentTips).Click += btnTreatmentTips_Click;
			FragmentView.FindViewById<Button>(Resource.Id.btnFindADoctor).Click += btnFindADoctor_Click;
			FragmentView.FindViewById<Button>(Resource.Id.btnAboutSyronex).Click += btnAboutSyronex_Click;
			
			return FragmentView;
		}
		
		public override void OnDestroy()
		{
			base.OnDestroy();
			
			System.GC.Collect();
		}
		
		/// <summary>
		/// An exception from setting the flags or saving the setting is logged by message only and
		/// swallowed, so OnCreate still reaches its tracking call. Flags assigned before a failure
		/// stay set.
		/// </summary>
		private void Resets()
		{
			try
			{			
				Common.Treatment_SmileLines = true;
				Common.Treatment_VerticalLipLines = true;
				Common.Treatment_OralCommissures = true;
				Common.Treatment_MarionetteLines = true;
				// The key is kept and set to an empty string rather than removed.
				AppSettings.SaveSetting("ResultsTimestamp", "");
			}
			catch (Exception ex)
			{
				ErrorHandling.LogError("Home", "Resets", ex.Message);
			}
		}
		
		private void btnVisualizeNow_Click(object sender, System.EventArgs e)
		{
			((Frame)Activity).PushFragment(new VisualizerStart());
			
			Common.TrackerPageSelected = "Home Screen: Visualize Now Click";
			Common.Tracker.AddPageItem(Common.DeviceName, "Home", Common.TrackerPageSelected, "", "", "");
		}
		
		private void btnBeforeAfter_Click(object sender, System.EventArgs e)
		{
			((Frame)Activity).PushFragment(new BeforeAfterStart());
			
			Common.TrackerPageSelected = "Home Screen: Before After Click";
			Common.Tracker.AddPageItem(Common.DeviceName, "Home", Common.TrackerPageSelected, "", "", "");
		}	
		
		private void btnAskYourDoctor_Click(object sender, System.EventArgs e)
		{
			((Frame)Activity).PushFragment(new AskYourDoctorQuestions());
			
			Common.TrackerPageSelected = "Home Screen: Ask Your Doctor Click";
			Common.Tracker.AddPageItem(Common.DeviceName, "Home", Common.TrackerPageSelected, "", "", "");
		}
		
		private void btnTreatmentTips_Click(object sender, System.EventArgs e)
		{
			((Frame)Activity).PushFragment(new TreatmentTips());
			
			Common.TrackerPageSelected = "Home Screen: Treatment Tips Click";
			Common.Tracker.AddPageItem(Common.DeviceName, "Home", Common.TrackerPageSelected, "", "", "");
		}
		
		private void btnFindADoctor_Click(object sender, System.EventArgs e)
		{
			// The local action gets this fragment and the home URL data, then the shared Common
			// action gets the same data plus the device name, so both calls work from one input.
			FrameworkModel.LocalFindADoctorAction(this, Common.HomeFindADoctorURLData);
			Common.FindADoctorAction(Common.HomeFindADoctorURLData, Common.DeviceName);
			
			// Unlike the visualizer screens, this event carries no selections and no page name.
			Common.Tracker.AddEventItem(Common.DeviceName, "event10", "", "", "", "", "", "");
			
			Common.TrackerPageSelected = "Home Screen: Find A Doctor Click";
			// The new page name is passed twice, as the page and as the final argument.
			Common.Tracker.AddPageItem(Common.DeviceName, "Home", Common.TrackerPageSelected, "", "", Common.TrackerPageSelected);
		}
		
		private void btnAboutSyronex_Click(object sender, System.EventArgs e)
		{
			FrameworkModel.LocalAboutSyronexAction(this);
			
			Common.TrackerPageSelected = "Home Screen: About Syronex Click";
			Common.Tracker.AddPageItem(Common.DeviceName, "Home", Common.TrackerPageSelected, "", "", "");
		}
	}
}
