/*
 * Drives the whole app on a simulated phone and checks both what its screens show and what
 * ServiceStandIn recorded in its data files. Every test gets its own personal folder, a freshly
 * started ServiceStandIn on a free loopback port and a new Phone from AppSetup and LibrarySetup.
 * Most tests begin with LaunchToHome, which scrolls and accepts the terms. Screen state is read at
 * once through Text, Shown and Phone.Fragment, while files the service writes on pool threads are
 * polled with WaitForText.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Text.RegularExpressions;
using Android.App;
using Android.Views;
using MobileFramework;
using Xunit;

namespace EldaVio.Tests
{
    /// <summary>The app driven on the stand-in phone from its start.</summary>
    public class AppTests : AppSetup
    {
        [Fact]
        public void TheTermsMustBeReadToTheEndOnceAndEachLaunchRegistersTheToken()
        {
            Phone.Launch();

            Assert.Equal("Terms", ActivityName);
            // Before any scrolling the accept button must refuse the tap. A 200-unit scroll is
            // expected to fall short of the end, so the button must still refuse after it.
            Assert.False(Phone.Tap("btnIUnderstand"));
            Phone.Scroll("scrollTerms", 200);
            Assert.False(Phone.Tap("btnIUnderstand"));
            Assert.True(Phone.Tap("lnkPrivacyPolicy"));
            Assert.Equal("http://www.vendor.example/privacy_and_terms/index.html?cid=juv_app_safety", LastLink);
            Phone.Scroll("scrollTerms", 100000);
            Assert.True(Phone.Tap("btnIUnderstand"));
            Assert.Equal("Frame", ActivityName);
            Assert.Equal("Home", Phone.Fragment);
            Assert.Equal("true", AppSettings.GetSetting("FirstTimeTermsRead"));
            // The conversion is posted in the background and ServiceStandIn stores its raw query
            // string, so the install date must appear as a whole parameter between ampersands.
            WaitForText(Service.ConversionsFile, "&date=" + AppSettings.GetSetting("InstallationDate") + "&");

            Phone.Close();
            Phone.Launch();

            Assert.Equal("Frame", ActivityName);
            Assert.Equal("Home", Phone.Fragment);
            // ServiceStandIn writes one token|device|apptag|version line per gettokenext call. Two
            // lines with the current token mean each launch registered again and the token was
            // kept between launches.
            Assert.Equal(2, File.ReadAllLines(Service.TokensFile).Count(line => line.StartsWith(Common.Token + "|" + Android.Runtime.StandIn.AndroidId + "|ELDAVIO|1.0")));
            Assert.Single(File.ReadAllLines(Service.ConversionsFile));
        }

        [Fact]
        public void EachHomeButtonOpensItsScreenOrItsLink()
        {
            LaunchToHome();

            // Each pair is a button and the fragment it must open, and tapping btnHome after each
            // one keeps every button tested from the Home screen.
            foreach (string[] pair in new[] { new[] { "btnVisualizeNow", "VisualizerStart" }, new[] { "btnBeforeAfter", "BeforeAfterStart" }, new[] { "btnAskYourDoctor", "AskYourDoctorQuestions" }, new[] { "btnTreatmentTips", "TreatmentTips" } })
            {
                Assert.True(Phone.Tap(pair[0]));
                Assert.Equal(pair[1], Phone.Fragment);
                Assert.True(Phone.Tap("btnHome"));
                Assert.Equal("Home", Phone.Fragment);
            }
            Phone.Tap("btnFindADoctor");
            Assert.Equal("http://www.brand.example/find-a-doctor/?cid=juv_app_misc_fad", LastLink);
            Phone.Tap("btnAboutSyronex");
            Assert.Equal("http://www.brand.example/about/?cid=juv_app_about", LastLink);
        }

        [Fact]
        public void TheQuestionsWrapBothWaysAndTheirEmailIsCheckedThenSent()
        {
            LaunchToHome();
            Phone.Tap("btnAskYourDoctor");

            // Tapping right until the label reads 5 of 5, at most five times, makes the test
            // independent of the starting question. One more right must then wrap to 1, and two
            // lefts from there go 1, 5, 4.
            for (int i = 0; i < 5 && Text("lblQuestion") != "Question 5 of 5"; i++) { Phone.Tap("btnRight"); }
            Phone.Tap("btnRight");
            Assert.Equal("Question 1 of 5", Text("lblQuestion"));
            Assert.True(Shown("qol1"));
            Phone.Tap("btnLeft");
            Phone.Tap("btnLeft");
            Assert.Equal("Question 4 of 5", Text("lblQuestion"));
            Assert.True(Shown("qol4"));
            Assert.False(Shown("qol5"));

            Phone.Tap("btnSendQuestions");
            Phone.Type("txtEmail", "jane@@mail.example.com");
            Phone.Tap("btnSendEmail");
            Assert.True(Shown("lblInvalidEmailFormat"));
            Assert.Equal("AskYourDoctorEmailResults", Phone.Fragment);
            Phone.Type("txtEmail", "jane.doe@mail.example.com");
            Phone.Enter("txtEmail");

            Assert.True(Phone.WaitFor(() => Phone.Fragment == "AskYourDoctorEmailConfirmed"));
            // ServiceStandIn records emailsend as kind|address|decrypted token, so this also
            // checks that the request carried this session's token.
            WaitForText(Service.MailFile, "askdoctor|jane.doe@mail.example.com|" + Common.Token);
            Phone.Tap("btnFindADoctor");
            Assert.Equal("http://www.brand.example/find-a-doctor/?cid=juv_app_misc_fad", LastLink);
            Phone.Tap("btnAboutSyronex");
            Assert.Equal("http://www.brand.example/about/?cid=juv_app_about", LastLink);
        }

        [Fact]
        public void TheQuestionsEmailWaitsOffTheUiThreadAndEndsWellWhenRefusedOrLeft()
        {
            LaunchToHome();
            Phone.Tap("btnAskYourDoctor");
            Phone.Tap("btnSendQuestions");
            Phone.Type("txtEmail", "jane.doe@mail.example.com");
            // The helper asserts that the UI thread stayed responsive while the mail request was
            // held and that the refusal alert appeared; the spinner must be hidden afterwards.
            SendToAHeldServiceThatRefuses();
            Assert.False(Shown("vwActivityIndicator"));
            Phone.PressDialog("Ok");

            // Home within the second before the request is sent.
            Phone.Tap("btnSendEmail");
            Phone.Tap("btnHome");
            // Two seconds outlast the delay before sending, so the request finishes after Home is
            // already shown. It must not move the screen, and AppSetup.Dispose fails the test on
            // any UI-thread crash.
            Thread.Sleep(2000);
            Phone.Settle();
            Assert.Equal("Home", Phone.Fragment);
        }

        [Fact]
        public void TheTipsWrapBothWays()
        {
            LaunchToHome();
            Phone.Tap("btnTreatmentTips");

            // This mirrors the questions test: tap left until Tip 1 of 5, one more left wraps to
            // 5, and two rights go 5, 1, 2.
            for (int i = 0; i < 5 && Text("txtTipsParagraph") != "Tip 1 of 5"; i++) { Phone.Tap("btnLeft"); }
            Phone.Tap("btnLeft");
            Assert.Equal("Tip 5 of 5", Text("txtTipsParagraph"));
            Assert.True(Shown("ttQ5"));
            Phone.Tap("btnRight");
            Phone.Tap("btnRight");
            Assert.Equal("Tip 2 of 5", Text("txtTipsParagraph"));
            Assert.True(Shown("ttQ2"));
            Assert.False(Shown("ttQ1"));
        }

        [Fact]
        public void TheSafetyDrawerAndTheInfoPanelOpenAndCloseAndNeverShowTogether()
        {
            LaunchToHome();
            Assert.Equal("Version 1.0", Text("lblFrameVersion"));

            Phone.Tap("isiHandle");
            Assert.True(Shown("txtIsiContent"));
            Assert.False(Shown("btnInfoShowRight"));
            Assert.Contains("|Misc|ISI Open|", TrackingLog);
            Assert.Contains("|event16|", TrackingLog);
            Phone.Tap("btnISITapToClose");
            Assert.False(Shown("txtIsiContent"));

            Phone.Tap("btnInfoShowRight");
            Assert.True(Shown("txtInfoContent"));
            // Opening the drawer while the info panel is shown must hide the panel, so the two
            // never show together.
            Phone.Tap("isiHandle");
            Assert.True(Shown("txtIsiContent"));
            Assert.False(Shown("vfInfo"));
            Phone.Tap("isiHandle");
            Assert.False(Shown("txtIsiContent"));
            Phone.Tap("btnInfoShowRight");
            Phone.Tap("btnInfoCloseLeft");
            Assert.False(Shown("vfInfo"));
        }

        [Fact]
        public void GoingToTheBackgroundPostsTheTrackingItemsAndTheErrorLog()
        {
            LaunchToHome();
            Phone.Tap("btnTreatmentTips");
            ErrorHandling.LogError("TreatmentTips", "Step", "a failure to report");

            // Sending the app to the background must post both logs, and afterwards each local
            // file must be empty.
            Phone.Home();

            WaitForText(Service.TrackingFile, "<pageName>Home Screen: Treatment Tips Click</pageName>");
            WaitForText(Service.ErrorLogFile, "Method=Step|Error=a failure to report");
            Assert.Equal("", TrackingLog);
            Assert.Equal("", File.ReadAllText(ErrorHandling.LogFile));
        }

        [Fact]
        public void EveryLayoutInflatesWithTheViewsItsScreenLooksUp()
        {
            Phone.Launch();
            // Every .cs file under the app's source is split at each "public class", and each
            // piece that names a layout is checked. That layout, inflated on the UI thread, must
            // contain every view id that the same piece mentions.
            foreach (string file in Directory.GetFiles(Path.Combine(RepoRoot, "EldaVio", "src"), "*.cs", SearchOption.AllDirectories))
            {
                foreach (string screen in Regex.Split(File.ReadAllText(file), @"public class "))
                {
                    Match layout = Regex.Match(screen, @"Resource\.Layout\.(\w+)");
                    if (!layout.Success) { continue; }
                    // GetField gives null for a name not in Resource.Layout, and GetValue on null
                    // throws, so an unknown name fails with an exception instead of the assertion
                    // message.
                    int layoutId = (int)typeof(Resource.Layout).GetField(layout.Groups[1].Value).GetValue(null);
                    View root = Phone.OnUi(() => new LayoutInflater(Application.Context).Inflate(layoutId, null, false));
                    foreach (Match id in Regex.Matches(screen, @"Resource\.Id\.(\w+)"))
                    {
                        int viewId = (int)typeof(Resource.Id).GetField(id.Groups[1].Value).GetValue(null);
                        Assert.True(root.FindViewById(viewId) != null, layout.Groups[1].Value + " has no " + id.Groups[1].Value);
                    }
                }
            }
        }
    }
}
