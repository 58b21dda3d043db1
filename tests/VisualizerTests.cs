/*
 * Drives the app's visualizer flow and before/after library screen by screen through the Phone
 * helper, and checks fragments, view properties, written files and logs at each step. ToAreas and
 * ToPositioning are shared entry paths, and ToPositioning builds on ToAreas. Each test starts from
 * one of them or from LaunchToHome. Covered reads one pixel of the uploaded image to tell whether
 * photo content reaches it. The tests share the Root folder, Service and StandIn state from
 * AppSetup, and two of them stop that service partway through.
 */
using System.IO;
using System.Linq;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using EldaVio.Framework;
using MobileFramework;
using Service;
using SkiaSharp;
using Xunit;

namespace EldaVio.Tests
{
    /// <summary>The visualizer and the before/after library on the stand-in phone.</summary>
    public class VisualizerTests : AppSetup
    {
        /// <summary>
        /// Opens the visualizer from home and confirms the area-selection fragment is showing
        /// before any test taps there.
        /// </summary>
        void ToAreas()
        {
            LaunchToHome();
            Phone.Tap("btnVisualizeNow");
            Phone.Tap("btnVisualizerStart");
            Assert.Equal("VisualizerSelections", Phone.Fragment);
        }

        /// <summary>
        /// Keeps whatever areas are currently selected and picks the given gallery photo. The
        /// gallery pick must succeed, and the method ends on the positioning fragment.
        /// </summary>
        void ToPositioning(string photo)
        {
            ToAreas();
            Phone.Tap("btnContinue");
            Phone.Tap("btnChoosePhoto");
            Assert.True(Phone.Gallery(photo));
            Assert.Equal("VisualizerImage", Phone.Fragment);
        }

        /// <summary>
        /// A pixel counts as covered when its channel sum exceeds 150. Pure black sums to 0 and is
        /// uncovered, while a grey of 60 per channel sums to 180 and counts.
        /// </summary>
        static bool Covered(SKBitmap upload, int x, int y)
        {
            SKColor pixel = upload.GetPixel(x, y);
            return pixel.Red + pixel.Green + pixel.Blue > 150;
        }

