/*
 * Holds one app-wide question position from 1 to 5 and its "Question n of 5" label, both static,
 * updated together by stepping the position and wrapping at the ends.
 */
using System;
using MobileFramework;

namespace MobileFramework.Controllers
{
    public class AskYourDoctorQuestionsExtension
    {
        public static int QuestionNo = 1;
        public static string QuestionText = "";

        /// <summary>
        /// Out-of-range sums snap to the far end: 1 with -1 gives 5, but 4 with +3 gives 7 and then
        /// 1, not 2; a step of 0 only refreshes the label.
        /// </summary>
        public static void QuestionSetup(int qmovement)
        {
            try
            {
                QuestionNo = QuestionNo + qmovement;
                if (QuestionNo < 1)
                    QuestionNo = 5;
                if (QuestionNo > 5)
                    QuestionNo = 1;
                switch (QuestionNo)
                {
                    case 1: QuestionText = "Question 1 of 5"; break;
                    case 2: QuestionText = "Question 2 of 5"; break;
                    case 3: QuestionText = "Question 3 of 5"; break;
                    case 4: QuestionText = "Question 4 of 5"; break;
                    case 5: QuestionText = "Question 5 of 5"; break;
                }
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError("AskYourDoctorQuestions", "QuestionSetup", ex.Message);
            }
        }

    }
}
