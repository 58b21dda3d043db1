using System;
using Android.App;
using Android.Content;
using Android.Views;
using EldaVio.Fragments;
using MobileFramework;

namespace EldaVio.Framework
{
	/// <summary>
	/// State shared by the screens (the screen size, the before/after band, the visualizer photos)
	/// and the actions several screens share: the service check, the links out, the error log.
	/// </summary>
	public static class FrameworkModel
	{
		public static int ScreenWidth { get; set; }

		public static int ScreenHeight { get; set; }

		public static int ISILockY { get; set; }

		public static string BandBeforeImage { get; set; }

		public static string BandAfterImage { get; set; }

		public static string BandMessage { get; set; }

		public static bool EventTracking_Captured { get; set; }

		public static bool LoadSelectedPhoto { get; set; }

		public static byte[] VisualizerBeforePhoto { get; set; }

		public static byte[] VisualizerAfterPhoto { get; set; }

		public static VisualizerImage VisualizerImageScreen { get; set; }

		/// <summary>
		/// Asks the service for a reply; when it cannot be reached and showalert is set, the user is
		/// told so.
		/// </summary>
		public static bool CheckForServiceAvailability(Activity activity, bool showalert)
		{
			bool lAvailable = false;
			try
			{
				lAvailable = Common.InternetAvailable();

				if (!lAvailable && showalert)
				{
					new AlertNotification(activity, "SYRONEX", "The service cannot be reached at this time. Please check your connection and try again.").ShowAlert();
				}
			}
			catch (Exception ex)
			{
				ErrorHandling.LogError("FrameworkModel", "CheckForServiceAvailability", ex.Message);
			}

			return lAvailable;
		}

		public static void LocalFindADoctorAction(Fragment fragment, string data)
		{
			OpenLink(fragment.Activity, Common.FindADoctorURL + "?" + data, "LocalFindADoctorAction");
		}

		public static void LocalAboutSyronexAction(Fragment fragment)
		{
			OpenLink(fragment.Activity, Common.AboutSyronexURL, "LocalAboutSyronexAction");
		}

		public static void LocalBrilliantDistinctionsAction(Fragment fragment)
		{
			OpenLink(fragment.Activity, AppSettings.GetSetting("BrilliantDistinctionsURL"), "LocalBrilliantDistinctionsAction");
		}

		public static void LocalActivityPrivacyPolicyAction(Activity activity)
		{
			OpenLink(activity, AppSettings.GetSetting("PrivacyPolicyURL"), "LocalActivityPrivacyPolicyAction");
		}

		public static void LocalFragmentPrivacyPolicyAction(Fragment fragment)
		{
			OpenLink(fragment.Activity, AppSettings.GetSetting("PrivacyPolicyURL"), "LocalFragmentPrivacyPolicyAction");
		}

		/// <summary>
		/// Sends the error log under the device's name, only when the service answers.
		/// </summary>
		public static void SendLogFileToService(Activity activity)
		{
			try
			{
				if (CheckForServiceAvailability(activity, false))
				{
					WebServiceHandler.SendErrorLog(Common.DeviceName);
				}
			}
			catch (Exception ex)
			{
				ErrorHandling.LogError("FrameworkModel", "SendLogFileToService", ex.Message);
			}
		}

		/// <summary>
		/// Releases a finished screen: every background loses its callback and every view group
		/// gives up its children.
		/// </summary>
		public static void UnbindDrawables(View view)
		{
			try
			{
				if (view.Background != null)
				{
					view.Background.SetCallback(null);
				}
				if (view is ViewGroup)
				{
					ViewGroup group = (ViewGroup)view;
					for (int i = 0; i < group.ChildCount; i++)
					{
						UnbindDrawables(group.GetChildAt(i));
					}
					group.RemoveAllViews();
				}
			}
			catch (Exception ex)
			{
				ErrorHandling.LogError("FrameworkModel", "UnbindDrawables", ex.Message);
			}
		}

		private static void OpenLink(Activity activity, string url, string method)
		{
			try
			{
				activity.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)));
			}
			catch (Exception ex)
			{
				ErrorHandling.LogError("FrameworkModel", method, ex.Message);
			}
		}
	}
}