        [Fact]
        public void AVisualizationFromThePhotoToTheEmailedResults()
        {
            ToAreas();
            // Clearing first makes the selection string hold only the two areas tapped next.
            Phone.Tap("btnClearAll");
            Phone.Tap("btnSmileLines");
            Phone.Tap("btnOralCommissures");
            Assert.Equal("SL|OC|", Common.ConstructTreatmentSelections());
            Phone.Tap("btnHelp");
            Assert.True(Shown("layHelpLoc2"));
            Phone.Tap("btnCloseHelp");
            Phone.Tap("btnContinue");
            Phone.Tap("btnChoosePhoto");
            // A 1200 by 1600 photo, which the drag and pinch below move right by 200 and scale to
            // half in the positioning view before upload.
            Assert.True(Phone.Gallery(PhotoFile(1200, 1600)));

            Phone.Tap("btnHelp");
            Assert.True(Read("imgAnimation", v => ((AnimationDrawable)((Android.Widget.ImageView)v).Drawable).IsRunning));
            Phone.Tap("btnCloseHelp");
            Phone.Drag("vwFlipper", 300, 600, 500, 600);
            Phone.Pinch("vwFlipper", 0.5f);
            Phone.Tap("btnVisualizeNow");

            Assert.True(Phone.WaitFor(() => Phone.Fragment == "VisualizerTreatment"));
            // The upload is 720 wide. After the drag and pinch, content reaches x=600 on row 640
            // but not x=660, which pins where the moved photo's edge lands.
            using (SKBitmap upload = SKBitmap.Decode(Path.Combine(Service.DataFolder, "upload-1.jpg")))
            {
                Assert.Equal(720, upload.Width);
                Assert.True(Covered(upload, 600, 640));
                Assert.False(Covered(upload, 660, 640));
            }
            // Buttons 1 and 3 set the overlay alpha to 0.6 and 0.2. The slider drag from 360 to
            // 200 leaves the inner slider 200 wide.
            Phone.Tap("btn1");
            Assert.Equal(0.6f, Read("overlay", v => v.Alpha));
            Assert.True(Shown("btn1active"));
            Phone.Tap("btn3");
            Assert.Equal(0.2f, Read("overlay", v => v.Alpha));
            Phone.Drag("subImageSlider", 360, 600, 200, 600);
            Assert.Equal(200, Read("sliderinner", v => v.Width));
            // Count taken before saving so the four new pictures can be checked against it.
            int saved = StandIn.SavedPictures.Count;
            // Storage that cannot be written to leaves Save to be tapped again.
            File.WriteAllText(Path.Combine(Root, "gallery"), "");
            // The plain file just written at the gallery path takes the folder's place, so this
            // save fails. Deleting it lets the next save create the folder.
            Phone.Tap("btnSave");
            Assert.True(Read("btnSave", v => v.Enabled));
            File.Delete(Path.Combine(Root, "gallery"));
            Phone.Tap("btnSave");

            Assert.Equal("VisualizerComplete", Phone.Fragment);
            // The successful save writes four files to the gallery folder and adds four
            // SavedPictures entries.
            Assert.Equal(4, Directory.GetFiles(Path.Combine(Root, "gallery")).Length);
            Assert.Equal(saved + 4, StandIn.SavedPictures.Count);
            Phone.Tap("btnFindADoctor");
            Assert.Equal("http://www.brand.example/find-a-doctor/?cid=juv_app_results_fad", LastLink);
            Phone.Tap("btnEmailResults");
            // An invalid address shows the validation message instead of sending.
            Phone.Type("txtEmail", "not an address");
            Phone.Tap("btnSendEmail");
            Assert.True(Shown("txtValidateMsg"));
            Phone.Type("txtEmail", "pat@mail.example.com");
            // The refused send raises a dialog. After Ok, sending again reaches the service, which
            // writes the kind, address and session token to its mail file.
            SendToAHeldServiceThatRefuses();
            Phone.PressDialog("Ok");
            Phone.Tap("btnSendEmail");

            Assert.True(Phone.WaitFor(() => Phone.Fragment == "VisualizerEmailConfirmed"));
            WaitForText(Service.MailFile, "visualizer|pat@mail.example.com|" + Common.Token);
            Phone.Tap("btnBrilliantDistinctions");
            Assert.Equal("http://www.brand.example/views/brilliant-distinctions/?cid=juv_app_bd", LastLink);
            Phone.Tap("btnFindADoctor");
            Assert.Equal("http://www.brand.example/find-a-doctor/?cid=juv_app_results_fad", LastLink);
        }

        [Fact]
        public void ContinueWithNoAreaShowsTheAlertAndStays()
        {
            ToAreas();
            Phone.Tap("btnClearAll");

            // With no area chosen, Continue stays on the selection fragment and shows an alert
            // that Ok dismisses.
            Phone.Tap("btnContinue");

            Assert.Equal("VisualizerSelections", Phone.Fragment);
            Assert.Contains("at least one area", Phone.Dialog.Message);
            Phone.PressDialog("Ok");
            Assert.Null(Phone.Dialog);
        }

        [Fact]
        public void AServiceThatIsDownIsSaidSoWithHomeAndBack()
        {
            ToPositioning(PhotoFile(600, 800));
            // Stopping the service after the photo is chosen makes the upload end on the progress
            // fragment with an unavailable message.
            Service.Stop();

            Phone.Tap("btnVisualizeNow");

            Assert.Equal("VisualizerProgress", Phone.Fragment);
            Assert.Equal("Service Unavailable", Text("txtMsg1"));
            Assert.True(Shown("btnHome"));
            Assert.True(Shown("btnBack"));
            Assert.NotNull(Phone.Dialog);
        }

