/*
 * Lets the user switch four treatment areas on and off before continuing in the visualizer. Each
 * area is a static flag in Common, so choices outlive this fragment, and each area button shows
 * one of a pair of drawables that must match its flag. OnCreateView hides the help overlay, syncs
 * every button to the stored flags, then wires the handlers; each click handler just forwards to
 * one private method. Continue is allowed only when at least one flag is set, otherwise an alert
 * is shown and the screen stays.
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
    public class VisualizerSelections : Fragment
    {
        /// <summary>
        /// Static, so it refers to the view of the most recently created instance; every helper
        /// below finds its widgets through it.
        /// </summary>
        private static View FragmentView;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Set before AddPageItem, which reads the shared page name from Common.
            Common.TrackerPageSelected = "Visualizer: Choose Treatment Areas";
            Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, Common.Tracker.TrackingTreatmentSelections, "", "");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            FragmentView = inflater.Inflate(Resource.Layout.VisualizerSelections, container, false);
            // Called first so the screen always opens with the overlay hidden and the help button
            // shown, whatever the layout declares.
            CloseHelp();
            // The flags live in Common and survive navigation, so returning to this screen redraws
            // the earlier choices rather than starting blank.
            UpdateSelectionAreas();
            FragmentView.FindViewById<Button>(Resource.Id.btnHome).Click += btnHome_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnSelectAll).Click += btnSelectAll_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnClearAll).Click += btnClearAll_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnBack).Click += btnBack_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnHelp).Click += btnHelp_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnCloseHelp).Click += btnCloseHelp_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnContinue).Click += btnContinue_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnSmileLines).Click += btnSmileLines_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnVerticalLipLines).Click += btnVerticalLipLines_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnOralCommissures).Click += btnOralCommissures_Click;
            FragmentView.FindViewById<Button>(Resource.Id.btnMarionetteLines).Click += btnMarionetteLines_Click;
            // An empty click handler makes the help overlay clickable, so taps on it are consumed
            // by the overlay instead of reaching the area buttons beneath it.
            FragmentView.FindViewById<RelativeLayout>(Resource.Id.layHelpLoc2).Click += delegate { };
            return FragmentView;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            GC.Collect();
        }

        /// <summary>
        /// Swaps the help button for the overlay and records a separate tracker page for the help
        /// view; CloseHelp does the reverse swap.
        /// </summary>
        private void OpenHelp()
        {
            try
            {
                Button btnHelp = FragmentView.FindViewById<Button>(Resource.Id.btnHelp);
                btnHelp.Visibility = ViewStates.Invisible;
                RelativeLayout layHelpLoc2 = FragmentView.FindViewById<RelativeLayout>(Resource.Id.layHelpLoc2);
                layHelpLoc2.Visibility = ViewStates.Visible;
                // Overwrites the shared page name with the help variant before logging it.
                Common.TrackerPageSelected = "Visualizer: Choose Treatment Areas : Help";
                Common.Tracker.AddPageItem(Common.DeviceName, "Visualizer", Common.TrackerPageSelected, Common.Tracker.TrackingTreatmentSelections, "", "");
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError("VisualizerSelections", "OpenHelp", ex.Message);
            }
        }
        /// <summary>
        /// Hides the overlay and shows the help button again; used both at view creation and by the
        /// close button.
        /// </summary>
        private void CloseHelp()
        {
            try
            {
                RelativeLayout layHelpLoc2 = FragmentView.FindViewById<RelativeLayout>(Resource.Id.layHelpLoc2);
                layHelpLoc2.Visibility = ViewStates.Invisible;
                Button btnHelp = FragmentView.FindViewById<Button>(Resource.Id.btnHelp);
                btnHelp.Visibility = ViewStates.Visible;
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError("VisualizerSelections", "CloseHelp", ex.Message);
            }
        }
        /// <summary>
        /// Draws each area button from its flag. Each area has a drawable pair, and the
        /// higher-numbered one is used when the flag is true: for example Treatment_OralCommissures
        /// true gives btnvis21_iphone, false gives btnvis20_iphone. The same pairs are hard-coded
        /// in the select, clear and toggle methods, so a change to one pair must be made in all of
        /// them.
        /// </summary>
        private void UpdateSelectionAreas()
        {
            try
            {
                if (Common.Treatment_SmileLines)
                    FragmentView.FindViewById<Button>(Resource.Id.btnSmileLines).SetBackgroundResource(Resource.Drawable.btnvis31_iphone);
                else
                    FragmentView.FindViewById<Button>(Resource.Id.btnSmileLines).SetBackgroundResource(Resource.Drawable.btnvis30_iphone);
                if (Common.Treatment_VerticalLipLines)
                    FragmentView.FindViewById<Button>(Resource.Id.btnVerticalLipLines).SetBackgroundResource(Resource.Drawable.btnvis35_iphone);
                else
                    FragmentView.FindViewById<Button>(Resource.Id.btnVerticalLipLines).SetBackgroundResource(Resource.Drawable.btnvis34_iphone);
                if (Common.Treatment_OralCommissures)
                    FragmentView.FindViewById<Button>(Resource.Id.btnOralCommissures).SetBackgroundResource(Resource.Drawable.btnvis21_iphone);
                else
                    FragmentView.FindViewById<Button>(Resource.Id.btnOralCommissures).SetBackgroundResource(Resource.Drawable.btnvis20_iphone);
                if (Common.Treatment_MarionetteLines)
                    FragmentView.FindViewById<Button>(Resource.Id.btnMarionetteLines).SetBackgroundResource(Resource.Drawable.btnvis11_iphone);
                else
                    FragmentView.FindViewById<Button>(Resource.Id.btnMarionetteLines).SetBackgroundResource(Resource.Drawable.btnvis10_iphone);
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError("VisualizerSelections", "UpdateSelectionAreas", ex.Message);
            }
        }
        /// <summary>
        /// Sets all four flags and applies the same true-state drawables that UpdateSelectionAreas
        /// would choose, without calling it.
        /// </summary>
        private void SelectAllAreas()
        {
            try
            {
                Common.Treatment_SmileLines = true;
                Common.Treatment_VerticalLipLines = true;
                Common.Treatment_OralCommissures = true;
                Common.Treatment_MarionetteLines = true;
                FragmentView.FindViewById<Button>(Resource.Id.btnSmileLines).SetBackgroundResource(Resource.Drawable.btnvis31_iphone);
                FragmentView.FindViewById<Button>(Resource.Id.btnVerticalLipLines).SetBackgroundResource(Resource.Drawable.btnvis35_iphone);
                FragmentView.FindViewById<Button>(Resource.Id.btnOralCommissures).SetBackgroundResource(Resource.Drawable.btnvis21_iphone);
                FragmentView.FindViewById<Button>(Resource.Id.btnMarionetteLines).SetBackgroundResource(Resource.Drawable.btnvis11_iphone);
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError("VisualizerSelections", "SelectAllAreas", ex.Message);
            }
        }
        /// <summary>
        /// Clears all four flags and applies the false-state drawables, after which
        /// VerifyBeforeContinue will refuse to continue.
        /// </summary>
        private void ClearAllAreas()
        {
            try
            {
                Common.Treatment_SmileLines = false;
                Common.Treatment_VerticalLipLines = false;
                Common.Treatment_OralCommissures = false;
                Common.Treatment_MarionetteLines = false;
                FragmentView.FindViewById<Button>(Resource.Id.btnSmileLines).SetBackgroundResource(Resource.Drawable.btnvis30_iphone);
                FragmentView.FindViewById<Button>(Resource.Id.btnVerticalLipLines).SetBackgroundResource(Resource.Drawable.btnvis34_iphone);
                FragmentView.FindViewById<Button>(Resource.Id.btnOralCommissures).SetBackgroundResource(Resource.Drawable.btnvis20_iphone);
                FragmentView.FindViewById<Button>(Resource.Id.btnMarionetteLines).SetBackgroundResource(Resource.Drawable.btnvis10_iphone);
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError("VisualizerSelections", "ClearAllAreas", ex.Message);
            }
        }
        /// <summary>
        /// Flips one flag and redraws its button to match: if Treatment_SmileLines is false it
        /// becomes true and the button gets btnvis31_iphone; pressing again sets it back to false
        /// and btnvis30_iphone. The three methods below follow the same pattern for their own area
        /// and drawable pair.
        /// </summary>
        private void SmileLinesAction()
        {
            try
            {
                if (Common.Treatment_SmileLines)
                {
                    Common.Treatment_SmileLines = false;
                    FragmentView.FindViewById<Button>(Resource.Id.btnSmileLines).SetBackgroundResource(Resource.Drawable.btnvis30_iphone);
                }
                else
                {
                    Common.Treatment_SmileLines = true;
                    FragmentView.FindViewById<Button>(Resource.Id.btnSmileLines).SetBackgroundResource(Resource.Drawable.btnvis31_iphone);
                }
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError("VisualizerSelections", "SmileLinesAction", ex.Message);
            }
        }
        /// <summary>
        /// Same toggle for vertical lip lines, using btnvis34_iphone off and btnvis35_iphone on.
        /// </summary>
        private void VerticalLipLinesAction()
        {
            try
            {
                if (Common.Treatment_VerticalLipLines)
                {
                    Common.Treatment_VerticalLipLines = false;
                    FragmentView.FindViewById<Button>(Resource.Id.btnVerticalLipLines).SetBackgroundResource(Resource.Drawable.btnvis34_iphone);
                }
                else
                {
                    Common.Treatment_VerticalLipLines = true;
                    FragmentView.FindViewById<Button>(Resource.Id.btnVerticalLipLines).SetBackgroundResource(Resource.Drawable.btnvis35_iphone);
                }
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError("VisualizerSelections", "VerticalLipLinesAction", ex.Message);
            }
        }
        /// <summary>
        /// Same toggle for oral commissures, using btnvis20_iphone off and btnvis21_iphone on.
        /// </summary>
        private void OralCommissuresAction()
        {
            try
            {
                if (Common.Treatment_OralCommissures)
                {
                    Common.Treatment_OralCommissures = false;
                    FragmentView.FindViewById<Button>(Resource.Id.btnOralCommissures).SetBackgroundResource(Resource.Drawable.btnvis20_iphone);
                }
                else
                {
                    Common.Treatment_OralCommissures = true;
                    FragmentView.FindViewById<Button>(Resource.Id.btnOralCommissures).SetBackgroundResource(Resource.Drawable.btnvis21_iphone);
                }
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError("VisualizerSelections", "OralCommissuresAction", ex.Message);
            }
        }
        /// <summary>
        /// Same toggle for marionette lines, using btnvis10_iphone off and btnvis11_iphone on.
        /// </summary>
        private void MarionetteLinesAction()
        {
            try
            {
                if (Common.Treatment_MarionetteLines)
                {
                    Common.Treatment_MarionetteLines = false;
                    FragmentView.FindViewById<Button>(Resource.Id.btnMarionetteLines).SetBackgroundResource(Resource.Drawable.btnvis10_iphone);
                }
                else
                {
                    Common.Treatment_MarionetteLines = true;
                    FragmentView.FindViewById<Button>(Resource.Id.btnMarionetteLines).SetBackgroundResource(Resource.Drawable.btnvis11_iphone);
                }
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError("VisualizerSelections", "MarionetteLinesAction", ex.Message);
            }
        }

        /// <summary>
        /// Gatekeeper for the Continue button. Any single set flag passes: with only
        /// Treatment_MarionetteLines true the condition is true and VisualizerPhoto is pushed.
        /// </summary>
        private void VerifyBeforeContinue()
        {
            try
            {
                if (Common.Treatment_SmileLines || Common.Treatment_VerticalLipLines || Common.Treatment_OralCommissures || Common.Treatment_MarionetteLines)
                {
                    System.GC.Collect();
                    ((Frame)Activity).PushFragment(new VisualizerPhoto());
                    // The tracker event is recorded after the push call, so it is logged only when
                    // at least one area was chosen.
                    Common.Tracker.AddEventItem(Common.DeviceName, "event17", "", "", "", Common.Tracker.TrackingTreatmentSelections, "", "");
                }
                else
                {
                    // With no area chosen the user gets an alert and no navigation happens; the
                    // flags are left as they are.
                    new AlertNotification(Activity, "SYRONEX", "You must first select at least one area of treatment before you may continue.").ShowAlert();
                }
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError("VisualizerSelections", "VerifyBeforeContinue", ex.Message);
            }
        }
        private void btnHome_Click(object sender, EventArgs e)
        {
            ((Frame)Activity).PushFragment(new Home());
        }
        private void btnSelectAll_Click(object sender, EventArgs e)
        {
            SelectAllAreas();
        }
        private void btnClearAll_Click(object sender, EventArgs e)
        {
            ClearAllAreas();
        }
        /// <summary>
        /// Back builds a new VisualizerStart rather than reusing an earlier instance.
        /// </summary>
        private void btnBack_Click(object sender, EventArgs e)
        {
            ((Frame)Activity).PushFragment(new VisualizerStart());
        }
        private void btnContinue_Click(object sender, EventArgs e)
        {
            VerifyBeforeContinue();
        }
        private void btnHelp_Click(object sender, EventArgs e)
        {
            OpenHelp();
        }
        private void btnCloseHelp_Click(object sender, EventArgs e)
        {
            CloseHelp();
        }
        private void btnSmileLines_Click(object sender, EventArgs e)
        {
            SmileLinesAction();
        }
        private void btnVerticalLipLines_Click(object sender, EventArgs e)
        {
            VerticalLipLinesAction();
        }
        private void btnOralCommissures_Click(object sender, EventArgs e)
        {
            OralCommissuresAction();
        }
        private void btnMarionetteLines_Click(object sender, EventArgs e)
        {
            MarionetteLinesAction();
        }
    }
}
