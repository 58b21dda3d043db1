/*
 * Shows a pair of before and after photos for the band chosen in FrameworkModel, with a touch
 * handler on the image container for sliding between them. OnCreateView inflates the layout into
 * the static FragmentView, then InitImageAndSlider marks the selected band's label and loads the
 * two images from the app's assets before the touch listener is attached. Sizes come from
 * FrameworkModel.ScreenWidth: each photo spans the full width and each of the two button frames
 * half of it. Failures while loading are logged and not rethrown, so the screen still appears with
 * whatever was already set.
 */
#region Using Statements
using System;

using Android.App;
using Android.OS;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using MobileFramework;
using EldaVio.Activities;
using EldaVio.Framework;
#endregion

namespace EldaVio.Fragments
{
    public class BeforeAfterSlider : Fragment 
    {
        #region Variable Declarations
        /// <summary>
        /// Static, so every instance shares it and each OnCreateView replaces it.
        /// </summary>
        static View FragmentView;
        #endregion
        //-------------------------------------------------------------------------------------------------------------
        #region General Procedures
        public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater,
            ViewGroup container,
            Bundle savedInstanceState)
        {
            FragmentView = inflater.Inflate(Resource.Layout.BeforeAfterSlider, container, false);
			// Must run after FragmentView is assigned, since InitImageAndSlider and the methods it
			// calls read every view through that field.
			InitImageAndSlider();
			
			FragmentView.FindViewById<Button>(Resource.Id.btnHome).Click += btnHome_Click;
			FragmentView.FindViewById<Button>(Resource.Id.btnBack).Click += btnBack_Click;
			ViewGroup mContainerView = FragmentView.FindViewById<RelativeLayout>(Resource.Id.imagescontainer);
			ViewGroup mBeforeView = FragmentView.FindViewById<FrameLayout>(Resource.Id.beforebutton);
			ViewGroup mAfterView = FragmentView.FindViewById<FrameLayout>(Resource.Id.afterbutton);
			// The touch handler receives the container, both button frames, both photo layouts,
			// the application context and the key "beforeafter"; it is created after
			// LoadSelectedImages has set the widths.
			mContainerView.SetOnTouchListener(new ImageSliderHandler(mContainerView, mBeforeView, mAfterView,
				FragmentView.FindViewById<RelativeLayout>(Resource.Id.photobefore),
				FragmentView.FindViewById<RelativeLayout>(Resource.Id.photoafter), Activity.ApplicationContext, "beforeafter"));

			return FragmentView;
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			GC.Collect();
		}
        #endregion

