/*
 * Steps through five treatment tips with left and right buttons. Each arrow asks
 * TreatmentTipsExtension.TipSetup to move by -1 or +1. ToggleTip then reads the resulting TipNo
 * and TipText, hides all five tip panels, shows the matching one, fills the paragraph and reports
 * the page. Neither OnCreate nor OnCreateView calls ToggleTip, so nothing is switched or tracked
 * here until the first arrow press.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using EldaVio.Activities;
using MobileFramework;
using MobileFramework.Controllers;
using System;

namespace EldaVio.Fragments
{
	public class TreatmentTips : Fragment
	{		
		/// <summary>
		/// Read by ToggleTip. Because it is static, it points at the view most recently inflated by
		/// any instance.
		/// </summary>
		private static View FragmentView = null;
		
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);	
		}
		
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			FragmentView = inflater.Inflate(Resource.Layout.TreatmentTips, container, false);
			
			FragmentView.FindViewById<Button>(Resource.Id.btnHome).Click += btnHome_Click;
			FragmentView.FindViewById<Button>(Resource.Id.btnLeft).Click += btnLeft_Click;
			FragmentView.FindViewById<Button>(Resource.Id.btnRight).Click += btnRight_Click;
			
			return FragmentView;
		}
		
		public override void OnDestroy()
		{
			base.OnDestroy();
			
			System.GC.Collect();
		}

		/// <summary>
		/// The step must come before the redraw so ToggleTip sees the updated TipNo and TipText.
		/// </summary>
		public void TipLeft()
		{
			TreatmentTipsExtension.TipSetup(-1);
			ToggleTip();
		}
		
		public void TipRight()
		{
			TreatmentTipsExtension.TipSetup(1);
			ToggleTip();
		}
		
		/// <summary>
		/// If FragmentView is still null or a panel is not found, the resulting exception is caught
		/// and logged by message, and the remaining steps are skipped.
		/// </summary>
		public void ToggleTip()
		{
			try
			{
				RelativeLayout Q1 = FragmentView.FindViewById<RelativeLayout>(Resource.Id.ttQ1);
				RelativeLayout Q2 = FragmentView.FindViewById<RelativeLayout>(Resource.Id.ttQ2);
				RelativeLayout Q3 = FragmentView.FindViewById<RelativeLayout>(Resource.Id.ttQ3);
				RelativeLayout Q4 = FragmentView.FindViewById<RelativeLayout>(Resource.Id.ttQ4);
				RelativeLayout Q5 = FragmentView.FindViewById<RelativeLayout>(Resource.Id.ttQ5);
				TextView txtText = FragmentView.FindViewById<TextView>(Resource.Id.txtTipsParagraph);

				// All panels are hidden first so that at most one is visible afterwards, whichever
				// was shown before.
				Q1.Visibility = ViewStates.Invisible;
				Q2.Visibility = ViewStates.Invisible;
				Q3.Visibility = ViewStates.Invisible;
				Q4.Visibility = ViewStates.Invisible;
				Q5.Visibility = ViewStates.Invisible;
				
				// Only values 1 to 5 are handled. Any other TipNo leaves all five panels hidden,
				// keeps the old paragraph text and reports nothing.
				switch (TreatmentTipsExtension.TipNo)
				{
					case 1:
						Q1.Visibility = ViewStates.Visible;
						txtText.Text = TreatmentTipsExtension.TipText;
						
						Common.TrackerPageSelected = "Treatment Tips: Q1";
						Common.Tracker.AddPageItem(Common.DeviceName, "Treatment Tips", Common.TrackerPageSelected, "", "", "");
						break;
					case 2:
						Q2.Visibility = ViewStates.Visible;
						txtText.Text = TreatmentTipsExtension.TipText;
						
						Common.TrackerPageSelected = "Treatment Tips: Q2";
						Common.Tracker.AddPageItem(Common.DeviceName, "Treatment Tips", Common.TrackerPageSelected, "", "", "");
						break;
					case 3:
						Q3.Visibility = ViewStates.Visible;
						txtText.Text = TreatmentTipsExtension.TipText;
						
						Common.TrackerPageSelected = "Treatment Tips: Q3";
						Common.Tracker.AddPageItem(Common.DeviceName, "Treatment Tips", Common.TrackerPageSelected, "", "", "");
						break;
					case 4:
						Q4.Visibility = ViewStates.Visible;
						txtText.Text = TreatmentTipsExtension.TipText;
						
						Common.TrackerPageSelected = "Treatment Tips: Q4";
						Common.Tracker.AddPageItem(Common.DeviceName, "Treatment Tips", Common.TrackerPageSelected, "", "", "");
						break;
					case 5:
						Q5.Visibility = ViewStates.Visible;
						txtText.Text = TreatmentTipsExtension.TipText;
						
						Common.TrackerPageSelected = "Treatment Tips: Q5";
						Common.Tracker.AddPageItem(Common.DeviceName, "Treatment Tips", Common.TrackerPageSelected, "", "", "");
					
						// Only the fifth tip sends this extra event, and it comes after that tip's
						// page item.
						Common.Tracker.AddEventItem(Common.DeviceName, "event15", "", "", "", "", "", "");
						break;
				}
			}
			catch (Exception ex)
			{
				ErrorHandling.LogError("TreatmentTips", "ToggleTip", ex.Message);
			}
		}
	
		/// <summary>
		/// Pushes a new Home, which reruns Home's resets in its OnCreate.
		/// </summary>
		private void btnHome_Click(object sender, System.EventArgs e)
		{
			((Frame)Activity).PushFragment(new Home());	
		}

		private void btnLeft_Click(object sender, System.EventArgs e)
		{
			TipLeft();
		}

		private void btnRight_Click(object sender, System.EventArgs e)
		{	
			TipRight();
		}
	}
}
