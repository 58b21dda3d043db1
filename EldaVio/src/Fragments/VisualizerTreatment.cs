/*
 * Shows the before and after visualizer photos stacked, lets the user pick a correction level 1 to
 * 3, and saves four composed snapshots to the device image gallery. Each level blends the before
 * photo over the after photo at a different opacity. OnCreateView inflates the layout into the
 * static FragmentView, and every helper looks its views up through it, so none of them can do
 * their work before that call. InitActivity sets the starting state: help hidden, save labels
 * hidden, photos loaded and level 2 selected. Every level change goes through LevelSwitcher, which
 * leaves at most one level button in its active form and logs a tracker page for the level. The
 * save routine drives the same switch to render each level in turn.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using MobileFramework;
using EldaVio.Activities;
using EldaVio.Framework;
using EldaVio.Helpers;

namespace EldaVio.Fragments
{
	public class VisualizerTreatment: Fragment
	{
		// --- Class level Variables and objects ---
		static View FragmentView;

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			// Runs on every creation, before the page item below is logged with the tracker's
			// treatment selections.
			Common.ConstructTreatmentSelections ();

			Common.TrackerPageSelected = "Visualizer: Before/After : Home (level2)";
			Common.Tracker.AddPageItem (
					Common.DeviceName,
					"Visualizer",
					Common.TrackerPageSelected,
					Common.Tracker.TrackingTreatmentSelections);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// attachToRoot is false because the fragment manager adds the returned view to the
			// container itself.
			FragmentView = inflater.Inflate (Resource.Layout.VisualizerTreatmentLayout, container, false);

			// load data
			InitActivity ();

			//Buttons

			FragmentView.FindViewById<Button> (Resource.Id.btnHome).Click += btnHome_Click;
			FragmentView.FindViewById<Button> (Resource.Id.btnBack).Click += btnBack_Click;

			FragmentView.FindViewById<Button> (Resource.Id.btnSave).Click += btnSave_Click;
			FragmentView.FindViewById<Button> (Resource.Id.btn1).Click += btn1_Click;
			FragmentView.FindViewById<Button> (Resource.Id.btn2).Click += btn2_Click;
			FragmentView.FindViewById<Button> (Resource.Id.btn3).Click += btn3_Click;

			FragmentView.FindViewById<Button> (Resource.Id.btnHelp).Click += btnHelp_Click;
			FragmentView.FindViewById<Button> (Resource.Id.btnCloseHelp).Click += btnCloseHelp_Click;
			//Capture clicks
			FragmentView.FindViewById<RelativeLayout> (Resource.Id.helpscrim).Click += delegate {
				// The empty handler makes the help scrim clickable, so taps on it are consumed and
				// do not reach the controls underneath while help is open.
				return;
			};

			ViewGroup ImageSlider = FragmentView.FindViewById<RelativeLayout> (Resource.Id.subImageSlider);
			ViewGroup HandleImageSlider = FragmentView.FindViewById<FrameLayout> (Resource.Id.sliderinner);
			ViewGroup HandleBackground = FragmentView.FindViewById<FrameLayout> (Resource.Id.sliderouter);
			ViewGroup BeforeContainer = FragmentView.FindViewById<RelativeLayout> (Resource.Id.beforevis);
			ViewGroup AfterContainer = FragmentView.FindViewById<RelativeLayout> (Resource.Id.aftervis);

			// All touches on the slider go to ImageSliderHandler, which is given the slider, its
			// inner and outer handle frames, both photo containers, the application context and a
			// fixed tag string.
			ImageSlider.SetOnTouchListener (
					new ImageSliderHandler (ImageSlider, HandleImageSlider, HandleBackground,
						BeforeContainer, AfterContainer, this.Activity.ApplicationContext, "visualizertreatment"));

			return FragmentView;
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();
			// Forces a managed garbage collection each time the fragment is destroyed, after the
			// base teardown has run.
			GC.Collect ();
		}

		// ----- Class level Mutator functions -----
		// -----------------------------------------

		private void InitActivity()
		{
			// LoadSelectedImages ends by selecting level 2, so the screen opens on level 2 and
			// logs the Level 2 page.
			CloseHelp ();
			InitializeSaveLabels ();
			LoadSelectedImages ();
		}

		private void InitializeSaveLabels()
		{
			// Both labels get a black shadow (radius 1.5, offset -1,1) and are hidden. They are
			// visible only while SaveBeforeAndAfterPhotos draws its snapshots, and this method
			// hides them again after a save, whether it succeeds or fails.
			try
			{
				TextView BeforeLevelAfter = FragmentView.FindViewById<TextView> (Resource.Id.beforelevelafter);
				BeforeLevelAfter.SetShadowLayer (1.5f, -1, 1, Android.Graphics.Color.Black);
				BeforeLevelAfter.Visibility = ViewStates.Invisible;

				TextView LevelMarker = FragmentView.FindViewById<TextView> (Resource.Id.levelmarker);
				LevelMarker.SetShadowLayer (1.5f, -1, 1, Android.Graphics.Color.Black);
				LevelMarker.Visibility = ViewStates.Invisible;
			}
			catch (Exception ex)
			{
				ErrorHandling.LogError ("VisualizerTreatment", "InitializeSaveLabels", ex.Message);
			}
		}

		public void LoadSelectedImages()
		{
			try
			{
				RelativeLayout ImageSlider = FragmentView.FindViewById<RelativeLayout> (Resource.Id.subImageSlider);
				RelativeLayout BeforeLayout = FragmentView.FindViewById<RelativeLayout> (Resource.Id.beforevis);
				RelativeLayout AfterLayout = FragmentView.FindViewById<RelativeLayout> (Resource.Id.aftervis);

				// Each photo byte array is decoded into a new bitmap here. A null array throws at
				// .Length; the catch logs it, and the level selection and margin reset below are
				// then skipped.
				BeforeLayout.SetBackgroundDrawable(new BitmapDrawable(
							BitmapFactory.DecodeByteArray(FrameworkModel.VisualizerBeforePhoto, 0, FrameworkModel.VisualizerBeforePhoto.Length)));
				AfterLayout.SetBackgroundDrawable(new BitmapDrawable(
							BitmapFactory.DecodeByteArray(FrameworkModel.VisualizerAfterPhoto, 0, FrameworkModel.VisualizerAfterPhoto.Length)));
			
				LevelSwitcher(2);

				// The cast only works when the slider's parent is a FrameLayout; otherwise the
				// InvalidCastException is caught and logged. Reassigning LayoutParameters after
				// zeroing the margins makes the change take effect.
				FrameLayout.LayoutParams param = 
					(FrameLayout.LayoutParams)ImageSlider.LayoutParameters;
				param.SetMargins(0, 0, 0, 0);
				ImageSlider.LayoutParameters = param;
			}
			catch (Exception ex)
			{
				ErrorHandling.LogError ("VisualizerTreatment", "LoadSelectedImages", ex.Message);
			}
		}

		private void OpenHelp()
		{
			try
			{
				// The help button is hidden while the scrim is shown, the reverse of CloseHelp.
				// Each opening logs a Help page item.
				Button Help = FragmentView.FindViewById<Button> (Resource.Id.btnHelp);
				Help.Visibility = ViewStates.Invisible;

				RelativeLayout HelpWindow = FragmentView.FindViewById<RelativeLayout> (Resource.Id.helpscrim);
				HelpWindow.Visibility = ViewStates.Visible;

				Common.TrackerPageSelected = "Visualizer: Before/After : Help";
				Common.Tracker.AddPageItem (
					Common.DeviceName,
					"Visualizer",
					Common.TrackerPageSelected,
					Common.Tracker.TrackingTreatmentSelections);
			}
			catch (Exception ex)
			{
				ErrorHandling.LogError ("VisualizerTreatment", "OpenHelp", ex.Message);
			}
		}

		private void CloseHelp()
		{
			try
			{
				RelativeLayout HelpWindow = FragmentView.FindViewById<RelativeLayout> (Resource.Id.helpscrim);
				HelpWindow.Visibility = ViewStates.Invisible;

				Button Help = FragmentView.FindViewById<Button> (Resource.Id.btnHelp);
				Help.Visibility = ViewStates.Visible;
			}
			catch (Exception ex)
			{
				ErrorHandling.LogError ("VisualizerTreatment", "CloseHelp", ex.Message);
			}
		}

		// ----- Event handlers -----
		// --------------------------

		private void btnHome_Click (object sender, EventArgs e)
		{
			((Frame)Activity).PushFragment (new Home ());
		}

		private void btnBack_Click (object sender, EventArgs e)
		{
			// The shared flag is set before the push, so it is already true when the stored image
			// screen fragment comes back.
			FrameworkModel.LoadSelectedPhoto = true;
			((Frame)Activity).PushFragment (FrameworkModel.VisualizerImageScreen);
		}

		private void btnSave_Click (object sender, EventArgs e)
		{
			// Disabled so a second tap cannot start another save. It is re-enabled when the save
			// completes or fails.
			FragmentView.FindViewById<Button> (Resource.Id.btnSave).Enabled = false;
			SaveBeforeAndAfterPhotos ();
		}

		private void btnHelp_Click (object sender, EventArgs e)
		{
			OpenHelp ();
		}

		private void btnCloseHelp_Click (object sender, EventArgs e)
		{
			CloseHelp ();
		}

		private void btn1_Click (object sender, EventArgs e)
		{
			LevelSwitcher (1);
		}

		private void btn2_Click (object sender, EventArgs e)
		{
			LevelSwitcher (2);
		}

		private void btn3_Click (object sender, EventArgs e)
		{
			LevelSwitcher (3);
		}
		
		/// <summary>
		/// Only the call that passes true changes the overlay, so the calls that pass false only
		/// reset buttons and cannot undo it. LevelSwitcher is private, and case 0 is used only by
		/// the save routine. Values outside 0 to 3 match no case, so nothing changes and nothing is
		/// logged.
		/// </summary>
		private void LevelSwitcher(int level)
		{
			try
			{
				switch (level)
				{
					case 0:
						//Off
						ToggleLevelOff ();
						ToggleLevel1 (false);
						ToggleLevel2 (false);
						ToggleLevel3 (false);
						Common.TrackerPageSelected = "Visualizer: Before/After : Before";
						Common.Tracker.AddPageItem (
							Common.DeviceName,
							"Visualizer",
							Common.TrackerPageSelected,
							Common.Tracker.TrackingTreatmentSelections);
						break;
					case 1:
						ToggleLevel1 (true);
						ToggleLevel2 (false);
						ToggleLevel3 (false);
						Common.TrackerPageSelected = "Visualizer: Before/After : Level 1";
						Common.Tracker.AddPageItem (
							Common.DeviceName,
							"Visualizer",
							Common.TrackerPageSelected,
							Common.Tracker.TrackingTreatmentSelections);
						break;
					case 2:
						ToggleLevel1 (false);
						ToggleLevel2 (true);
						ToggleLevel3 (false);
						Common.TrackerPageSelected = "Visualizer: Before/After : Level 2";
						Common.Tracker.AddPageItem (
							Common.DeviceName,
							"Visualizer",
							Common.TrackerPageSelected,
							Common.Tracker.TrackingTreatmentSelections);
						break;
					case 3:
						ToggleLevel1 (false);
						ToggleLevel2 (false);
						ToggleLevel3 (true);
						Common.TrackerPageSelected = "Visualizer: Before/After : Level 3";
						Common.Tracker.AddPageItem (
							Common.DeviceName,
							"Visualizer",
							Common.TrackerPageSelected,
							Common.Tracker.TrackingTreatmentSelections);
						break;
				}
			}
			catch (Exception ex)
			{
				ErrorHandling.LogError ("VisualizerTreatment", "LevelSwitcher", ex.Message);
			}
		}

		/// <summary>
		/// The before photo is put on the overlay at full opacity, so it covers the after photo in
		/// the container's background and the container shows only the before image.
		/// </summary>
		private void ToggleLevelOff()
		{
			try
			{
				RelativeLayout AfterImage = FragmentView.FindViewById<RelativeLayout> (Resource.Id.aftervis)
					.FindViewById<RelativeLayout> (Resource.Id.overlay);

				AfterImage.SetBackgroundDrawable (new BitmapDrawable (
					BitmapFactory.DecodeByteArray(FrameworkModel.VisualizerBeforePhoto, 0, FrameworkModel.VisualizerBeforePhoto.Length)));
				AfterImage.Alpha = 1;
			}
			catch (Exception ex)
			{
				ErrorHandling.LogError ("VisualizerTreatment", "ToggleLevelOff", ex.Message);
			}
		}

		/// <summary>
		/// At alpha 0.6 the overlay blends as 0.6 × before + 0.4 × after, so level 1 stays closest
		/// to the before photo.
		/// </summary>
		private void ToggleLevel1(bool pToggleOn)
		{
			try
			{
				if (pToggleOn)
				{
					FragmentView.FindViewById<Button> (Resource.Id.btn1).Visibility = ViewStates.Invisible;
					FragmentView.FindViewById<Button> (Resource.Id.btn1active).Visibility = ViewStates.Visible;

					RelativeLayout AfterImage = FragmentView.FindViewById<RelativeLayout> (Resource.Id.aftervis)
						.FindViewById<RelativeLayout> (Resource.Id.overlay);
					AfterImage.SetBackgroundDrawable (new BitmapDrawable (
						BitmapFactory.DecodeByteArray(FrameworkModel.VisualizerBeforePhoto, 0, FrameworkModel.VisualizerBeforePhoto.Length)));
					AfterImage.Alpha = 0.6f;
				}
				else
				{
					FragmentView.FindViewById<Button> (Resource.Id.btn1).Visibility = ViewStates.Visible;
					FragmentView.FindViewById<Button> (Resource.Id.btn1active).Visibility = ViewStates.Invisible;
				}
			}
			catch (Exception ex)
			{
				ErrorHandling.LogError ("VisualizerTreatment", "ToggleLevel1", ex.Message);
			}
		}

		/// <summary>
		/// At alpha 0.4 the blend is 40% before and 60% after. This level passes the decoded photo
		/// through ImageHelper.ScaleDown with the screen width; levels 1 and 3 use the bitmap as
		/// decoded.
		/// </summary>
		private void ToggleLevel2(bool pToggleOn)
		{
			try
			{
				if (pToggleOn)
				{
					FragmentView.FindViewById<Button> (Resource.Id.btn2).Visibility = ViewStates.Invisible;
					FragmentView.FindViewById<Button> (Resource.Id.btn2active).Visibility = ViewStates.Visible;

					RelativeLayout AfterImage = FragmentView.FindViewById<RelativeLayout> (Resource.Id.aftervis)
						.FindViewById<RelativeLayout> (Resource.Id.overlay);
					AfterImage.SetBackgroundDrawable (new BitmapDrawable (
						ImageHelper.ScaleDown (
							BitmapFactory.DecodeByteArray (FrameworkModel.VisualizerBeforePhoto, 0, FrameworkModel.VisualizerBeforePhoto.Length), 
							FrameworkModel.ScreenWidth, false)));
					AfterImage.Alpha = 0.4f;
				}
				else
				{
					FragmentView.FindViewById<Button> (Resource.Id.btn2).Visibility = ViewStates.Visible;
					FragmentView.FindViewById<Button> (Resource.Id.btn2active).Visibility = ViewStates.Invisible;
				}
			}
			catch (Exception ex)
			{
				ErrorHandling.LogError ("VisualizerTreatment", "ToggleLevel2", ex.Message);
			}
		}

		/// <summary>
		/// At alpha 0.2 the blend is 20% before and 80% after, the closest to the after photo.
		/// </summary>
		private void ToggleLevel3(bool pToggleOn)
		{
			try
			{
				if (pToggleOn)
				{
					FragmentView.FindViewById<Button> (Resource.Id.btn3).Visibility = ViewStates.Invisible;
					FragmentView.FindViewById<Button> (Resource.Id.btn3active).Visibility = ViewStates.Visible;

					RelativeLayout AfterImage = FragmentView.FindViewById<RelativeLayout> (Resource.Id.aftervis)
						.FindViewById<RelativeLayout> (Resource.Id.overlay);
					AfterImage.SetBackgroundDrawable (new BitmapDrawable (
						BitmapFactory.DecodeByteArray (FrameworkModel.VisualizerBeforePhoto, 0, FrameworkModel.VisualizerBeforePhoto.Length)));
					AfterImage.Alpha = 0.2f;
				}
				else
				{
					FragmentView.FindViewById<Button> (Resource.Id.btn3).Visibility = ViewStates.Visible;
					FragmentView.FindViewById<Button> (Resource.Id.btn3active).Visibility = ViewStates.Invisible;
				}
			}
			catch (Exception ex)
			{
				ErrorHandling.LogError ("VisualizerTreatment", "ToggleLevel3", ex.Message);
			}
		}

		/// <summary>
		/// Renders the aftervis container four times into one screen-sized bitmap: Before, then
		/// levels 1, 2 and 3. Each snapshot sets the label, switches the level, draws and inserts
		/// the result into the MediaStore with an empty title and description. Because
		/// LevelSwitcher logs a page for each level, a successful save logs the Before and Level 1
		/// to 3 pages, then the Save page and event8.
		/// </summary>
		private void SaveBeforeAndAfterPhotos()
		{
			try
			{
				RelativeLayout ImageLayout = FragmentView.FindViewById<RelativeLayout> (Resource.Id.aftervis);
				TextView BeforeLevelAfter = FragmentView.FindViewById<TextView> (Resource.Id.beforelevelafter);
				BeforeLevelAfter.Visibility = ViewStates.Visible;
				TextView LevelMarker = FragmentView.FindViewById<TextView> (Resource.Id.levelmarker);
				// ARGB_8888 uses 4 bytes per pixel, so a 1080 × 1920 screen needs 1080 × 1920 × 4
				// = 8,294,400 bytes for this bitmap.
				Bitmap b = Bitmap.CreateBitmap (FrameworkModel.ScreenWidth, FrameworkModel.ScreenHeight, Bitmap.Config.Argb8888);
				Canvas c = new Canvas (b);

				//Save off the before photo
				BeforeLevelAfter.Text = "Before";
				LevelMarker.Visibility = ViewStates.Invisible;
				LevelSwitcher (0);
				// Draw renders the container and its children into the canvas with the overlay
				// background and alpha that LevelSwitcher has just set.
				ImageLayout.Draw (c);

				// Open a Stream and write the image to the specified directory
				Android.Provider.MediaStore.Images.Media.InsertImage (this.Activity.ContentResolver, b, "", "");
				BeforeLevelAfter.Text = "Level 1 Correction";
				LevelMarker.Visibility = ViewStates.Visible;
				LevelSwitcher (1);
				ImageLayout.Draw (c);

				// Open a Stream and write the image to the specified directory
				Android.Provider.MediaStore.Images.Media.InsertImage (this.Activity.ContentResolver, b, "", "");
				BeforeLevelAfter.Text = "Level 2 Correction";
				LevelMarker.Visibility = ViewStates.Visible;
				LevelSwitcher (2);
				ImageLayout.Draw (c);

				// Open a Stream and write the image to the specified directory
				Android.Provider.MediaStore.Images.Media.InsertImage (this.Activity.ContentResolver, b, "", "");
				BeforeLevelAfter.Text = "Level 3 Correction";
				LevelMarker.Visibility = ViewStates.Visible;
				LevelSwitcher (3);
				ImageLayout.Draw (c);

				// Open a Stream and write the image to the specified directory
				Android.Provider.MediaStore.Images.Media.InsertImage (this.Activity.ContentResolver, b, "", "");
				// Hides both labels again once all four snapshots are stored.
				InitializeSaveLabels ();
				// Reached only if all four inserts succeeded. An exception earlier stops the
				// remaining inserts, and the catch enables Save again.
				FragmentView.FindViewById<Button> (Resource.Id.btnSave).Enabled = true;
				b.Recycle ();
				GC.Collect ();
				((Frame)Activity).PushFragment (new VisualizerComplete ());
				Common.TrackerPageSelected = "Visualizer: Before/After : Save";
				Common.Tracker.AddPageItem (
					Common.DeviceName,
					"Visualizer",
					Common.TrackerPageSelected,
					Common.Tracker.TrackingTreatmentSelections);
				Common.Tracker.AddEventItem (
					Common.DeviceName,
					"event8",
					"",
					"",
					"",
					Common.Tracker.TrackingTreatmentSelections);

			}
			catch (Exception ex)
			{
				// On failure the error is logged, the labels are hidden and Save is enabled again.
				// The overlay stays on whichever level the save had reached.
				ErrorHandling.LogError ("VisualizerTreatment", "SaveBeforeAndAfterPhotos", ex.Message);
				InitializeSaveLabels ();
				FragmentView.FindViewById<Button> (Resource.Id.btnSave).Enabled = true;
			}
		}
	}
}
