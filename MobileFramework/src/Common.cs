/*
 * Holds process-wide static state and a few helpers for the rest of the app. LoadAppSettings fills
 * device details, service addresses and the session token, and it creates the tracker; everything
 * else here reads that state, so it must run first. ConstructTreatmentSelections turns the four
 * treatment flags into the code segment at the end of the visualize URL, and it also records
 * readable labels on the tracker as a side effect. InternetAvailable probes the service at
 * BaseAddress. The long string fields hold display text and query-string fragments that this class
 * does not read itself.
 */
using System;
using System.Net.Sockets;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Graphics;
using Android.Hardware;
using Android.Net;
using Android.Provider;
using Android.OS;
using Android.Graphics.Drawables;

namespace MobileFramework
{
	/// <summary>
	/// Process-wide state filled by LoadAppSettings, together with the treatment flags that build
	/// the visualize URL.
	/// </summary>
	public class Common
	{

        /// <summary>
        /// Set from the applocation argument at the start of LoadAppSettings, before any settings
        /// file work, so it keeps its value even if that work fails.
        /// </summary>
        public static string AppLocation { get; set; }

        public static string DeviceName { get; set; }

        public static string DeviceType { get; set; }

        public static string OSVersion { get; set; }

        public static string AppVersion { get; set; }

        /// <summary>
        /// Sent as a path segment of the visualize URL, between the encrypted token and the
        /// treatment codes.
        /// </summary>
        public static string AppTag { get; set; }

        public static bool HasCamera { get; set; }

        /// <summary>
        /// Taken from the WebServiceURLProduction setting, or "" if that name is absent. The
        /// visualize request appends "visualize/" by plain concatenation, so the stored value needs
        /// a trailing slash there, while InternetAvailable goes through Path.Combine and works
        /// either way.
        /// </summary>
        public static string BaseAddress { get; set; }

        public static string FindADoctorURL { get; set; }

        public static string AboutSyronexURL { get; set; }

        /// <summary>
        /// "" means no token is loaded. The defaults list seeds the Token setting as "", so on
        /// first run this stays empty until RequestVisualizePhoto generates a GUID.
        /// </summary>
        public static string Token { get; set; }

        /// <summary>
        /// LoadAppSettings sets this to false as its last step, but only when no earlier step
        /// threw.
        /// </summary>
        public static bool ResetToken { get; set; }

        /// <summary>
        /// Read when LoadAppSettings builds Tracker, so the tracker gets whatever value this holds
        /// at that moment.
        /// </summary>
        public static string TrackingAccount { get; set; }

        /// <summary>
        /// Created in LoadAppSettings. Until then it is null, and ConstructTreatmentSelections
        /// fails into its catch and returns "".
        /// </summary>
        public static TrackingLogPusher Tracker { get; set; }

        public static JumpTapItemTracker JumpTap { get; set; }

        public static string TrackerPageSelected { get; set; }

        /// <summary>
        /// Each of the four flags, while true, adds one code to the visualize URL in
        /// ConstructTreatmentSelections. All start out false.
        /// </summary>
        public static bool Treatment_SmileLines { get; set; }

        public static bool Treatment_VerticalLipLines { get; set; }

        public static bool Treatment_OralCommissures { get; set; }

        public static bool Treatment_MarionetteLines { get; set; }

