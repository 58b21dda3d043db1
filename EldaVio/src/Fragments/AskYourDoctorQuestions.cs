/*
 * Shows one question at a time from state held in AskYourDoctorQuestionsExtension. Left and Right
 * ask that state to step by -1 or +1, and ToggleQuestion then redraws from its QuestionNo and
 * QuestionText, showing the matching indicator and label and recording a page view for that
 * question. Home pushes the home screen, and Send pushes the email screen before recording the
 * click with the current number. Every handler finds its views through the static inflated view,
 * so ToggleQuestion relies on OnCreateView having run first.
 */
#region Using Statements
using System;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using MobileFramework;
using MobileFramework.Controllers;
using EldaVio.Activities;
using EldaVio.Framework;
#endregion

namespace EldaVio.Fragments
{
    /// <summary>
    /// Question browser: Left/Right step through five questions, showing one indicator and the
    /// current question text.
    /// </summary>
    public class AskYourDoctorQuestions : Fragment 
    {
        #region Variable Declarations
        /// <summary>
        /// Static, so it is shared by every instance and replaced on each OnCreateView; the
        /// handlers and ToggleQuestion read views through this field rather than through the
        /// fragment's own view.
        /// </summary>
        static View FragmentView;
        #endregion
        //-------------------------------------------------------------------------------------------------------------
        #region General Procedures
        public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// The page is tracked as Q1 whatever QuestionNo holds, and nothing is redrawn here or
			// in OnCreateView, so the question and indicator seen at first come from the layout
			// itself.
			Common.TrackerPageSelected = "Ask Your Doctor: Q1";
            Common.Tracker.AddPageItem(Common.DeviceName, "Ask Your Doc", Common.TrackerPageSelected, "", "", "");
		}

