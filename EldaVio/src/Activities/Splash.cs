using System;
using Android.App;
using Android.OS;
using Android.Provider;
using MobileFramework;
using EldaVio.Framework;

namespace EldaVio.Activities
{
    /// <summary>
    /// The start. Measures the screen, loads the settings, registers the token with the service,
    /// posts the install conversion until it has been sent once, then opens the terms on the first
    /// run and the frame after that.
    /// </summary>
    [Activity(MainLauncher = true, Theme = "@style/Theme.NoTitleBar", NoHistory = true)]
    public class Splash : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            try
            {
                FrameworkModel.ScreenWidth = Resources.DisplayMetrics.WidthPixels;
                FrameworkModel.ScreenHeight = Resources.DisplayMetrics.HeightPixels;
                Common.HasCamera = PackageManager.HasSystemFeature(Android.Content.PM.PackageManager.FeatureCamera);
                Common.TrackingAccount = "eldavioandroid";

                // The settings file paths are set first, then the bundled service URLs are taken
                // over, before the settings are loaded.
                AppSettings.CheckAppSettingsFile();
                AppSettings.CheckServiceURLChange();
                Common.LoadAppSettings(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),
                    Settings.Secure.GetString(ContentResolver, Settings.Secure.AndroidId),
                    Build.Model,
                    Build.VERSION.Release,
                    PackageManager.GetPackageInfo(PackageName, 0).VersionName,
                    "ELDAVIO");

                WebServiceHandler.GetTokenFromService();

                if (AppSettings.GetSetting("JumpTapTracked") != "true")
                {
                    Common.JumpTap = new JumpTapItemTracker(Common.DeviceName, Common.DeviceName, PackageName, "download", Common.OSVersion, Common.DeviceType);
                    if (Common.JumpTap.PostJumpTapTracking(""))
                    {
                        AppSettings.SaveSetting("JumpTapTracked", "true");
                    }
                }

                if (AppSettings.GetSetting("FirstTimeTermsRead") == "true")
                {
                    StartActivity(typeof(Frame));
                }
                else
                {
                    StartActivity(typeof(Terms));
                }
            }
            catch (Exception ex)
            {
                ErrorHandling.LogError("Splash", "OnCreate", ex.Message);
            }

            Finish();
        }
    }
}
