/*
 * Reports an install conversion by filling the tokens of a configured URL template with device and
 * app details and sending a GET on a thread-pool thread. The constructor captures the details
 * once, using the saved installation date as the conversion time. PostJumpTapTracking adds the
 * caller's IP, builds the URL and hands it to PostRequestToURL, which returns before the request
 * runs. Failures at any stage go to the error log.
 */
using System;
using System.Threading;
using System.Net;
using System.IO;

namespace MobileFramework
{
	public class JumpTapItemTracker
	{
        /// <summary>
        /// Read once per instance, before the constructor body runs; each &lt;name&gt; token in it
        /// is replaced at post time.
        /// </summary>
        protected string JumpTapURL = AppSettings.GetSetting("JumpTapURL");

		public JumpTapItemTracker (string adid, string hdid, string appid, string converttype, string osversion, string devicetype)
		{
            InstallationItem = new JumpTapItem(AppSettings.GetSetting("InstallationDate"), adid, hdid, appid, converttype, osversion, devicetype);
		}

        private JumpTapItem InstallationItem
        {
            get;
            set;
        }

        public bool PostJumpTapTracking(string remoteip)
        {
            bool bfinished = false;
            try
            {
                // Replace with a null value removes the token rather than throwing; a null
                // template throws, is logged, and yields false.
                bfinished = PostRequestToURL(JumpTapURL.Replace("<adid>", InstallationItem.AdvertiserIdentifier).Replace("<hid>", InstallationItem.HardwareID).Replace("<appid>", InstallationItem.ApplicationID).Replace("<converttype>", InstallationItem.ConversionType).Replace("<installdate>", InstallationItem.ConversionDateTime).Replace("<remoteip>", remoteip).Replace("<osversion>", InstallationItem.OSVersion).Replace("<device>", InstallationItem.DeviceType));
            }
            catch (Exception ex)
            {
                bfinished = false;
                ErrorHandling.LogError("JumpTapItemTracker", "PostJumpTapTracking", ex.Message);
            }
            
            return bfinished;
        }

        private bool PostRequestToURL(string formattedurl)
        {
            // Read as the method returns, right after queuing, so true means only that the work
            // item was queued; the request's own result reaches only the error log.
            bool bSent = true;
		    try            
            {
                ThreadPool.QueueUserWorkItem(param =>
                {
                    try
                    {
                        //Do asynchronous conversion request
                        HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(formattedurl);
                        webrequest.Method = "GET";
                        webrequest.ContentType = "text/plain";

                        using (HttpWebResponse response = webrequest.GetResponse() as HttpWebResponse)
                        {
                            // GetResponse throws for error statuses, so those reach the catch
                            // below; this branch logs any other non-OK status with the header
                            // names, since enumerating a WebHeaderCollection yields its keys.
                            if (response.StatusCode != HttpStatusCode.OK)
                            {
                                //get error message
                                var message = String.Format("Post request error [{0}] - ", response.StatusCode);
                                WebHeaderCollection respheader = response.Headers;
                                var header = "";
                                foreach (var k in respheader)
                                {
                                    header = header + k.ToString() + "; ";
                                }
                                ErrorHandling.LogError("JumpTapItemTracker", "PostRequestToURL", message + header);
                                bSent = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrorHandling.LogError("JumpTapItemTracker", "PostRequestToURL", ex.Message);
                    }
                });
			}
            catch (Exception ex)
            {
                bSent = false;
                ErrorHandling.LogError("JumpTapItemTracker", "PostRequestToURL", ex.Message);
            }

            return bSent;
        }
	}

    /// <summary>
    /// Value holder for the tracking URL's fields; the seven-argument constructor sets all but
    /// RemoteIP, which the URL takes from the caller instead.
    /// </summary>
    class JumpTapItem
    {
        public JumpTapItem()
        {}

        public JumpTapItem(string conversiondate, string adid, string hardwareid, string appid, string converttype, string os, string device)
        {
            this.ConversionDateTime = conversiondate;
            this.AdvertiserIdentifier = adid;
            this.HardwareID = hardwareid;
            this.ApplicationID = appid;
            this.ConversionType = converttype;
            this.OSVersion = os;
            this.DeviceType = device;
         }

        public string ConversionDateTime
        { get; set; }
        public string AdvertiserIdentifier
        { get; set; }
        public string HardwareID
        { get; set; }
        public string ApplicationID
        { get; set; }
        public string ConversionType
        { get; set; }
        public string RemoteIP
        { get; set; }
        public string OSVersion
        { get; set; }
        public string DeviceType
        { get; set; }
    }
}
