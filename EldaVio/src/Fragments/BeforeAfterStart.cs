/*
 * Shows the before/after library menu. Each of the six band buttons writes a fixed before image,
 * after image and message key into the static FrameworkModel fields, clears
 * EventTracking_Captured, pushes a new BeforeAfterSlider through the hosting Frame activity, and
 * then records a page item. The home button pushes a new Home without any tracking. Tracking works
 * by writing Common.TrackerPageSelected and then passing that shared field to
 * Common.Tracker.AddPageItem, so the field names the page last reported.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using MobileFramework;

namespace EldaVio.Fragments
{
	public class BeforeAfterStart : Fragment
	{
		/// <summary>
		/// Static, so all instances of this class share one slot, and each OnCreateView overwrites
		/// it with the newest inflated view.
		/// </summary>
		private static View FragmentView = null;
		
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);	
			
			// Reported once each time the fragment is created, not each time its view is created,
			// so a view rebuilt on its own reports nothing.
			Common.TrackerPageSelected = "Before After Library: Home";
			Common.Tracker.AddPageItem(Common.DeviceName, "Before After", Common.TrackerPageSelected, "", "", "");
		}
		
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// attachToRoot is false because the fragment manager adds the returned view to the
			// container itself.
			FragmentView = inflater.Inflate(Resource.Layout.BeforeAfterStarted, container, false);
			
			// Handlers are attached to the freshly inflated buttons, so each new view gets its own
			// subscriptions.
			FragmentView.FindViewById<Button>(Resource.Id.btnHome).Click += btnHome_Click;
			FragmentView.FindViewById<Button>(Resource.Id.btnBand1).Click += btnBand1_Click;
			FragmentView.FindViewById<Button>(Resource.Id.btnBand2).Click += btnBand2_Click;
			FragmentView.FindViewById<Button>(Resource.Id.btnBand3).Click += btnBand3_Click;
			FragmentView.FindViewById<Button>(Resource.Id.btnBand4).Click += btnBand4_Click;
			FragmentView.FindViewById<Button>(Resource.Id.btnBand5).Click += btnBand5_Click;
			FragmentView.FindViewById<Button>(Resource.Id.btnBand6).Click += btnBand6_Click;
			
			return FragmentView;
		}
		
		public override void OnDestroy()
		{
			base.OnDestroy();
			
			System.GC.Collect();
		}
		
		/// <summary>
		/// Home is reached by pushing a new instance, which reruns Home's OnCreate and its resets.
		/// </summary>
		private void btnHome_Click(object sender, System.EventArgs e)
		{
			((EldaVio.Activities.Frame)Activity).PushFragment(new Home());	
		}
		
		private void btnBand1_Click(object sender, System.EventArgs e)
		{
			// All six band handlers share this shape and differ only in file names, message key
			// and page name. The model fields are written before the push, so they already hold
			// this band's values when the new slider is constructed.
			Framework.FrameworkModel.BandBeforeImage = "before_mara.jpg";
			Framework.FrameworkModel.BandAfterImage = "after_mara.jpg";
			Framework.FrameworkModel.BandMessage = "mara";
			// Cleared on every band choice, so a true value left by an earlier visit does not
			// carry over to the next slider.
			Framework.FrameworkModel.EventTracking_Captured = false;
			((EldaVio.Activities.Frame)Activity).PushFragment(new BeforeAfterSlider());
			
			// Tracking comes after the push, so TrackerPageSelected changes only once the slider
			// has been requested.
			Common.TrackerPageSelected = "Before After Library: Mara Page";
			Common.Tracker.AddPageItem(Common.DeviceName, "Before After", Common.TrackerPageSelected, "", "", "");
		}

		private void btnBand2_Click(object sender, System.EventArgs e)
		{
			Framework.FrameworkModel.BandBeforeImage = "before_nora.jpg";
			Framework.FrameworkModel.BandAfterImage = "after_nora.jpg";
			Framework.FrameworkModel.BandMessage = "nora";
			Framework.FrameworkModel.EventTracking_Captured = false;
			((EldaVio.Activities.Frame)Activity).PushFragment(new BeforeAfterSlider());
			
			Common.TrackerPageSelected = "Before After Library: Nora Page";
			Common.Tracker.AddPageItem(Common.DeviceName, "Before After", Common.TrackerPageSelected, "", "", "");
		}

		private void btnBand3_Click(object sender, System.EventArgs e)
		{
			Framework.FrameworkModel.BandBeforeImage = "before_tessa.jpg";
			Framework.FrameworkModel.BandAfterImage = "after_tessa.jpg";
			Framework.FrameworkModel.BandMessage = "tessa";
			Framework.FrameworkModel.EventTracking_Captured = false;
			((EldaVio.Activities.Frame)Activity).PushFragment(new BeforeAfterSlider());

			Common.TrackerPageSelected = "Before After Library: Tessa Page";
			Common.Tracker.AddPageItem(Common.DeviceName, "Before After", Common.TrackerPageSelected, "", "", "");
		}

		private void btnBand4_Click(object sender, System.EventArgs e)
		{
			Framework.FrameworkModel.BandBeforeImage = "before_greta.jpg";
			Framework.FrameworkModel.BandAfterImage = "after_greta.jpg";
			Framework.FrameworkModel.BandMessage = "greta";
			Framework.FrameworkModel.EventTracking_Captured = false;
			((EldaVio.Activities.Frame)Activity).PushFragment(new BeforeAfterSlider());

			Common.TrackerPageSelected = "Before After Library: Greta Page";
			Common.Tracker.AddPageItem(Common.DeviceName, "Before After", Common.TrackerPageSelected, "", "", "");
		}

		private void btnBand5_Click(object sender, System.EventArgs e)
		{
			Framework.FrameworkModel.BandBeforeImage = "before_wendy.jpg";
			Framework.FrameworkModel.BandAfterImage = "after_wendy.jpg";
			Framework.FrameworkModel.BandMessage = "wendy";
			Framework.FrameworkModel.EventTracking_Captured = false;
			((EldaVio.Activities.Frame)Activity).PushFragment(new BeforeAfterSlider());
			
			Common.TrackerPageSelected = "Before After Library: Wendy Page";
			Common.Tracker.AddPageItem(Common.DeviceName, "Before After", Common.TrackerPageSelected, "", "", "");
		}

		private void btnBand6_Click(object sender, System.EventArgs e)
		{
			Framework.FrameworkModel.BandBeforeImage = "before_ilse.jpg";
			Framework.FrameworkModel.BandAfterImage = "after_ilse.jpg";
			Framework.FrameworkModel.BandMessage = "ilse";
			Framework.FrameworkModel.EventTracking_Captured = false;
			((EldaVio.Activities.Frame)Activity).PushFragment(new BeforeAfterSlider());
			
			Common.TrackerPageSelected = "Before After Library: Ilse Page";
			Common.Tracker.AddPageItem(Common.DeviceName, "Before After", Common.TrackerPageSelected, "", "", "");
		}
	}
}
