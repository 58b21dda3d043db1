/*
 * Same stepping scheme for tips: one static tip position from 1 to 5 and its "Tip n of 5" label,
 * shared app-wide and updated together.
 */
using System;
using MobileFramework;

namespace MobileFramework.Controllers
{
    public class TreatmentTipsExtension
    {
        public static int TipNo = 1;
        public static string TipText = "";

        /// <summary>
        /// Sums below 1 become 5 and above 5 become 1, so 5 with +1 gives 1, and 2 with -4 gives -2
        /// and then 5.
        /// </summary>
        public static void TipSetup(int tipmovement)
        {
            try
            {
                TipNo = TipNo + tipmovement;
                if (TipNo < 1)
                    TipNo = 5;
                if (TipNo > 5)
                    TipNo = 1;
                switch (TipNo)
                {
                    case 1: TipText = "Tip 1 of 5"; break;
                    case 2: TipText = "Tip 2 of 5"; break;
                    case 3: TipText = "Tip 3 of 5"; break;
                    case 4: TipText = "Tip 4 of 5"; break;
                    case 5: TipText = "Tip 5 of 5"; break;
                }
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError("TreatmentTips", "TipSetup", ex.Message);
            }
        }
    }
}
