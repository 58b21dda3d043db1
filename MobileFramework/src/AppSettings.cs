/*
 * Keeps name/value settings in an XML file whose Application root holds Setting elements, each
 * with a SettingName and a SettingValue child. CheckAppSettingsFile must run first: it sets the
 * two file paths and copies the bundled file from the current directory into the personal folder
 * when no copy is there yet. After that, reads and writes use the personal copy. VerifyNewSettings
 * adds entries that are missing, and CheckServiceURLChange pulls two URL values from the bundled
 * file into the copy. Every method logs and swallows its exceptions, so callers see only an empty
 * string, a false or no change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;

namespace MobileFramework
{
	/// <summary>
	/// Projection target for the LINQ queries below; it is not part of the public API.
	/// </summary>
	internal class Setting
    {
		public Setting()
		{
		}
		
		public Setting(string pSettingName, string pSettingValue)
		{
            this.SettingName = pSettingName;
            this.SettingValue = pSettingValue;
		}
        public string SettingName { get; set; }
        public string SettingValue { get; set; }
    }

	public class AppSettings
	{
        /// <summary>
        /// Both paths stay null until CheckAppSettingsFile runs; before then every load fails and
        /// is logged.
        /// </summary>
        public static string ContentAppSettingsFile { get; set; }
        public static string CurrentAppSettingsFile { get; set; }

        /// <summary>
        /// Each entry has the form "Name|Value", for example "Theme|Dark", and is saved only when
        /// no setting with that name exists, so existing values are never overwritten. An entry
        /// without '|' throws at index 1; the try wraps the whole loop, so the entries after it are
        /// skipped.
        /// </summary>
        public static void VerifyNewSettings(List<string> checksettings)
        {
            try
            {
                foreach (string lsetting in checksettings)
                {
                    string[] larraysetting = lsetting.Split('|');

                    if (!AppSettings.CheckExistingSetting(larraysetting[0]))
                    {
                        AppSettings.SaveSetting(larraysetting[0], larraysetting[1]);
                    }

                }
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError("AppSettings", "VerifyNewSettings", ex.Message);
            }
        }

        public static void CheckAppSettingsFile()
        {
            try
            {
                string lFilename = "appSettings.xml";
                AppSettings.ContentAppSettingsFile = Path.Combine(Environment.CurrentDirectory, lFilename);
                AppSettings.CurrentAppSettingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), lFilename);

                // The copy is made only once, so later edits to the personal copy survive
                // restarts.
                if (!File.Exists(AppSettings.CurrentAppSettingsFile)) { File.Copy(AppSettings.ContentAppSettingsFile, AppSettings.CurrentAppSettingsFile); }
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError("AppSettings", "CheckAppSettingsFile", ex.Message);
            }

        }

        /// <summary>
        /// Only these two URL settings are forced to match the bundled file; every other setting
        /// keeps its value in the personal copy. A URL missing from the bundled file reads as ""
        /// and, if the copy holds a value, overwrites it with "".
        /// </summary>
        public static void CheckServiceURLChange()
        {
            try
            {
                //check debug URL
                string lDebugCurrent = AppSettings.GetSetting(AppSettings.CurrentAppSettingsFile, "WebServiceURLDebug");
                string lDebugContent = AppSettings.GetSetting(AppSettings.ContentAppSettingsFile, "WebServiceURLDebug");

                //check production URL
                string lCurrent = AppSettings.GetSetting(AppSettings.CurrentAppSettingsFile, "WebServiceURLProduction");
                string lContent = AppSettings.GetSetting(AppSettings.ContentAppSettingsFile, "WebServiceURLProduction");

                if (lDebugCurrent != lDebugContent)
                {
                    AppSettings.SaveSetting("WebServiceURLDebug", lDebugContent);
                }

                if (lCurrent != lContent)
                {
                    AppSettings.SaveSetting("WebServiceURLProduction", lContent);
                }
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError("AppSettings", "CheckServiceURLChange", ex.Message);
            }
        }


        /// <summary>
        /// Acts as an upsert: the first element with that name is removed and a new one is appended
        /// at the end. Updating a setting therefore moves it to the last position. Any further
        /// duplicates with the same name stay in the file.
        /// </summary>
        public static void SaveSetting(string pSettingName, string pSettingValue)
        {
            try
            {
                var XMLDoc = XDocument.Load(CurrentAppSettingsFile);

                var settings = from setting in XMLDoc.Descendants("Setting")
                               where setting.Element("SettingName").Value.Equals(pSettingName)
                               select setting;

                XElement delsetting = settings.FirstOrDefault();
                
                // The removal is saved to disk on its own, so if the append below fails, for
                // example because the root is not named Application, the setting is left deleted.
                if (delsetting != null)
                {
                    delsetting.Remove();
                    XMLDoc.Save(AppSettings.CurrentAppSettingsFile);
                }

                XElement newcurrent =
                    new XElement("Setting",
                        new XElement("SettingName", pSettingName),
                        new XElement("SettingValue", pSettingValue));

                XMLDoc.Element("Application").Add(newcurrent);
                XMLDoc.Save(AppSettings.CurrentAppSettingsFile);
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError("AppSettings", "SaveSetting", ex.Message);
            }
        }


        /// <summary>
        /// Matches names exactly and case-sensitively, like the other lookups. A Setting element
        /// without a SettingName child throws, which is logged and yields false.
        /// </summary>
        public static bool CheckExistingSetting(string pSettingName)
        {
            try
            {
                var XMLDoc = XDocument.Load(CurrentAppSettingsFile);

                var settings = from setting in XMLDoc.Descendants("Setting")
                               where setting.Element("SettingName").Value.Equals(pSettingName)
                               select new Setting
                               {
                                   SettingName = setting.Element("SettingName").Value,
                                   SettingValue = setting.Element("SettingValue").Value
                               };

                Setting lsetting = settings.FirstOrDefault();
                
                if (lsetting != null) { return true; }
                else { return false; }
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError("AppSettings", "CheckExistingSetting", ex.Message);
                // A load or parse error reads as "not present", so VerifyNewSettings will then try
                // to save the default.
                return false;
            }
        }


        /// <summary>
        /// Reads from CurrentAppSettingsFile and returns the first match. It returns "" both when
        /// the name is absent and on any error, so a caller cannot tell those cases from a stored
        /// empty value.
        /// </summary>
        public static string GetSetting(string pSettingName)
        {
            string lValue = "";
            try
            {
                var xmlDoc = XDocument.Load(CurrentAppSettingsFile);

                var setting = from s in xmlDoc.Descendants("Setting")
                              where s.Element("SettingName").Value.Equals(pSettingName)
                              select new Setting
                              {
                                  SettingName = s.Element("SettingName").Value,
                                  SettingValue = s.Element("SettingValue").Value
                              };

                Setting current = setting.FirstOrDefault();
                if (current != null)
                {
                    lValue = current.SettingValue;
                }

            }
            catch (Exception ex)
            {
                ErrorHandling.LogError("AppSettings", "GetSetting (app settings default)", ex.Message);
            }

            return lValue;
        }

        /// <summary>
        /// Same lookup as the overload above, but against any settings file; CheckServiceURLChange
        /// uses it to compare the bundled file with the personal copy.
        /// </summary>
        public static string GetSetting(string appsettingsfile, string pSettingName)
        {
            string lValue = "";
            try
            {
                var xmlDoc = XDocument.Load(appsettingsfile);

                var setting = from s in xmlDoc.Descendants("Setting")
                              where s.Element("SettingName").Value.Equals(pSettingName)
                              select new Setting
                              {
                                  SettingName = s.Element("SettingName").Value,
                                  SettingValue = s.Element("SettingValue").Value
                              };

                Setting current = setting.FirstOrDefault();
                if (current != null)
                {
                    lValue = current.SettingValue;
                }

            }
            catch (Exception ex)
            {
                ErrorHandling.LogError("AppSettings", "GetSetting (app settings specified)", ex.Message);
            }

            return lValue;
        }

	}
}