        /// <summary>
        /// The order matters here. The file paths must be set before the defaults are verified, and
        /// the defaults must exist before any value is read.
        /// </summary>
        public static void LoadAppSettings(string applocation,
            string devicename,
            string devicetype,
            string osversion,
            string appversion,
            string apptag)
        {
            // One try covers every step, so an exception partway leaves the later fields at their
            // earlier values. For example, a failure before the Tracker step leaves Tracker null
            // and Token "".
            try
            {
                Common.AppLocation = applocation;
                Common.DeviceName = devicename;
                Common.DeviceType = devicetype;
                Common.OSVersion = osversion;
                Common.AppVersion = appversion;
                Common.AppTag = apptag;

                // This must come first because it sets both file paths that every later
                // AppSettings call reads.
                AppSettings.CheckAppSettingsFile();

                List<string> checksettings = new List<string>();

                // Each entry is "Name|default". An empty default, as in "Token|", stores an
                // element with an empty value. Existing names are left alone, so a stored token or
                // a "JumpTapTracked" value of true survives restarts.
                checksettings.Add("Token|");
                checksettings.Add("ResultsTimestamp|");
                checksettings.Add("BrilliantDistinctionsURL|http://www.brand.example/views/brilliant-distinctions/?cid=juv_app_bd");
                checksettings.Add("PrivacyPolicyURL|http://www.vendor.example/privacy_and_terms/index.html?cid=juv_app_safety");
                checksettings.Add("InstallationDate|");
                checksettings.Add("JumpTapTracked|false");
                checksettings.Add("TrackingURL|http://namespace.112.2o7.net/b/ss/ll/6");
                checksettings.Add("JumpTapURL|http://sa.jumptap.com/a/conversion?idfa=<adid>&hid=<hid>&app=<appid>&event=<converttype>&date=<installdate>&os-version=<osversion>&model=<device>");

                // Runs before any GetSetting call, so the seeded names (TrackingURL,
                // InstallationDate, Token) are present when read below.
                AppSettings.VerifyNewSettings(checksettings);
                
                // Only the production URL is read here. Neither URL name is in the defaults list,
                // so an absent name gives "".
                Common.BaseAddress = AppSettings.GetSetting("WebServiceURLProduction");
                
                // These two names are also not seeded, so they read as "" when the file lacks
                // them.
                Common.FindADoctorURL = AppSettings.GetSetting("FindADoctorURL");
                Common.AboutSyronexURL = AppSettings.GetSetting("AboutSyronexURL");
                // Cleared first, so a failure later in this method leaves an empty token.
                // RequestVisualizePhoto then creates a new one.
                Common.Token = "";

                //tracking
                Common.Tracker = new TrackingLogPusher(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "syronex_tracking.txt", Common.TrackingAccount, AppSettings.GetSetting("TrackingURL"));
                
                //installation date
                if(AppSettings.GetSetting("InstallationDate") == "")
                {
                  // The value is written only once, on the first launch that finds it empty.
                  AppSettings.SaveSetting("InstallationDate", DateTime.Now.ToString("yyyyMMddHHmmss"));  
                }

                // Creates an empty log file if none exists. Close releases the handle straight
                // away so later writes can open the file.
                if (!File.Exists(ErrorHandling.LogFile)) { File.Create(ErrorHandling.LogFile).Close(); }

                // The token is read back last. A stored "" leaves it empty, and
                // RequestVisualizePhoto then creates a fresh one.
                Common.Token = AppSettings.GetSetting("Token");

                // Reached only when every step above succeeded.
                Common.ResetToken = false;

            }
            catch (Exception ex)
            {
                // The failure is only logged and the method returns normally, so callers cannot
                // tell a partial load from a full one.
                ErrorHandling.LogError("Common", "LoadAppSettings", ex.Message);
            }
        }
        
