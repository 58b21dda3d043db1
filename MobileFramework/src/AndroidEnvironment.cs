/*
 * Uploads a photo to a web service and turns the text reply into a success flag, three message
 * strings and decoded result bytes, keeping an Android progress bar and a spinning image up to
 * date on the UI thread. RequestVisualizePhoto drives the whole exchange: the progress bar first
 * tracks the upload, then the image spins while the reply is awaited, then the bar is reset to
 * track the download. InitializeRotateLogo starts the spin, and RequestVisualizePhoto stops it
 * through ClearAnimation. Failures are logged and reported through the return value and messages
 * rather than thrown.
 */
using System;
using System.Net;
using System.Text;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Widget;
using Android.App;
using Android.Hardware;
using Android.Graphics;
using Android.Views;
using Android.Net;
using Android.Provider;
using Android.Views.Animations;

namespace MobileFramework
{
	public class AndroidEnvironment
	{
        /// <summary>
        /// Makes the view visible and spins it without end; the animation runs until ClearAnimation
        /// is called on the view. Any exception is logged and swallowed, so a failure leaves the
        /// view still.
        /// </summary>
        public static void InitializeRotateLogo(ImageView spinning)
        {
            try
            {
                spinning.Visibility = ViewStates.Visible;
                spinning.DrawingCacheEnabled = true;

                // Rotates from 0 to 359 degrees about the view's centre, since both pivots are 0.5
                // relative to the view's own size. The linear interpolator keeps the speed even,
                // and each turn lasts 1000 ms.
                RotateAnimation animCycle = new RotateAnimation(0, 359, Dimension.RelativeToSelf, 0.5f, Dimension.RelativeToSelf, 0.5f);
                animCycle.Interpolator = new LinearInterpolator();
                animCycle.RepeatCount = Animation.Infinite;
                animCycle.Duration = 1000;
                spinning.StartAnimation(animCycle);

            }
            catch (Exception ex)
            {
                ErrorHandling.LogError("FrameworkModel", "RotateLogo", ex.Message);
            }
        }
        
