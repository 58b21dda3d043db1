/*
 * Lets the user take a new photo with the camera app or pick one through an image chooser, stores
 * it as bytes in FrameworkModel.VisualizerBeforePhoto, and opens the photo screen. On every
 * OnCreateView, InitActivity clears FrameworkModel.LoadSelectedPhoto and creates the
 * VisualizerImage kept in FrameworkModel.VisualizerImageScreen. TakePhoto and ChoosePhoto start
 * activities with request codes 100 and 200. OnActivityResult matches those codes, decodes the
 * image sampled to the screen height, sets the load flag and pushes that prepared VisualizerImage,
 * which decodes the bytes when it is shown.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Provider;
using Android.Net;
using Android.Util;
using Java.IO;
using EldaVio.Framework;
using EldaVio.Helpers;
using MobileFramework;
using EldaVio.Activities;

namespace EldaVio.Fragments
{
    public class VisualizerPhoto : Fragment
    {
        /// <summary>
        /// Static, so all instances of this fragment share the view that was inflated last; the
        /// help methods find their controls through it.
        /// </summary>
        private static View FragmentView;
        /// <summary>
        /// The temporary file the camera app is told to write into. TakePhoto sets it, and the case
        /// 100 branch of OnActivityResult reads and deletes it.
        /// </summary>
        private File _photo;
		
		private bool ExternalMemoryMounted
		{
			get
			{
				return Environment.ExternalStorageState.Equals(Environment.MediaMounted);
			}
		}
		
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Common.ConstructTreatmentSelections();

            Common.TrackerPageSelected = "Visualizer: Let's Begin : Home";
            Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, Common.Tracker.TrackingTreatmentSelections, "", "");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            FragmentView = inflater.Inflate(Resource.Layout.VisualizerPhoto, container, false);

            InitActivity();

            FragmentView.FindViewById<Button>(Resource.Id.btnHome).Click += btnHome_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnBack).Click += btnBack_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnHelp).Click += btnHelp_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnCloseHelp).Click += btnCloseHelp_Click;
            Button btnTakePhoto = FragmentView.FindViewById<Button>(Resource.Id.btnTakePhoto);
            // Without a camera, the take-photo button gets no handler and is made Invisible; it is
            // hidden but still takes up its space in the layout.
            if (Common.HasCamera)
            { btnTakePhoto.Click += btnTakePhoto_Click; }
            else
            { btnTakePhoto.Visibility = Android.Views.ViewStates.Invisible; }
            FragmentView.FindViewById<Button>(Resource.Id.btnChoosePhoto).Click += btnChoosePhoto_Click;
			// An empty click handler makes the help overlay consume taps, so they do not reach the
			// buttons beneath it.
			FragmentView.FindViewById<RelativeLayout>(Resource.Id.vwHelp).Click += delegate {};

            return FragmentView;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            System.GC.Collect();
        }

		public override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            try
            {
                // Any result other than Ok, such as a cancelled camera or chooser, skips
                // everything here and only the base call runs.
                if (resultCode == Android.App.Result.Ok)
                {
                    switch (requestCode)
                    {
                        //Take Photo
                        case 100:
                            {                                                           
                                // The camera result is read from _photo, not from data, because
                                // TakePhoto told the camera to write the full image to that file.
                                Uri uri = Uri.FromFile(_photo);
                                Bitmap bitmap = ImageHelper.DecodeSampledBitmapFromFile(uri, FrameworkModel.ScreenHeight);
                                FrameworkModel.VisualizerBeforePhoto = ImageHelper.BitmapToByte(bitmap);
                                bitmap.Recycle();

                                //Attempt to Delete Photo
                                try
                                {
                                    // The temporary file is only needed until its bytes are
                                    // stored. A failed delete is logged but does not stop the move
                                    // to the next screen.
                                    _photo.Delete();
                                }
                                catch (System.Exception ex)
                                {
                                    ErrorHandling.LogError("VisualizerPhoto", "OnActivityResult - Deleting Photo", ex.Message);
                                }
                            }

                            break;

                        //Choose Photo
                        case 200:
                            {                            
                                // The chooser returns the picked image as a URI in data.Data;
                                // GetURIPath turns it into a path for DecodeSampledBitmapFromUri.
                                Uri uriPhoto = data.Data;
                                string selectedPhotoPath = ImageHelper.GetURIPath(Activity, uriPhoto);
                                Bitmap bitmap = ImageHelper.DecodeSampledBitmapFromUri(selectedPhotoPath, FrameworkModel.ScreenHeight);
                                FrameworkModel.VisualizerBeforePhoto = ImageHelper.BitmapToByte(bitmap);
                                bitmap.Recycle();
                            }
                        
                            break;
                    }

                    // Setting the flag is what makes the VisualizerImage created in InitActivity
                    // decode the new bytes when it is shown. Pushing that same instance keeps the
                    // preparation done there.
                    System.GC.Collect();

                    //Get the photo and load it and its still image
                    FrameworkModel.LoadSelectedPhoto = true;

                    //Transition to the photo screen
                    ((Frame)Activity).PushFragment(FrameworkModel.VisualizerImageScreen);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception above is logged and shows the same alert, and the user stays on
                // this screen to try again.
                ErrorHandling.LogError("VisualizerPhoto", "OnActivityResult - Taking Photo", ex.Message);

                AlertNotification alert = new AlertNotification(Activity, "SYRONEX", "There was a memory error with the photo you took. Please free up some memory on your device and try again.");
                alert.ShowAlert();
            }

            // The base call runs after every result, whether Ok or not, and also after a caught
            // exception.
            base.OnActivityResult(requestCode, resultCode, data);
        }

        #region Private Methods

        /// <summary>
        /// Runs on every OnCreateView. A new VisualizerImage is created each time and the flag is
        /// cleared, so nothing is loaded into it until OnActivityResult sets the flag again.
        /// </summary>
        private void InitActivity()
        {
            FrameworkModel.LoadSelectedPhoto = false;
            FrameworkModel.VisualizerImageScreen = new VisualizerImage();

            CloseHelp();
        }

        /// <summary>
        /// Opens the Help Video
        /// </summary>
        private void OpenHelp()
        {
            try
            {
                Button btnHelp = FragmentView.FindViewById<Button>(Resource.Id.btnHelp);
                btnHelp.Visibility = Android.Views.ViewStates.Invisible;

                RelativeLayout vwHelp = FragmentView.FindViewById<RelativeLayout>(Resource.Id.vwHelp);
                vwHelp.Visibility = Android.Views.ViewStates.Visible;

                Common.TrackerPageSelected = "Visualizer: Let's Begin : Help";
                Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, Common.Tracker.TrackingTreatmentSelections, "", "");
            }
            catch (System.Exception ex)
            {
                ErrorHandling.LogError("VisualizerPhoto", "OpenHelp", ex.Message);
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
            }
            catch (System.Exception ex)
            {
                ErrorHandling.LogError("VisualizerPhoto", "CloseHelp", ex.Message);
            }
        }

        /// <summary>
        /// Launches default Android camera
        /// </summary>
        private void TakePhoto()
        {
            try
            {
                Common.TrackerPageSelected = "Visualizer: Let's Begin : Take Photo";
                Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, Common.Tracker.TrackingTreatmentSelections, "", "");

                Intent camera = new Intent("android.media.action.IMAGE_CAPTURE");
                
                // Checks that some activity can handle the capture intent. When none can, nothing
                // happens and no file or folder is created.
                var activities = Activity.PackageManager.QueryIntentActivities(camera, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);
                if (activities != null && activities.Count > 0)
                {
                    File dir = new File(
                        Environment.GetExternalStoragePublicDirectory(
                            Environment.DirectoryPictures), "Syronex");

                    if (!dir.Exists())
                    { dir.Mkdirs(); }

                    // A new GUID for each capture gives every photo file a unique name in the
                    // pictures subfolder.
                    _photo = new File(dir, string.Format("syronex{0}.jpg", System.Guid.NewGuid()));

                    camera.PutExtra(Android.Provider.MediaStore.ExtraOutput, Uri.FromFile(_photo));

					// ExtraOutput above makes the camera write the full image to _photo. Request
					// code 100 sends the result to the first branch of OnActivityResult.
					StartActivityForResult(camera, 100);
                }
            }
            catch (System.Exception ex)
            {
                ErrorHandling.LogError("VisualizerPhoto", "TakePhoto", ex.Message);
            }
        }

        /// <summary>
        /// Launches default image chooser
        /// </summary>
        private void ChoosePhoto()
        {
            try
            {
                Common.TrackerPageSelected = "Visualizer: Let's Begin : Choose Photo";
                Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, Common.Tracker.TrackingTreatmentSelections, "", "");

                Intent galleryIntent = new Intent();
                galleryIntent.SetType("image/*");
                galleryIntent.SetAction(Intent.ActionGetContent);

                // The chooser lists the apps that can return an image. Request code 200 sends the
                // result to the second branch of OnActivityResult.
                StartActivityForResult(Intent.CreateChooser(galleryIntent, "Choose photo"), 200);
            }
            catch (System.Exception ex)
            {
                ErrorHandling.LogError("VisualizerPhoto", "ChoosePhoto", ex.Message);
            }
        }

        #endregion

        #region Select Events

        private void btnHome_Click(object sender, System.EventArgs e)
        {
            ((Frame)Activity).PushFragment(new Home());
        }

        private void btnBack_Click(object sender, System.EventArgs e)
        {
            ((Frame)Activity).PushFragment(new VisualizerSelections());
        }

        private void btnHelp_Click(object sender, System.EventArgs e)
        {
            OpenHelp();
        }

        private void btnCloseHelp_Click(object sender, System.EventArgs e)
        {
            CloseHelp();
        }

        private void btnTakePhoto_Click(object sender, System.EventArgs e)
        {
            TakePhoto();
        }

        private void btnChoosePhoto_Click(object sender, System.EventArgs e)
        {
            ChoosePhoto();
        }

        #endregion
    }
}