        [Fact]
        public void AnUnknownTokenShowsTheInvalidSessionMessages()
        {
            ToPositioning(PhotoFile(600, 800));
            Service.Stop();
            // A second service on the same URL but with its own data folder answers the app's
            // token as an invalid session.
            ServiceStandIn forgetful = new ServiceStandIn(ServiceUrl, Path.Combine(Root, "other-service"));
            forgetful.Start();

            Phone.Tap("btnVisualizeNow");

            Assert.True(Phone.WaitFor(() => Text("txtMsg1") == "Invalid Session"));
            Assert.Equal("Your session has expired. Please relaunch the SYRONEX application.", Text("txtMsg3"));
            Assert.True(Shown("btnBack"));
            forgetful.Stop();
        }

        [Fact]
        public void TheCameraPhotoIsDecodedAtTheScreensHeightAndItsFileRemoved()
        {
            ToAreas();
            Phone.Tap("btnContinue");
            Phone.Tap("btnTakePhoto");

            // A 1500 by 3000 camera photo is decoded at half size, 1500 high, and the captured jpg
            // under sdcard is deleted.
            Assert.True(Phone.Camera(PhotoFile(1500, 3000)));

            Assert.Equal("VisualizerImage", Phone.Fragment);
            using (SKBitmap photo = SKBitmap.Decode(FrameworkModel.VisualizerBeforePhoto))
            {
                Assert.Equal(1500, photo.Height);
            }
            Assert.Empty(Directory.GetFiles(Path.Combine(Root, "sdcard"), "*.jpg", SearchOption.AllDirectories));
        }

        [Fact]
        public void ASecondVisualizationShowsItsNewPhoto()
        {
            ToPositioning(PhotoFile(600, 800));
            // Starting over from home checks that the positioning view's first child holds the new
            // 800-wide bitmap rather than the earlier 600-wide one.
            Phone.Tap("btnHome");
            Phone.Tap("btnVisualizeNow");
            Phone.Tap("btnVisualizerStart");
            Phone.Tap("btnContinue");
            Phone.Tap("btnChoosePhoto");

            Phone.Gallery(PhotoFile(800, 600));

            Assert.Equal(800, Read("vwFlipper", v => ((global::Framework.GestureView)((ViewGroup)v).GetChildAt(0)).bitmap.Width));
        }

        [Fact]
        public void EachPatientOpensTheSliderWithTheirPhotosAndNameAndTheFirstDragIsTracked()
        {
            LaunchToHome();
            Phone.Tap("btnBeforeAfter");
            // labels and keys are parallel arrays: band n+1 shows labels[n], and its tracking line
            // carries keys[n].
            string[] labels = { "lblEtirsa", "lblLisa", "lblJill", "lblAbbey", "lblLaura", "lblLizette" };
            string[] keys = { "mara", "nora", "tessa", "greta", "wendy", "ilse" };

            for (int band = 0; band < 6; band++)
            {
                Phone.Tap("btnBand" + (band + 1));
                Assert.Equal("BeforeAfterSlider", Phone.Fragment);
                // Among all six labels and lblUltra, only this band's own label may be visible.
                Assert.Equal(new[] { labels[band] }, labels.Concat(new[] { "lblUltra" }).Where(Shown));
                Assert.IsType<BitmapDrawable>(Read("photobefore", v => v.Background));
                Assert.IsType<BitmapDrawable>(Read("photoafter", v => v.Background));

                // Two drags from 360 to 100 move the divider to x=100. The before button becomes
                // 100 wide, the after button sits at 100, and the after photo shifts to -100. Only
                // one tracking line is logged for the band despite the two drags.
                Phone.Drag("imagescontainer", 360, 500, 250, 500);
                Phone.Drag("imagescontainer", 250, 500, 100, 500);

                Assert.Equal(100, Read("beforebutton", v => v.Width));
                Assert.Equal(100, Read("afterbutton", v => v.Left));
                Assert.Equal(-100, Read("photoafter", v => v.Left));
                Assert.Single(TrackingLog.Split('\n'), line => line.Contains("|event11|" + keys[band] + "|"));
                // Back returns to the band list for the next iteration.
                Phone.Tap("btnBack");
            }
        }
    }
}