        /// <summary>
        /// Blocks until the whole request and reply are done, so it must run off the UI thread;
        /// every UI change is posted through parent.RunOnUiThread. It returns true only when the
        /// reply starts with SUCCESS, and then pTreatmentResult holds the decoded bytes. In every
        /// other case pTreatmentResult is null and the three messages hold text to show the user.
        /// </summary>
        public static bool RequestVisualizePhoto(Activity parent, byte[] pBytePhotoImage, ProgressBar pProgressBar, ImageView pAnimationImage, out string pMsg1, out string pMsg2, out string pMsg3, out byte[] pTreatmentResult)
        {
            bool lSuccess = true;
            string lMsg1 = "";
            string lMsg2 = "";
            string lMsg3 = "";
            byte[] lTreatmentResult = null;

            try
            {
                // A missing token is replaced by a new GUID string, which is then kept in
                // Common.Token for later calls.
                if (Common.Token == "") { Common.Token = Guid.NewGuid().ToString(); }

                // The token, after GenericHelper.ServiceEncrypt, the app tag and the treatment
                // selections all go into the URL path. The request body carries only the raw photo
                // bytes.
                HttpWebRequest request = WebRequest.Create(Common.BaseAddress + "visualize/" + GenericHelper.ServiceEncrypt(Common.Token)  + "/" + Common.AppTag + "/" + Common.ConstructTreatmentSelections()) as HttpWebRequest;
                request.Method = "POST";


                request.ContentType = "application/x-www-form-urlencoded";

                //write request data 
                using (Stream parameterStream = request.GetRequestStream())
                {
                    // iReadBytes is a 1-based position in the photo, so the write offset is
                    // iReadBytes - 1. With 5000 bytes and 2048-byte chunks, the loop writes 2048
                    // at offset 0, 2048 at offset 2048, and then the shortened last chunk of 5000
                    // - 4097 + 1 = 904 at offset 4096. The position then becomes 5001 and the loop
                    // ends. An empty photo writes nothing.
                    int iBytesToRead = 2048;
                    int iReadBytes = 1;
                    int iByteTotal = pBytePhotoImage.Length;
                    parent.RunOnUiThread(() => { pProgressBar.Max = iByteTotal; });

                    while (iReadBytes <= iByteTotal)
                    {
                        if (iReadBytes + iBytesToRead > iByteTotal + 1)
                        {
                            iBytesToRead = iByteTotal - iReadBytes + 1;
                        }

                        parameterStream.Write(pBytePhotoImage, iReadBytes - 1, iBytesToRead);

                        if (iReadBytes <= iByteTotal)
                        {
                            // The progress shown is the 1-based start of the chunk just written,
                            // not its end.
                            parent.RunOnUiThread(() => { pProgressBar.Progress = iReadBytes; });
                        }
                        else
                        {
                            parent.RunOnUiThread(() => { pProgressBar.Progress = iByteTotal; });
                        }

                        iReadBytes = iReadBytes + iBytesToRead;
                    }

                    // The spinner starts once the body is fully written, because GetResponse below
                    // can wait a long time before any reply byte arrives.
                    parent.RunOnUiThread(() => { InitializeRotateLogo(pAnimationImage); });
                }

                //get response
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    Stream dataStream = response.GetResponseStream();
                    // ContentLength is -1 when the server sends no length; the read loop then
                    // never runs, the reply reads as empty, and the method ends in the final
                    // System Error branch.
                    int iStreamLength = Convert.ToInt32(response.ContentLength);
                    parent.RunOnUiThread(() => { pProgressBar.Progress = 0; pProgressBar.Max = iStreamLength; });
                    int iBytesToRead = 1024;
                    StringBuilder sb = new StringBuilder();
                    char[] cbuffer = new char[iBytesToRead];
                    int iBytes = 0;
                    int iReadBytes = 1;
                    // The reply has started, so the spinner stops and the progress bar takes over
                    // for the download.
                    parent.RunOnUiThread(() => { pAnimationImage.ClearAnimation(); });
                    using (StreamReader reader = new StreamReader(dataStream))
                    {
                        while (iReadBytes <= iStreamLength)
                        {
                            iBytes = reader.Read(cbuffer, 0, iBytesToRead);
                            // The length counts bytes and the reader gives characters, so the end
                            // of the reply may come first.
                            if (iBytes == 0) { break; }
                            sb.Append(cbuffer, 0, iBytes);
                            if (iReadBytes <= iStreamLength)
                            {
                                parent.RunOnUiThread(() => { pProgressBar.Progress = iReadBytes; });
                            }
                            else
                            {
                                parent.RunOnUiThread(() => { pProgressBar.Progress = iStreamLength; });
                            }
                            iReadBytes = iReadBytes + iBytes;
                        }
                    }

                    string lResult = sb.ToString();
                    // The reply is a status word, optionally followed by '|' and a payload, for
                    // example "SUCCESS|<base64>" or "DETECTION|SMILE". If a status that needs a
                    // payload comes without one, indexing [1] throws, and the catch below reports
                    // a system error.
                    string[] lResultArray = lResult.Split('|');
                    if (lResultArray[0] == "SUCCESS")
                    {
                        lSuccess = true;
                        // The payload is Base64 text; malformed text throws and is reported by the
                        // catch as a system error.
                        lTreatmentResult = Convert.FromBase64String(lResultArray[1]);
                    }
                    else if (lResultArray[0] == "ERROR" || lResultArray[0] == "RESIZEERROR")
                    {
                        lSuccess = false;
                        lMsg1 = "System Error";
                        lMsg2 = "";
                        lMsg3 = "A system error occured. Please try again.";
                    }
                    else if (lResultArray[0] == "DETECTION")
                    {
                        lSuccess = false;
                        if (lResultArray[1] == "SMILE")
                        {
                            lMsg1 = "Smile Detected";
                            lMsg2 = "";
                            lMsg3 = "Please smile less and try again.";
                        }
                        else
                        {
                            lMsg1 = "Invalid Photo";
                            lMsg2 = "";
                            lMsg3 = "The photo you've chosen is not valid.";
                        }
                    }
                    else if (lResultArray[0] == "BADMARKERS" || lResultArray[0] == "INVALIDIMAGE")
                    {
                        lSuccess = false;
                        lMsg1 = "Invalid Photo";
                        lMsg2 = "";
                        lMsg3 = "The photo you've chosen is not valid.";
                    }
                    else if (lResultArray[0] == "INVALIDTOKEN")
                    {
                        lSuccess = false;
                        lMsg1 = "Invalid Session";
                        lMsg2 = "";
                        lMsg3 = "Your session has expired. Please relaunch the SYRONEX application.";
                    }
                    else
                    {
                        lSuccess = false;
                        lMsg1 = "System Error";
                        lMsg2 = "";
                        lMsg3 = "A system error occured. Please try again.";
                    }

                }
            }
            catch (Exception ex)
            {
                // Covers network, HTTP-status, parsing and decoding failures alike; only the
                // exception message is logged.
                lSuccess = false;
                lMsg1 = "System Error";
                lMsg2 = "";
                lMsg3 = "A system error occured. Please try again.";
                ErrorHandling.LogError("WebServiceHandler", "RequestVisualizePhoto", ex.Message);
            }

            // Out parameters are assigned only here, after the try/catch, so they are set on every
            // path.
            pMsg1 = lMsg1;
            pMsg2 = lMsg2;
            pMsg3 = lMsg3;
            pTreatmentResult = lTreatmentResult;

            lTreatmentResult = null;

            return lSuccess;
        }

	}
}
