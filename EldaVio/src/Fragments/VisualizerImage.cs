/*
 * Shows the chosen before-photo in a gesture view, offers a help overlay with an animation, and on
 * "visualize now" renders the view as it is currently positioned and scaled into a new
 * screen-sized image. The photo arrives as bytes in FrameworkModel.VisualizerBeforePhoto, together
 * with the FrameworkModel.LoadSelectedPhoto flag. InitActivity runs from both OnCreateView and
 * OnResume; it closes help and rebuilds the gesture view only while that flag is set.
 * CaptureImageAndSend writes the rendering back into VisualizerBeforePhoto and then pushes
 * VisualizerProgress.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Android.Graphics.Drawables;
using Framework;
using MobileFramework;
using EldaVio.Activities;
using EldaVio.Framework;
using EldaVio.Helpers;

namespace EldaVio.Fragments
{
    public class VisualizerImage : Fragment
    {
        /// <summary>
        /// Static, so all instances of this fragment share it; it holds the view inflated most
        /// recently, and every helper finds its controls through it.
        /// </summary>
        private static View FragmentView;
		/// <summary>
		/// The gesture view currently inside vwFlipper. It stays null until LoadSelectedPhoto
		/// builds one, and CaptureImageAndSend draws it and recycles its bitmap.
		/// </summary>
		private global::Framework.GestureView vwChosenPhoto;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Common.ConstructTreatmentSelections();

            Common.TrackerPageSelected = "Visualizer: Visualize Now : Home";
            Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, Common.Tracker.TrackingTreatmentSelections, "", "");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            FragmentView = inflater.Inflate(Resource.Layout.VisualizerImage, container, false);

            InitActivity();
            
            FragmentView.FindViewById<Button>(Resource.Id.btnHome).Click += btnHome_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnBack).Click += btnBack_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnHelp).Click += btnHelp_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnCloseHelp).Click += btnCloseHelp_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnReset).Click += btnReset_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnVisualizeNow).Click += btnVisualizeNow_Click;
			// An empty click handler makes the help overlay clickable, so taps on it are consumed
			// and do not reach the controls beneath.
			FragmentView.FindViewById<RelativeLayout>(Resource.Id.vwHelp).Click += delegate {};

            return FragmentView;
        }

        public override void OnResume()
        {
            base.OnResume();
            // On first display InitActivity runs twice, once from OnCreateView and once here. The
            // first call builds the gesture view and clears the flag, so this second call only
            // closes help again.
            InitActivity();  //In the event the app is backgrounded
            
            Common.ConstructTreatmentSelections();

            Common.TrackerPageSelected = "Visualizer: Visualize Now : Home";
            Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, Common.Tracker.TrackingTreatmentSelections, "", "");
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            System.GC.Collect();
        }

        #region Private Methods

        /// <summary>
        /// Puts the screen back in its starting state: help closed, its animation stopped, and the
        /// photo rebuilt when the flag is set.
        /// </summary>
        private void InitActivity()
        {
            CloseHelp();
            LoadSelectedPhoto();
        }

        /// <summary>
        /// Does nothing unless the LoadSelectedPhoto flag is set, and clears the flag afterwards so
        /// the view is not rebuilt on every resume.
        /// </summary>
        public void LoadSelectedPhoto()
        {
            try
            {
                // The flag is set true by ResetImage and by VisualizerPhoto after it stores a new
                // photo. If decoding throws, the catch logs the error and the flag stays true, so
                // the next InitActivity tries again.
                if (FrameworkModel.LoadSelectedPhoto)
                { 
                    //GestureView
                    FrameLayout viewFlipper = FragmentView.FindViewById<FrameLayout>(Resource.Id.vwFlipper);
					// Removing the old gesture view first keeps just one view in the flipper. The
					// collection is requested before a second full-size bitmap is decoded.
					viewFlipper.RemoveAllViews();
					System.GC.Collect();

					// Decodes the whole stored byte array. If those bytes are null, reading Length
					// throws, the catch logs the error, and the flipper is left empty.
					vwChosenPhoto = new GestureView(Activity, BitmapFactory.DecodeByteArray(FrameworkModel.VisualizerBeforePhoto, 0, FrameworkModel.VisualizerBeforePhoto.Length));
                    viewFlipper.AddView(vwChosenPhoto);

                    FrameworkModel.LoadSelectedPhoto = false;	
                }
            }
            catch (System.Exception ex)
            {
                ErrorHandling.LogError("VisualizerImage", "LoadSelectedPhoto", ex.Message);
            }
        }

        private void StartHelpAnimation()
        {
            try
            {
                ImageView img = FragmentView.FindViewById<ImageView>(Resource.Id.imgAnimation);

                //Start the animation
                AnimationDrawable anim = (AnimationDrawable)img.Drawable;
                anim.Start();
            }
            catch (System.Exception ex)
            {
                ErrorHandling.LogError("VisualizerImage", "StartHelpAnimation", ex.Message);
            }
        }

        private void StopHelpAnimation()
        {
            try
            {
                ImageView img = FragmentView.FindViewById<ImageView>(Resource.Id.imgAnimation);

                //Stop the animation
                AnimationDrawable anim = (AnimationDrawable)img.Drawable;
                anim.Stop();

                System.GC.Collect();
            }
            catch (System.Exception ex)
            {
                ErrorHandling.LogError("VisualizerImage", "StopHelpAnimation", ex.Message);
            }
        }

        /// <summary>
        /// Opens the Help Video
        /// </summary>
        private void OpenHelp()
        {
            try
            {
                Button btnHelp = FragmentView.FindViewById<Button>(Resource.Id.btnHelp);
                // The help button is hidden while the overlay is visible, and CloseHelp shows it
                // again, so the two methods must stay paired.
                btnHelp.Visibility = ViewStates.Invisible;

                StartHelpAnimation();

                RelativeLayout vwHelp = FragmentView.FindViewById<RelativeLayout>(Resource.Id.vwHelp);
                vwHelp.Visibility = Android.Views.ViewStates.Visible;

                Common.TrackerPageSelected = "Visualizer: Visualize Now : Help";
                Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, Common.Tracker.TrackingTreatmentSelections, "", "");
            }
            catch (System.Exception ex)
            {
                ErrorHandling.LogError("VisualizerImage", "OpenHelp", ex.Message);
            }
        }

        /// <summary>
        /// Closes the Help Video
        /// </summary>
        private void CloseHelp()
        {
            try
            {
                RelativeLayout vwHelp = FragmentView.FindViewById<RelativeLayout>(Resource.Id.vwHelp);
                vwHelp.Visibility = Android.Views.ViewStates.Invisible;

                Button btnHelp = FragmentView.FindViewById<Button>(Resource.Id.btnHelp);
                btnHelp.Visibility = Android.Views.ViewStates.Visible;

                // Because InitActivity closes help on every create and resume, this stop also runs
                // when the animation was never started.
                StopHelpAnimation();
            }
            catch (System.Exception ex)
            {
                ErrorHandling.LogError("VisualizerImage", "CloseHelp", ex.Message);
            }
        }

        private void ResetImage()
        {
            try
            {
                // Setting the flag makes InitActivity decode VisualizerBeforePhoto again and
                // replace the gesture view. Any moving or scaling is discarded, and the photo
                // returns to how it was first loaded.
                FrameworkModel.LoadSelectedPhoto = true;
                InitActivity();
                
                Common.TrackerPageSelected = "Visualizer: Visualize Now : Reset";
                Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, Common.Tracker.TrackingTreatmentSelections, "", "");
            }
            catch (System.Exception ex)
            {
                ErrorHandling.LogError("VisualizerImage", "ResetImage", ex.Message);
            }
        }

        /// <summary>
        /// Turns the brightness button state on or off based on the given toggle value
        /// </summary>
        private void BrightnessSelection(bool pToggleOn)
        {
            try
            {
                //If user selects brightness scale, contrast selection and adjustment slider will be off
                if (pToggleOn) //Off state
                {
                    ToggleBrightnessButtons(false);
                    ToggleContrastButtons(false);
                    ToggleAdjustmentSlider(false);

                    Common.TrackerPageSelected = "Visualizer: Visualize Now : Brightness Control Off";
                    Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, Common.Tracker.TrackingTreatmentSelections, "", "");
                }
                else //On State
                {
                    ToggleBrightnessButtons(true);
                    ToggleContrastButtons(false);
                    ToggleAdjustmentSlider(true);

                    Common.TrackerPageSelected = "Visualizer: Visualize Now : Brightness Control On";
                    Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, Common.Tracker.TrackingTreatmentSelections, "", "");
                }
            }
            catch (System.Exception ex)
            {
                ErrorHandling.LogError("VisualizerImage", "BrightnessSelection", ex.Message);
            }
        }

        /// <summary>
        /// Turns the contrast button state on or off based on the given toggle value
        /// </summary>
        private void ContrastSelection(bool pToggleOn)
        {
            try
            {
                //If user selects contrast scale, brightness selection and adjustment slider will be off
                if (pToggleOn) //Off State
                {
                    ToggleContrastButtons(false);
                    ToggleBrightnessButtons(false);
                    ToggleAdjustmentSlider(false);

                    Common.TrackerPageSelected = "Visualizer: Visualize Now : Contrast Control Off";
                    Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, Common.Tracker.TrackingTreatmentSelections, "", "");
                }
                else //On State
                {
                    ToggleContrastButtons(true);
                    ToggleBrightnessButtons(false);
                    ToggleAdjustmentSlider(true);

                    Common.TrackerPageSelected = "Visualizer: Visualize Now : Contrast Control On";
                    Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, Common.Tracker.TrackingTreatmentSelections, "", "");
                }
            }
            catch (System.Exception ex)
            {
                ErrorHandling.LogError("VisualizerImage", "ContrastSelection", ex.Message);
            }
        }

        private void ToggleBrightnessButtons(bool pToggleOn)
        {
        }

        private void ToggleContrastButtons(bool pToggleOn)
        {
        }

        private void ToggleAdjustmentSlider(bool pToggleOn)
        {
        }

        /// <summary>
        /// If no gesture view has been built, vwChosenPhoto is null and the Draw call throws; the
        /// catch logs it, and the method neither navigates nor tracks anything.
        /// </summary>
        private void CaptureImageAndSend()
        {
            try
            {
				// Renders the gesture view at its current position and scale into a bitmap the
				// size of the screen; that rendering replaces the stored before-photo.
				// ARGB_8888 uses 4 bytes per pixel, so a 720x1280 screen needs about 3.7 MB for
				// this bitmap.
				Bitmap bitmap = Bitmap.CreateBitmap(FrameworkModel.ScreenWidth, FrameworkModel.ScreenHeight, Bitmap.Config.Argb8888);
				Canvas canvas = new Canvas(bitmap);
				this.vwChosenPhoto.Draw(canvas);
				// BitmapToByte has to read the bitmap before the Recycle call below, because a
				// recycled bitmap cannot be read.
				FrameworkModel.VisualizerBeforePhoto = ImageHelper.BitmapToByte(bitmap);

				bitmap.Recycle();
				// The gesture view's own bitmap is recycled too, so that view cannot draw again.
				// Showing the photo again depends on LoadSelectedPhoto building a new view.
				this.vwChosenPhoto.bitmap.Recycle();
				System.GC.Collect();
				System.GC.Collect();

				//Go to Progress
				((Frame)Activity).PushFragment(new VisualizerProgress());

				// The page item and the event are recorded only after the push, because an earlier
				// exception jumps straight to the catch.
				Common.TrackerPageSelected = "Visualizer: Visualize Now : Visualize Now Click";
				Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, Common.Tracker.TrackingTreatmentSelections, "", "");

				Common.Tracker.AddEventItem(Common.DeviceName, "event7", "", "", "", Common.Tracker.TrackingTreatmentSelections, "", "");
            }
            catch (System.Exception ex)
            {
                ErrorHandling.LogError("VisualizerImage", "CaptureImageAndSend", ex.Message);
            }
        }

        #endregion
        
        #region Select Events

        private void btnHome_Click(object sender, System.EventArgs e)
        {
            ((Frame)Activity).PushFragment(new Home());
        }

        /// <summary>
        /// Back pushes a new VisualizerPhoto. Its InitActivity clears the load flag and creates a
        /// fresh VisualizerImage for the next photo.
        /// </summary>
        private void btnBack_Click(object sender, System.EventArgs e)
        {
            ((Frame)Activity).PushFragment(new VisualizerPhoto());
        }

        private void btnHelp_Click(object sender, System.EventArgs e)
        {
            OpenHelp();
        }

        private void btnCloseHelp_Click(object sender, EventArgs e)
        {
            CloseHelp();
        }        

        private void btnReset_Click(object sender, EventArgs e)
        {
            ResetImage();
        }

        private void btnBrightness_Click(object sender, EventArgs e)
        {
            BrightnessSelection(false);
        }

        private void btnBrightnessOn_Click(object sender, EventArgs e)
        {
            BrightnessSelection(true);
        }

        private void btnContrast_Click(object sender, EventArgs e)
        {
            ContrastSelection(false);
        }

        private void btnContrastOn_Click(object sender, EventArgs e)
        {
            ContrastSelection(true);
        }        

        private void btnVisualizeNow_Click(object sender, EventArgs e)
        {
            CaptureImageAndSend();
        }

        #endregion
    }
}
