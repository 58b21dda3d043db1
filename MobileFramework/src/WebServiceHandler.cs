/*
 * Calls the app's web service with GET and POST requests whose paths carry the app tag and an
 * encrypted, URL-safe copy of Common.Token. GetTokenFromService creates a GUID token when none
 * exists, sends it with the device name and app version, and stores the id the service returns.
 * The email requests and the error-log upload make an unsaved GUID if the token is empty, then
 * check the reply or send their data. Every method catches its exceptions, logs them through
 * ErrorHandling and reports failure by return value.
 */
using System;
using System.Net;
using System.Xml;
using System.IO;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Android.OS;

namespace MobileFramework
{
    public class WebServiceHandler
    {
        public static void GetTokenFromService()
        {
            try
            {
                // An empty token is replaced by a new GUID, saved to settings first, which the
                // request then sends encrypted.
                if (Common.Token == "")
                {
                    Guid guid = Guid.NewGuid();
                    string idtoken = guid.ToString();
                    AppSettings.SaveSetting("Token", idtoken);
                    Common.Token = idtoken;
                }

                // Only the device name is made URL-safe; the tag and version go into the path as
                // they are.
                HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(Common.BaseAddress + "gettokenext/" + GenericHelper.ServiceEncrypt(Common.Token) + "/" + GenericHelper.URLSafeEncoder(Common.DeviceName) + "/" + Common.AppTag + "/" + Common.AppVersion);
                webrequest.Method = "GET";
                webrequest.ContentType = "text/plain";

                using(HttpWebResponse response = webrequest.GetResponse() as HttpWebResponse)
                {
                    StreamReader reader = new StreamReader(response.GetResponseStream());
                    XmlDocument xdoc = new XmlDocument();
                    xdoc.LoadXml(reader.ReadToEnd());
                    // The root element's text replaces the local token and is saved, so later
                    // calls send the service's id rather than the GUID.
                    Common.Token = xdoc.DocumentElement.InnerText; //managed id will be returned from the service and saved locally
                    AppSettings.SaveSetting("Token", Common.Token);
                }
            }
            catch (Exception ex)
            {
                // Clearing the token on any failure means the next call starts over with a new
                // GUID.
                Common.Token = "";
                ErrorHandling.LogError("WebServiceHandler", "GetTokenFromService", ex.Message);
            }
        }

        public static bool RequestAskYourDoctor(string pEmailAddress)
        {
            bool isvalid = true;
            try
            {
                // Unlike GetTokenFromService, this GUID is kept only in memory, not saved to
                // settings.
                if (Common.Token == "")
                {
                    Guid guid = Guid.NewGuid();
                    Common.Token = guid.ToString();
                }

                // The email address goes into the path unencoded, so it should hold only
                // characters a URL path can carry.
                HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(Common.BaseAddress + "emailsend/" + GenericHelper.ServiceEncrypt(Common.Token) + "/" + Common.AppTag + "/askdoctor/" + pEmailAddress);
                webrequest.Method = "GET";
                webrequest.ContentType = "text/plain";

                using (HttpWebResponse response = webrequest.GetResponse() as HttpWebResponse)
                {
                    StreamReader reader = new StreamReader(response.GetResponseStream());
                    XmlDocument xdoc = new XmlDocument();
                    xdoc.LoadXml(reader.ReadToEnd());
                    string sSuccess = xdoc.DocumentElement.InnerText;
                    // The service answers "STATUS|message"; anything but SUCCESS in the first part
                    // logs both parts, and a reply without '|' throws at sArr[1], which the catch
                    // logs, still returning false.
                    string[] sArr = sSuccess.Split('|');
                    if (sArr[0] != "SUCCESS")
                    {
                        isvalid = false;
                        ErrorHandling.LogError("WebServiceHandler", "RequestAskYourDoctor", sArr[0] + ": " + sArr[1]);
                    }
                }
            }
            catch (Exception ex)
            {
                isvalid = false;
                ErrorHandling.LogError("WebServiceHandler", "RequestAskYourDoctor", ex.Message);
            }
            return isvalid;
        }