		public override View OnCreateView(LayoutInflater inflater,
            ViewGroup container,
            Bundle savedInstanceState)
        {
            FragmentView = inflater.Inflate(Resource.Layout.AskYourDoctorQuestions, container, false);

            // Set OnClick Events
            FragmentView.FindViewById<Button>(Resource.Id.btnHome).Click += btnHome_Click;
            // Goes to the email entry screen; the question number is tracked after the push.
            FragmentView.FindViewById<Button>(Resource.Id.btnSendQuestions).Click += btnSendQuestions_Click;
            // Left and Right only forward to the public step methods, which hold the actual step
            // and redraw.
            FragmentView.FindViewById<Button>(Resource.Id.btnLeft).Click += btnLeft_Click;
			FragmentView.FindViewById<Button>(Resource.Id.btnRight).Click += btnRight_Click;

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
		private void btnSendQuestions_Click(object sender, EventArgs e)
		{
			((Frame)Activity).PushFragment(new AskYourDoctorEmailResults());
			// QuestionNo is read after the push, so it is the number current when the button was
			// pressed.
			Common.TrackerPageSelected = "Ask Your Doctor: Q" + AskYourDoctorQuestionsExtension.QuestionNo.ToString() + " : Send Yourself Questions Click";
			Common.Tracker.AddPageItem(Common.DeviceName, "Ask Your Doc", Common.TrackerPageSelected, "", "", "");
		}
		private void btnLeft_Click(object sender, EventArgs e)
		{
			QuestionLeft();
		}
		private void btnRight_Click(object sender, EventArgs e)
		{
			QuestionRight();
		}
        #endregion
        //-------------------------------------------------------------------------------------------------------------
        #region Public Procedures
		public void QuestionLeft()
		{
			// The extension holds the question number and text; this screen only renders what it
			// sets.
			AskYourDoctorQuestionsExtension.QuestionSetup(-1);
			// The redraw has to follow QuestionSetup, because ToggleQuestion reads the number and
			// text that the step has just set.
			ToggleQuestion();
		}
		public void QuestionRight()
		{
			AskYourDoctorQuestionsExtension.QuestionSetup(1);
			ToggleQuestion();
		}
		/// <summary>
		/// Hides all five indicators, then shows only the one for the current number; any number
		/// outside 1 to 5 leaves all hidden and the text unchanged.
		/// </summary>
		public void ToggleQuestion()
		{
			try
			{
				// If an id is absent from the layout, FindViewById returns null and the first
				// visibility change throws; the catch below logs it.
				RelativeLayout qol1 = FragmentView.FindViewById<RelativeLayout>(Resource.Id.qol1);
				RelativeLayout qol2 = FragmentView.FindViewById<RelativeLayout>(Resource.Id.qol2);
				RelativeLayout qol3 = FragmentView.FindViewById<RelativeLayout>(Resource.Id.qol3);
				RelativeLayout qol4 = FragmentView.FindViewById<RelativeLayout>(Resource.Id.qol4);
				RelativeLayout qol5 = FragmentView.FindViewById<RelativeLayout>(Resource.Id.qol5);
				TextView lblQuestion = FragmentView.FindViewById<TextView>(Resource.Id.lblQuestion);
				// Invisible rather than Gone keeps each hidden indicator's space in the layout, so
				// the row does not shift when a different one is shown.
				qol1.Visibility = ViewStates.Invisible;
				qol2.Visibility = ViewStates.Invisible;
				qol3.Visibility = ViewStates.Invisible;
				qol4.Visibility = ViewStates.Invisible;
				qol5.Visibility = ViewStates.Invisible;

				// Each case shows its own indicator, copies QuestionText into the label and tracks
				// the page by number; for example, QuestionNo 3 shows qol3 and tracks "Ask Your
				// Doctor: Q3".
				switch (AskYourDoctorQuestionsExtension.QuestionNo)
				{
					case 1:
						qol1.Visibility = ViewStates.Visible;
						lblQuestion.Text = AskYourDoctorQuestionsExtension.QuestionText;
						Common.TrackerPageSelected = "Ask Your Doctor: Q1";
						Common.Tracker.AddPageItem(Common.DeviceName, "Ask Your Doc", Common.TrackerPageSelected, "", "", "");

						break;
					case 2:
						qol2.Visibility = ViewStates.Visible;
						lblQuestion.Text = AskYourDoctorQuestionsExtension.QuestionText;
						Common.TrackerPageSelected = "Ask Your Doctor: Q2";
						Common.Tracker.AddPageItem(Common.DeviceName, "Ask Your Doc", Common.TrackerPageSelected, "", "", "");

						break;
					case 3:
						qol3.Visibility = ViewStates.Visible;
						lblQuestion.Text = AskYourDoctorQuestionsExtension.QuestionText;
						Common.TrackerPageSelected = "Ask Your Doctor: Q3";
						Common.Tracker.AddPageItem(Common.DeviceName, "Ask Your Doc", Common.TrackerPageSelected, "", "", "");

						break;
					case 4:
						qol4.Visibility = ViewStates.Visible;
						lblQuestion.Text = AskYourDoctorQuestionsExtension.QuestionText;
						Common.TrackerPageSelected = "Ask Your Doctor: Q4";
						Common.Tracker.AddPageItem(Common.DeviceName, "Ask Your Doc", Common.TrackerPageSelected, "", "", "");

						break;
					case 5:
						qol5.Visibility = ViewStates.Visible;
						lblQuestion.Text = AskYourDoctorQuestionsExtension.QuestionText;
						Common.TrackerPageSelected = "Ask Your Doctor: Q5";
						Common.Tracker.AddPageItem(Common.DeviceName, "Ask Your Doc", Common.TrackerPageSelected, "", "", "");
						// Reaching the fifth question also records event13, each time it is shown.
						Common.Tracker.AddEventItem(Common.DeviceName, "event13", "", "", "", "", "", "");

						break;
				}
			}
			catch (Exception e)
			{
				// A failure after the hide step leaves every indicator hidden, because the catch
				// only logs the message with the class and method names.
				ErrorHandling.LogError("AskYourDoctorQuestions", "ToggleQuestion", e.Message);
			}
		}
        #endregion
        //-------------------------------------------------------------------------------------------------------------
        #region Private Procedures
        #endregion
    }
}
