/*
 * Shows a wait screen while the selected before-photo is sent off for processing, then either
 * opens the treatment result screen or shows the messages the request returned. OnCreateView
 * inflates the layout and calls InitializeVisualizerSend, which resets the widgets and starts the
 * send at once. The request runs on a thread-pool thread and hands its outcome back to the UI
 * thread, where EndSendProcess restores the Home and Back buttons and hides the progress widgets.
 * State passes through FrameworkModel: VisualizerBeforePhoto is read, VisualizerAfterPhoto is
 * written on success, and Back sets LoadSelectedPhoto before returning to the stored image screen.
 */
#region
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using EldaVio.Framework;
using MobileFramework;
using System.Threading;
using EldaVio.Activities;
using Android.Widget;
#endregion
namespace EldaVio.Fragments
{
    public class VisualizerProgress : Fragment
    {
        /// <summary>
        /// Static, so it holds the view inflated by whichever instance of this class ran
        /// OnCreateView last; the queued work item and the UI callback reach the widgets through it
        /// rather than through the instance.
        /// </summary>
        private static View FragmentView;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The shared page name is set first because the AddPageItem call below reads it back
            // from Common.
            Common.TrackerPageSelected = "Visualizer: Analyzing Image Screen";
            Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, Common.Tracker.TrackingTreatmentSelections, "", "");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // FragmentView must be assigned here, before InitializeVisualizerSend runs, because
            // that method and everything it calls look up widgets through it.
            FragmentView = inflater.Inflate(Resource.Layout.VisualizerProgress, container, false);
            // The send starts while the view is still being created, before the click handlers
            // below are attached; the buttons are hidden by then, so they cannot be tapped during
            // the request.
            InitializeVisualizerSend();
            FragmentView.FindViewById<Button>(Resource.Id.btnHome).Click += btnHome_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnBack).Click += btnBack_Click;
            return FragmentView;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            GC.Collect();
        }

        private void InitializeVisualizerSend()
        {
            try
            {
                // Home and Back stay hidden while the request runs; EndSendProcess shows them
                // again after the request returns, after a failed service check, or after a caught
                // exception.
                FragmentView.FindViewById<Button>(Resource.Id.btnHome).Visibility = ViewStates.Invisible;
                FragmentView.FindViewById<Button>(Resource.Id.btnBack).Visibility = ViewStates.Invisible;
                // Reset to 0 because this progress bar is handed to the request, which can move it
                // while uploading.
                FragmentView.FindViewById<ProgressBar>(Resource.Id.progressTreatment).Progress = 0;
                FragmentView.FindViewById<ProgressBar>(Resource.Id.progressTreatment).Visibility = ViewStates.Visible;
                FragmentView.FindViewById<ImageView>(Resource.Id.imgUploadArrows).Visibility = ViewStates.Invisible;
                FragmentView.FindViewById<TextView>(Resource.Id.txtMsg1).Text = "Analyzing Image";
                FragmentView.FindViewById<TextView>(Resource.Id.txtMsg2).Text = "Please Wait...";
                FragmentView.FindViewById<TextView>(Resource.Id.txtMsg3).Text = "Results are for demonstrative purposes and treatment results may vary";
                SendPhotoToService();
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError("VisualizerProgress", "InitializeVisualizerSend", ex.Message);
            }
        }
        /// <summary>
        /// Returns the screen to a navigable state: shows Home and Back, stops any animation on the
        /// arrow image that the request was given, and hides it and the progress bar. The three
        /// message texts are left as the caller set them.
        /// </summary>
        private void EndSendProcess()
        {
            try
            {
                FragmentView.FindViewById<Button>(Resource.Id.btnHome).Visibility = ViewStates.Visible;
                FragmentView.FindViewById<Button>(Resource.Id.btnBack).Visibility = ViewStates.Visible;
                FragmentView.FindViewById<ImageView>(Resource.Id.imgUploadArrows).ClearAnimation();
                FragmentView.FindViewById<ImageView>(Resource.Id.imgUploadArrows).Visibility = ViewStates.Invisible;
                FragmentView.FindViewById<ProgressBar>(Resource.Id.progressTreatment).Visibility = ViewStates.Invisible;
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError("VisualizerProgress", "EndSendProcess", ex.Message);
            }
        }
        public void SendPhotoToService()
        {
            try
            {
                // These locals are captured by both lambdas: the pool thread writes them through
                // the out arguments, and the UI callback reads them only after
                // RequestVisualizePhoto has returned, because it is queued after that call.
                bool bVisualizerSuccess = false;
                string sMsg1 = "", sMsg2 = "", sMsg3 = "";
                // When the check fails, no request is made and the unavailable messages are shown
                // on the calling thread instead.
                if (FrameworkModel.CheckForServiceAvailability(Activity, true))
                    ThreadPool.QueueUserWorkItem(o =>
                    {
                        byte[] byteTreatmentResult = null;
                        // The progress bar and arrow image are passed in so the request can drive
                        // them; the three messages and the result bytes come back through out.
                        bVisualizerSuccess = WebServiceHandler.RequestVisualizePhoto(Activity, FrameworkModel.VisualizerBeforePhoto, VisualizerProgress.FragmentView.FindViewById<ProgressBar>(Resource.Id.progressTreatment), VisualizerProgress.FragmentView.FindViewById<ImageView>(Resource.Id.imgUploadArrows), out sMsg1, out sMsg2, out sMsg3, out byteTreatmentResult);
                        // All view changes from here on must run on the UI thread, not the pool
                        // thread, and only while this screen is still attached.
                        Activity?.RunOnUiThread(() =>
                        {
                            // On success the returned bytes become the after-photo that the next
                            // screen reads, and VisualizerTreatment is pushed; on failure the
                            // three messages from the request replace the wait text.
                            if (bVisualizerSuccess)
                            {
                                FrameworkModel.VisualizerAfterPhoto = byteTreatmentResult;
                                ((Frame)Activity).PushFragment(new VisualizerTreatment());
                            }
                            else
                            {
                                FragmentView.FindViewById<TextView>(Resource.Id.txtMsg1).Text = sMsg1;
                                FragmentView.FindViewById<TextView>(Resource.Id.txtMsg2).Text = sMsg2;
                                FragmentView.FindViewById<TextView>(Resource.Id.txtMsg3).Text = sMsg3;
                            }
                            // EndSendProcess runs on both branches, so on success it still
                            // restores the buttons on this view after the push has been requested.
                            byteTreatmentResult = null;
                            GC.Collect();
                            EndSendProcess();
                        });
                    });
                else
                {
                    // The service-unavailable path clears the third message so the disclaimer set
                    // at start is not left showing.
                    VisualizerProgress.FragmentView.FindViewById<TextView>(Resource.Id.txtMsg1).Text = "Service Unavailable";
                    VisualizerProgress.FragmentView.FindViewById<TextView>(Resource.Id.txtMsg2).Text = "Connection not found";
                    VisualizerProgress.FragmentView.FindViewById<TextView>(Resource.Id.txtMsg3).Text = "";
                    EndSendProcess();
                }
            }
            catch (Exception ex)
            {
                // This catch covers only exceptions raised on the calling thread; the queued work
                // item runs later on a pool thread, outside this try.
                VisualizerProgress.FragmentView.FindViewById<TextView>(Resource.Id.txtMsg1).Text = "System Error";
                VisualizerProgress.FragmentView.FindViewById<TextView>(Resource.Id.txtMsg2).Text = "";
                VisualizerProgress.FragmentView.FindViewById<TextView>(Resource.Id.txtMsg3).Text = "A system error occured. Please try again.";
                EndSendProcess();
                MobileFramework.ErrorHandling.LogError("VisualizerProgress", "SendPhotoToService", ex.Message);
            }
        }
        private void btnHome_Click(object sender, EventArgs e)
        {
            ((Frame)Activity).PushFragment(new Home());
        }
        private void btnBack_Click(object sender, EventArgs e)
        {
            // Back flags LoadSelectedPhoto before pushing the image screen instance kept in
            // FrameworkModel, whereas Home builds a new fragment each time.
            FrameworkModel.LoadSelectedPhoto = true;
            ((Frame)Activity).PushFragment(FrameworkModel.VisualizerImageScreen);
        }
    }
}