        public static bool RequestVisualizePhoto(Activity parent, byte[] pBytePhotoImage, ProgressBar pProgressBar, ImageView pAnimationImage, out string pMsg1, out string pMsg2, out string pMsg3, out byte[] pTreatmentResult)
        {
            // Passes every argument straight to AndroidEnvironment.RequestVisualizePhoto and
            // returns its result.
            return AndroidEnvironment.RequestVisualizePhoto(parent, pBytePhotoImage, pProgressBar, pAnimationImage, out pMsg1, out pMsg2, out pMsg3, out pTreatmentResult);
        }

        public static bool RequestVisualizerResults(string pEmailAddress)
        {
            //this sends the email from our server
            bool isvalid = true;
            try
            {
                if (Common.Token == "")
                {
                    Guid guid = Guid.NewGuid();
                    Common.Token = guid.ToString();
                }

                // Same request and reply handling as RequestAskYourDoctor, with the visualizer
                // path segment instead of askdoctor.
                HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(Common.BaseAddress + "emailsend/" + GenericHelper.ServiceEncrypt(Common.Token) + "/" + Common.AppTag + "/visualizer/" + pEmailAddress);
                webrequest.Method = "GET";
                webrequest.ContentType = "text/plain";

                using (HttpWebResponse response = webrequest.GetResponse() as HttpWebResponse)
                {
                    StreamReader reader = new StreamReader(response.GetResponseStream());
                    XmlDocument xdoc = new XmlDocument();
                    xdoc.LoadXml(reader.ReadToEnd());
                    string sSuccess = xdoc.DocumentElement.InnerText;
                    string[] sArr = sSuccess.Split('|');
                    if (sArr[0] != "SUCCESS")
                    {
                        isvalid = false;
                        ErrorHandling.LogError("WebServiceHandler", "RequestVisualizerResults", sArr[0] + ": " + sArr[1]);
                    }
                }


            }
            catch (Exception ex)
            {
                isvalid = false;
                ErrorHandling.LogError("WebServiceHandler", "RequestVisualizerResults", ex.Message);
            }
            return isvalid;
        }

        public static string SendErrorLog(string id)
        {
            string xmltext = "";
            try
            {
                // A missing log file throws here; the catch then logs through ErrorHandling, which
                // creates the file with that entry for the next upload.
                System.IO.StreamReader sr = new System.IO.StreamReader(ErrorHandling.LogFile);
                string text = sr.ReadToEnd();

                // ASCII bytes, so ContentLength matches what is written; an empty log skips the
                // upload and returns an empty string.
                byte[] cont = System.Text.Encoding.ASCII.GetBytes(text);
                sr.Close();

                if (cont.Length > 0)
                {
                    if (Common.Token == "")
                    {
                        Guid guid = Guid.NewGuid();
                        Common.Token = guid.ToString();
                    }

                    // id is placed in the path as given, before the encrypted token and app tag.
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Common.BaseAddress + "deviceerrorlog/" + id + "/" + GenericHelper.ServiceEncrypt(Common.Token) + "/" + Common.AppTag);
                    req.Method = "POST";
                    req.ContentType = "application/x-www-form-urlencoded";
                    req.ContentLength = cont.Length;

                    using (Stream reqStream = req.GetRequestStream())
                    {
                        reqStream.Write(cont, 0, cont.Length);
                    }
                    // An error status or no reply throws here, and the log is kept.
                    req.GetResponse().Close();

                    //Clear the log file
                    System.IO.StreamWriter sw = new System.IO.StreamWriter(ErrorHandling.LogFile);
                    sw.Write("");
                    sw.Flush();
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                // Returns the exception message on failure and an empty string on success or when
                // there was nothing to send.
                xmltext = ex.Message;
                ErrorHandling.LogError("WebServiceHandler", "SendErrorLog", ex.Message);
            }
            return xmltext;
        }

    }
}
