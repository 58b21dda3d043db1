/*
 * Entry screen of the visualizer flow: it records a tracker page when created and offers two ways
 * out, Home or the start button, which pushes a new VisualizerSelections fragment. The inflated
 * view is kept in a static field and used only to wire these two handlers; OnDestroy forces a
 * garbage collection.
 */
#region
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using EldaVio.Activities;
using EldaVio.Framework;
using MobileFramework;
#endregion
namespace EldaVio.Fragments
{
    public class VisualizerStart : Fragment
    {
        private static View FragmentView;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Common.TrackerPageSelected = "Visualizer: Home";
            // Unlike the later visualizer screens, the selection argument is an empty string here
            // rather than TrackingTreatmentSelections, since no areas have been chosen at this
            // point.
            Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, "", "", "");
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            FragmentView = inflater.Inflate(Resource.Layout.VisualizerStart, container, false);
            FragmentView.FindViewById<Button>(Resource.Id.btnHome).Click += btnHome_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnVisualizerStart).Click += btnVisualizerStart_Click;
            return FragmentView;
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            GC.Collect();
        }

        private void btnHome_Click(object sender, EventArgs e)
        {
            ((Frame)Activity).PushFragment(new Home());
        }
        private void btnVisualizerStart_Click(object sender, EventArgs e)
        {
            ((Frame)Activity).PushFragment(new VisualizerSelections());
        }
    }

}