        #region Event Handlers
        private void btnHome_Click(object sender, EventArgs e)
        {
			((Frame)Activity).PushFragment(new Home());
        }
        private void btnBack_Click(object sender, EventArgs e)
        {
			((Frame)Activity).PushFragment(new BeforeAfterStart());
        }
        #endregion
        //-------------------------------------------------------------------------------------------------------------
        #region Public Procedures
		public void InitImageAndSlider()
		{
			try
			{
				// The label is set before the images load, and each of the two methods has its own
				// catch, so a failure in one does not stop the other.
				SetSelectedPhotoBar();
				LoadSelectedImages();
			}
			catch (Exception e)
			{
				ErrorHandling.LogError("BeforeAfterSlider", "InitImageAndSlider", e.Message);
			}
		}
		private void SetSelectedPhotoBar()
		{
			try
			{
				// All seven labels are hidden first so only the one matched below is shown; a key
				// with no case leaves all seven hidden.
				FragmentView.FindViewById<TextView>(Resource.Id.lblUltra).Visibility = ViewStates.Invisible;
				FragmentView.FindViewById<TextView>(Resource.Id.lblEtirsa).Visibility = ViewStates.Invisible;
				FragmentView.FindViewById<TextView>(Resource.Id.lblLisa).Visibility = ViewStates.Invisible;
				FragmentView.FindViewById<TextView>(Resource.Id.lblJill).Visibility = ViewStates.Invisible;
				FragmentView.FindViewById<TextView>(Resource.Id.lblAbbey).Visibility = ViewStates.Invisible;
				FragmentView.FindViewById<TextView>(Resource.Id.lblLaura).Visibility = ViewStates.Invisible;
				FragmentView.FindViewById<TextView>(Resource.Id.lblLizette).Visibility = ViewStates.Invisible;

				// Matching is by exact string, so a value differing in case or spacing matches no
				// case, and a null BandMessage also falls through without throwing.
				switch (FrameworkModel.BandMessage)
				{
					case "ultra":
						FragmentView.FindViewById<TextView>(Resource.Id.lblUltra).Visibility = ViewStates.Visible;
						break;
					// Each band's key shows the label of its patient.
					case "mara":
						FragmentView.FindViewById<TextView>(Resource.Id.lblEtirsa).Visibility = ViewStates.Visible;
						break;
					case "nora":
						FragmentView.FindViewById<TextView>(Resource.Id.lblLisa).Visibility = ViewStates.Visible;
						break;
					case "tessa":
						FragmentView.FindViewById<TextView>(Resource.Id.lblJill).Visibility = ViewStates.Visible;
						break;
					case "greta":
						FragmentView.FindViewById<TextView>(Resource.Id.lblAbbey).Visibility = ViewStates.Visible;
						break;
					case "wendy":
						FragmentView.FindViewById<TextView>(Resource.Id.lblLaura).Visibility = ViewStates.Visible;
						break;
					case "ilse":
						FragmentView.FindViewById<TextView>(Resource.Id.lblLizette).Visibility = ViewStates.Visible;
						break;
				}
			}
			catch (Exception e)
			{
				ErrorHandling.LogError("BeforeAfterSlider", "SetSelectedPhotoBar", e.Message);
			}
		}
		public void LoadSelectedImages()
		{
			try
			{
				// The null check on BandBeforeImage gates both loads; both values are asset paths
				// opened for streaming, and both streams are closed when the using block ends.
				// Without a before image the photo layouts keep their layout backgrounds but are
				// still resized below.
				if (FrameworkModel.BandBeforeImage != null)
				{
					using (System.IO.Stream before = Activity.Assets.Open(FrameworkModel.BandBeforeImage, Android.Content.Res.Access.Streaming), after = Activity.Assets.Open(FrameworkModel.BandAfterImage, Android.Content.Res.Access.Streaming))
					{
						// Drawable.CreateFromStream reads each stream fully here, before the using
						// block disposes it.
						FragmentView.FindViewById<RelativeLayout>(Resource.Id.photobefore).SetBackgroundDrawable(Drawable.CreateFromStream(before, null));
						FragmentView.FindViewById<RelativeLayout>(Resource.Id.photoafter).SetBackgroundDrawable(Drawable.CreateFromStream(after, null));
					}
				}
				ViewGroup mContainerView = FragmentView.FindViewById<RelativeLayout>(Resource.Id.imagescontainer);
				// The cast requires the container's layout parameters to be FrameLayout ones; all
				// four margins are cleared and the parameters written back so the change applies.
				FrameLayout.LayoutParams mlpCont = (FrameLayout.LayoutParams)mContainerView.LayoutParameters;
				mlpCont.SetMargins(0, 0, 0, 0);
				mContainerView.LayoutParameters = mlpCont;
				// Example: with ScreenWidth 1080 each button frame becomes 540 wide and each photo
				// 1080; integer division drops the remainder, so a width of 1081 still gives 540.
				FragmentView.FindViewById<FrameLayout>(Resource.Id.beforebutton).LayoutParameters.Width = FrameworkModel.ScreenWidth / 2;
				FragmentView.FindViewById<FrameLayout>(Resource.Id.afterbutton).LayoutParameters.Width = FrameworkModel.ScreenWidth / 2;
				FragmentView.FindViewById<RelativeLayout>(Resource.Id.photobefore).LayoutParameters.Width = FrameworkModel.ScreenWidth;
				FragmentView.FindViewById<RelativeLayout>(Resource.Id.photoafter).LayoutParameters.Width = FrameworkModel.ScreenWidth;
			}
			catch (Exception e)
			{
				ErrorHandling.LogError("BeforeAfterSlider", "LoadSelectedImages", e.Message);
			}
		}
        #endregion
        //-------------------------------------------------------------------------------------------------------------
        #region Private Procedures
        #endregion
    }
}