        /// <summary>
        /// Any exception or null result counts as offline. The check costs a full request to the
        /// service.
        /// </summary>
        public static bool InternetAvailable()
        {
            // The probe hits the service itself, so an empty or malformed BaseAddress makes the
            // Uri constructor throw and counts as offline.
            try
            {
                WebData test = new WebData(10000);
                // Path.Combine adds a separator when BaseAddress has no trailing slash.
                System.Uri url = new System.Uri(System.IO.Path.Combine(Common.BaseAddress, "getdata?n=1"));
                // DownloadData blocks until the reply or a failure arrives, so this method should
                // not be called on the UI thread.
                Byte[] data = test.DownloadData(url);

                // Only null counts as offline. Any byte array, even an empty one, is treated as
                // online.
                if (data == null) { return false; }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        
        /// <summary>
        /// Returns false for a non-matching address and also for null, because Regex.IsMatch throws
        /// on null input and the catch keeps lReturn false.
        /// </summary>
        public static bool ValidateEmail(string pEmailAddress)
        {
            bool lReturn = false;

            try
            {
                // The local part and each domain label must start and end with a letter or digit.
                // The final label must be 2 to 9 letters.
                string pattern = @"^([0-9a-zA-Z]([-\.\w]*[0-9a-zA-Z])?@([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,9})$";
                lReturn = Regex.IsMatch(pEmailAddress, pattern);
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError("Common", "ValidateEmail", ex.Message);
            }

            return lReturn;
        }

        public static void FindADoctorAction(string data, string devicename) 
        {

        }

        #region static variables

        /// <summary>
        /// Each selected area adds a code ending in '|' in a fixed order. Example: smile lines and
        /// marionette lines give "SL|ML|", and the tracker gets "smile line,marionette". With
        /// nothing selected the result is "", so the URL path ends in '/'. If Tracker is null, the
        /// error is logged and "" is returned.
        /// </summary>
        public static string ConstructTreatmentSelections()
        {
            // The try also guards the tracker write, so a null Tracker produces "" instead of an
            // exception.
            try
            {
                // Holds human-readable labels for the tracker. It is built in the same order as
                // the URL codes.
                List<string> lvideos = new List<string>();
                string lTreatmentSelections = "";

                // The codes always follow this fixed order (SL, VL, OC, ML), however the user
                // selected them, so equal selections give equal URLs.
                if (Common.Treatment_SmileLines) 
                { 
                    lvideos.Add("smile line");
                    lTreatmentSelections += "SL|";
                }
                if (Common.Treatment_VerticalLipLines)
                {
                    lvideos.Add("vertical lip line");
                    lTreatmentSelections += "VL|";
                }
                if (Common.Treatment_OralCommissures) 
                { 
                    lvideos.Add("corner");
                    lTreatmentSelections += "OC|";
                }
                if (Common.Treatment_MarionetteLines)
                {
                    lvideos.Add("marionette");
                    lTreatmentSelections += "ML|";
                }

                // Each call overwrites the tracker's previous value. With nothing selected,
                // string.Join on the empty list stores "".
                Common.Tracker.TrackingTreatmentSelections = string.Join(",", lvideos);

                // The trailing '|' after every code stays in the string and becomes part of the
                // last URL path segment.
                return lTreatmentSelections;
                
            }
            catch (Exception ex)
            {
                // On this path the tracker field keeps whatever value it held before the call.
                ErrorHandling.LogError("Common", "ConstructTreatmentSelections", ex.Message);
                return "";
            }
        }

        /// <summary>
        /// One opening paragraph followed by the same text as FrameISIContent. An edit to the
        /// shared part has to be made in both fields. The text uses "\n\n" between paragraphs and
        /// "\n- " for list items.
        /// </summary>
        public static string TermsContent = "TALBEREL® Treatment Visualizer is an app developed for illustrative, demonstrative, and entertainment purposes only, as a way to help you with your TALBEREL® treatment decision and visualize how you may look with TALBEREL® treatment. The results displayed in the app may not reflect actual results. Only your doctor can determine whether TALBEREL® is an appropriate treatment for you.\n\nTALBEREL® XC Important Information\n\nIndication\n\nTALBEREL® injectable gel is injected into areas of facial tissue where moderate to severe facial wrinkles and folds occur to temporarily add volume to the skin, which may give the appearance of a smoother surface.\n\nIMPORTANT SAFETY INFORMATION\n\nYour physician will ask about your medical history to determine if you are an appropriate candidate for treatment. The product should not be used in patients who have:\n- Severe allergies marked by a history of anaphylaxis or history or presence of multiple severe allergies\n- A history of allergies to lidocaine or Gram-positive bacterial proteins\n\nThe safety and effectiveness for the treatment of areas other than facial wrinkles and folds (such as lips) have not been established in controlled clinical studies.\n\nThe following are important treatment considerations for you to discuss with your physician and understand in order to help avoid unsatisfactory results and complications:\n- Patients who are using substances that can prolong bleeding, such as aspirin or ibuprofen, as with any injection, may experience increased bruising or bleeding at injection site. You should inform your physician before treatment if you are using these types of substances\n- If laser treatment, chemical peeling, or any other procedure based on active dermal response is considered after treatment with TALBEREL®, there is a possible risk of an inflammatory reaction at the treatment site\n- TALBEREL® injectable gel should be used with caution in patients on immunosuppressive therapy, or therapy used to decrease the body's immune response, as there may be an increased risk of infection\n- The safety for use during pregnancy, in breast-feeding females, or in patients under 18 years has not been established\n- The safety in patients with a history of excessive scarring (e.g., hypertrophic scarring and keloid formations) and pigmentation disorders has not been studied\n\nMost side effects are mild or moderate in nature, and their duration is short lasting (7 days or less). The most common side effects include, but are not limited to, temporary injection-site reactions such as: redness, pain/tenderness, firmness, swelling, lumps/bumps, bruising, itching, and discoloration.\n\nAs with all skin-injection procedures, there is a risk of infection.\n\nTo report a problem with TALBEREL®, please call Sybemex Product Surveillance at 1-800-555-0100.\n\nFor more information, please see the About Safety page at www.brand.example or call the Sybemex Product Support line at 1-800-555-0101.\n\nTALBEREL® injectable gel is available by prescription only.";

        /// <summary>
        /// Public static and not readonly, so any code can reassign it at run time.
        /// </summary>
        public static string FrameISIContent = "TALBEREL® XC Important Information\n\nIndication\n\nTALBEREL® injectable gel is injected into areas of facial tissue where moderate to severe facial wrinkles and folds occur to temporarily add volume to the skin, which may give the appearance of a smoother surface.\n\nIMPORTANT SAFETY INFORMATION\n\nYour physician will ask about your medical history to determine if you are an appropriate candidate for treatment. The product should not be used in patients who have:\n- Severe allergies marked by a history of anaphylaxis or history or presence of multiple severe allergies\n- A history of allergies to lidocaine or Gram-positive bacterial proteins\n\nThe safety and effectiveness for the treatment of areas other than facial wrinkles and folds (such as lips) have not been established in controlled clinical studies.\n\nThe following are important treatment considerations for you to discuss with your physician and understand in order to help avoid unsatisfactory results and complications:\n- Patients who are using substances that can prolong bleeding, such as aspirin or ibuprofen, as with any injection, may experience increased bruising or bleeding at injection site. You should inform your physician before treatment if you are using these types of substances\n- If laser treatment, chemical peeling, or any other procedure based on active dermal response is considered after treatment with TALBEREL®, there is a possible risk of an inflammatory reaction at the treatment site\n- TALBEREL® injectable gel should be used with caution in patients on immunosuppressive therapy, or therapy used to decrease the body's immune response, as there may be an increased risk of infection\n- The safety for use during pregnancy, in breast-feeding females, or in patients under 18 years has not been established\n- The safety in patients with a history of excessive scarring (e.g., hypertrophic scarring and keloid formations) and pigmentation disorders has not been studied\n\nMost side effects are mild or moderate in nature, and their duration is short lasting (7 days or less). The most common side effects include, but are not limited to, temporary injection-site reactions such as: redness, pain/tenderness, firmness, swelling, lumps/bumps, bruising, itching, and discoloration.\n\nAs with all skin-injection procedures, there is a risk of infection.\n\nTo report a problem with TALBEREL®, please call Sybemex Product Surveillance at 1-800-555-0100.\n\nFor more information, please see the About Safety page at www.brand.example or call the Sybemex Product Support line at 1-800-555-0101.\n\nTALBEREL® injectable gel is available by prescription only.";

        /// <summary>
        /// Plain text laid out with the same "\n\n" paragraph breaks as the fields above.
        /// </summary>
        public static string FrameInfoContent = "Privacy Policy\n\nBY INSTALLING, USING OR OTHERWISE ACCESSING THE APPLICATION FROM ANY DEVICE, MOBILE OR OTHERWISE, YOU ARE AGREEING TO ABIDE BY THE TERMS AND CONDITIONS OF THIS PRIVACY POLICY. IF YOU DO NOT AGREE TO THESE TERMS AND CONDITIONS, DO NOT DOWNLOAD AND/OR ACCESS OUR APPLICATION.\n\nThis privacy policy governs your use of a TALBEREL Treatment Visualizer (\"App\") on a mobile device. The Application includes various features and content that are offered and delivered to you by Sybemex.\n\nSybemex is committed to protecting your privacy and safety rights while using the Application. Sybemex enforces the following strict privacy practices:\n\nNo Spyware Policy — The App does not collect or transmit personally identifiable information and does not monitor your personal use of the App.\n\nThe App sends unidentifiable and non-personal statistical data to enable quality assurance and improve support processes. Such non-personal data includes unidentifiable usage of the App (for example; information about your device, your carrier and/or mobile software application platform statistical usage data, and device specific technical events such as software crashes or errors).\n\nWhen You are on a mobile device, You are using a third party to access the internet and/or the application. All requests must be sent through Your mobile carrier's network and the carrier may have access to it. For information regarding the carrier's treatment of Your information, You must review Your carrier's privacy policies. Sybemex has no control over the policies that may be applied by Your carrier.\n\nFeatures and Content — Sybemex may choose to add features or content to the App. In the event that such features or content may require the collection of your personally identifiable information (for example: your login credentials tracking Your location, information about content you use on the web, etc.) Sybemex, or the third parties providing the content must present to you a clear disclosure of the information that will be collected and you should have the opportunity to decide whether or not to share such information or alternatively not use or remove the content before the information is collected. Sybemex encourages you to read the terms of service and privacy policies offered prior to using any of the content or features. Please note that Sybemex does not collect any personal information from you other than as described in this policy unless Sybemex specifically asks and You expressly grant permission.\n\nNo Adware Policy — You will not be required to view obtrusive ads in order to use the App.\n\nUnobtrusive — The App does not enable other software applications to access data stored on your mobile device or in your personal online accounts. Changing your mobile device preferences, modifying web pages that you visit or accepting third party offers is not required in order to use the App. You may voluntarily opt to change your search preferences (if applicable), add components or accept notifications, offers or other features.\n\nEasy uninstall — Mobile app users can easily uninstall the mobile app at any time by using the standard uninstall processes as may be available as part of your mobile device or via the mobile application marketplace or network.\n\nFull control — You have full control over the Application and can modify your preferences at any time. You can easily deactivate or close the application at any time.\n\nReport — If you have a reason to believe that your rights have been infringed upon while using the Application, please contact Sybemex.\n\n©2013 Sybemex, Inc. ® and ™ marks owned by Sybemex, Inc. TALBEREL® mark owned by Sybemex Industries SAS. All other trademarks are the property of their respective owners. APC63JC13";

        /// <summary>
        /// A name=value query-string fragment with no leading '?' or '&amp;'. The caller has to add
        /// the separator when joining it to FindADoctorURL.
        /// </summary>
        public static string HomeFindADoctorURLData = "cid=juv_app_misc_fad";

        public static string VisualizerFindADoctorURLData = "cid=juv_app_results_fad";

        /// <summary>
        /// Holds the same value as HomeFindADoctorURLData, while the visualizer variant differs.
        /// </summary>
        public static string AskDoctorFindADoctorURLData = "cid=juv_app_misc_fad";

        #endregion

	}
}
