/*
 * Appends one-line error entries to a text file in the app location, trims the file to the 50
 * newest lines, and swallows every failure so logging never throws to callers.
 */
using System;
using System.IO;

namespace MobileFramework
{
    public class ErrorHandling
    {
        public static string LogFile
        {
            get { return Path.Combine(Common.AppLocation, "syronex_apperrors.txt"); }
        }

        public static void LogError(string pClass, string pMethod, string pError)
        {
            try
            {
                // Newlines become "/n" so each entry stays on one line, which the trimming count
                // relies on.
                string logtext = "Version=" + Common.AppVersion + "|"
                    + "DateTime=" + DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt") +  "|"
                    + "Class="+ pClass + "|"
                    + "Method=" + pMethod + "|"
                    + "Error=" + pError.Replace("\n", "/n");

                //cutting the log to a certain amount of entries
                StreamReader sr;
                string text = "";
                int lines, i;
                lines = File.Exists(LogFile) ? File.ReadAllLines(LogFile).Length : 0;
                try 
	            {
                    sr = new StreamReader(LogFile);
                    // With 60 lines it skips 11 and keeps 49, so the new entry makes 50; a missing
                    // file throws at the reader above and leaves text empty.
                    for (i = 0; i <= lines - 50; i++) //skipping the oldest lines and keeping the most recent ones
                        sr.ReadLine();
                    text = sr.ReadToEnd();
                    sr.Close();
	            }
                catch { }

                text = text + Environment.NewLine + logtext;
                StreamWriter sw = new StreamWriter(LogFile);
                sw.Write(text);
                sw.Flush();
                sw.Close();
            }
            catch { }
        }
}
}
