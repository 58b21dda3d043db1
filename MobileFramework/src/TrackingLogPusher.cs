/*
 * Queues page and event tracking records in a local pipe-delimited file and later uploads each one
 * as an XML POST to a configured analytics endpoint. AddPageItem and AddEventItem append a line;
 * PostTrackingItemsToOmniture reads the whole file, empties it, and posts every line on its own
 * thread-pool work item, writing a line back through the same Add method when its post cannot be
 * queued or fails. The append, push and re-log paths all hold the instance's monitor, so within
 * one instance no two of them rewrite the file at once. Errors are collected in ErrorLines instead
 * of thrown.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Security;
using System.Runtime.CompilerServices;
using System.Threading;

namespace MobileFramework
{
    public class TrackingLogPusher
    {
        /// <summary>
        /// Location and name are assigned before InitTrackingLogFile, which combines them into the
        /// file path; the device and version values are captured once here and reused for every
        /// upload.
        /// </summary>
        public TrackingLogPusher(string pTrackingLogLocation, string pTrackingLogName, string pAccount, string pSendToURL)
        {
            TrackingLogLocation = pTrackingLogLocation;
            TrackingLogName = pTrackingLogName;
            Account = pAccount;
            SendToURL = pSendToURL;

            TrackingiOSVersion = Common.OSVersion;
            TrackingAppVersion = Common.AppVersion;
            TrackingDeviceType = Common.DeviceType;
            TrackingTreatmentSelections = "";
            ErrorLines = "";

            InitTrackingLogFile();
            OnSend = false;
        }

        /// <summary>
        /// Folder and file name of the tracking log; every method joins them with Path.Combine, so
        /// changing either later redirects all reads and writes.
        /// </summary>
        protected string TrackingLogLocation
        {
            get;
            set;
        }

        protected string TrackingLogName
        {
            get;
            set;
        }

        /// <summary>
        /// Sent unescaped as prop1, with app version and device type as prop2 and prop3.
        /// </summary>
        protected string TrackingiOSVersion
        {
            get;
            set;
        }

        protected string TrackingAppVersion
        {
            get;
            set;
        }

        protected string TrackingDeviceType
        {
            get;
            set;
        }

        /// <summary>
        /// Inserted as reportSuiteID in both XML templates, without escaping.
        /// </summary>
        protected string Account
        {
            get;
            set;
        }

        /// <summary>
        /// Endpoint every queued upload posts to; read when the work item runs, not when it is
        /// queued.
        /// </summary>
        protected string SendToURL
        {
            get;
            set;
        }

        protected bool OnSend
        {
            get;
            set;
        }

        /// <summary>
        /// Accumulates one message per caught exception, each ending in a newline; nothing in this
        /// class clears it.
        /// </summary>
        public string ErrorLines
        {
            get;
            set;
        }

        public string TrackingTreatmentSelections
        {
            get;
            set;
        }

        /// <summary>
        /// Synchronized locks on this instance, so concurrent appends and a running push take turns
        /// on the file.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddPageItem(string pDeviceID, string pChannel, string pPageName, string pTreatmentSelections, string pISIFromPage = "", string pURLFromPage = "")
        {
            try
            {
                // Fields must contain no '|' or line break: the push splits on them and reads
                // fixed positions, PAGE lines giving 8 parts, indices 0 to 7.
                string linetext = "PAGE|" + pDeviceID + "|" + DateTime.Now.ToString() + "|" + pChannel + "|" + pPageName + "|" + pTreatmentSelections + "|" + pISIFromPage + "|" + pURLFromPage;
                string logFile = Path.Combine(TrackingLogLocation, TrackingLogName);
                // The file must exist: InitTrackingLogFile creates it, and a missing file throws
                // here and records only an ErrorLines entry.
                StreamReader sr = new StreamReader(logFile);
                string text = sr.ReadToEnd();
                sr.Close();

                // The separator goes before the line, so an empty file gains a blank first line,
                // which the push skips.
                text = text + Environment.NewLine + linetext;
                StreamWriter sw = new StreamWriter(logFile);
                sw.Write(text);
                sw.Flush();
                sw.Close();
            }
            catch (Exception ex)
            {
                ErrorLines = ErrorLines + "AddPageItem: " + ex.Message + Environment.NewLine;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddEventItem(string pDeviceID, string pEventName, string pEVar1, string pEVar2, string pEVar3, string pTreatmentSelections, string pISIFromPage = "", string pURLFromPage = "")
        {
            try
            {
                // EVENT lines split into 10 parts, indices 0 to 9, matching EventItem's
                // constructor order after the tag.
                string linetext = "EVENT|" + pDeviceID + "|" + DateTime.Now.ToString() + "|" + pEventName + "|" + pEVar1 + "|" + pEVar2 + "|" + pEVar3 + "|" + pTreatmentSelections + "|" + pISIFromPage + "|" + pURLFromPage;
                string logFile = Path.Combine(TrackingLogLocation, TrackingLogName);
                StreamReader sr = new StreamReader(logFile);
                string text = sr.ReadToEnd();
                sr.Close();

                text = text + Environment.NewLine + linetext;
                StreamWriter sw = new StreamWriter(logFile);
                sw.Write(text);
                sw.Flush();
                sw.Close();
            }
            catch (Exception ex)
            {
                ErrorLines = ErrorLines + "AddEventItem: " + ex.Message + Environment.NewLine;
            }
        }

        /// <summary>
        /// Returns once every line has been queued, not once uploads finish; their failures show up
        /// later in ErrorLines and as re-logged lines.
        /// </summary>
        public void PostTrackingItemsToOmniture()
        {
            try
            {
                PushToSiteCatalyst();
            }
            catch (Exception ex)
            {
                ErrorLines = ErrorLines + "PostTrackingItemsToOmniture: " + ex.Message + Environment.NewLine;
            }
        }

        private void InitTrackingLogFile()
        {
            try
            {
                // Creating an empty file lets the append and push methods open it for reading
                // without a file-not-found error.
                string logFile = Path.Combine(TrackingLogLocation, TrackingLogName);
                //must initialize if the file does not exists
                if (!File.Exists(logFile))
                {
                    StreamWriter sw = new StreamWriter(logFile);
                    sw.Write("");
                    sw.Flush();
                    sw.Close();
                }

            }
            catch (Exception ex)
            {
                // Messages from this step carry no method prefix, unlike the other ErrorLines
                // entries.
                ErrorLines = ErrorLines + ex.Message + Environment.NewLine;
            }          
        }

        /// <summary>
        /// Holding the monitor for the whole push makes background re-logs wait until every line
        /// has been queued, so they append after the file was emptied, not before.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void PushToSiteCatalyst()
        {
            try
            {
                // Templates with #NAME# tokens, copied and filled per line; values from the log
                // are XML-escaped with SecurityElement.Escape, the constructor's device values are
                // not.
                StringBuilder pageXML = new StringBuilder();
                pageXML.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>").Append("<request>")
                     .Append("<sc_xml_ver>1.0</sc_xml_ver>")
                     .Append("<channel>#CHANNEL#</channel>")
                     .Append("<pageName>#PAGENAME#</pageName>")
                     .Append("<prop1>#PROP1#</prop1>")
                     .Append("<prop2>#PROP2#</prop2>")
                     .Append("<prop3>#PROP3#</prop3>")
                     .Append("<prop4>#PROP4#</prop4>")
                     .Append("<prop5>#PROP5#</prop5>")
                     .Append("<prop6>#PROP6#</prop6>")
                     .Append("<visitorID>#DEVICEID#</visitorID>")
                     .Append("<timestamp>#TRACKDATETIME#</timestamp>")
                     .Append("<reportSuiteID>" + this.Account + "</reportSuiteID>")
                     .Append("</request>");

                // The event template sends an empty channel and carries events and eVar1 to eVar3
                // instead of pageName.
                StringBuilder eventXML = new StringBuilder();
                eventXML.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>").Append("<request>")
                     .Append("<sc_xml_ver>1.0</sc_xml_ver>")
                     .Append("<channel></channel>")
                     .Append("<events>#EVENTNAME#</events>")
                     .Append("<eVar1>#EVAR1#</eVar1>")
                     .Append("<eVar2>#EVAR2#</eVar2>")
                     .Append("<eVar3>#EVAR3#</eVar3>")
                     .Append("<prop1>#PROP1#</prop1>")
                     .Append("<prop2>#PROP2#</prop2>")
                     .Append("<prop3>#PROP3#</prop3>")
                     .Append("<prop4>#PROP4#</prop4>")
                     .Append("<prop5>#PROP5#</prop5>")
                     .Append("<prop6>#PROP6#</prop6>")
                     .Append("<visitorID>#DEVICEID#</visitorID>")
                     .Append("<timestamp>#TRACKDATETIME#</timestamp>")
                     .Append("<reportSuiteID>" + this.Account + "</reportSuiteID>")
                     .Append("</request>");

                string logFile = Path.Combine(TrackingLogLocation, TrackingLogName);
                StreamReader sr = new StreamReader(logFile);
                string text = sr.ReadToEnd();
                sr.Close();

                // Splitting on '\n' and dropping '\r' below handles both "\n" and "\r\n" line
                // endings.
                string[] logLines = text.Split('\n');

                //reset the tracking log file
                StreamWriter sw = new StreamWriter(logFile);
                sw.Write("");
                sw.Flush();
                sw.Close();

                foreach (string currLine in logLines)
                {
                    string intext = currLine.Replace("\r", "");
                    // Skips the blank line left by the leading separator; lines tagged neither
                    // PAGE nor EVENT are dropped, since the file is already empty.
                    if (intext != "")
                    {
                        string[] spArr = intext.Split('|');
                        if (spArr[0] == "PAGE")
                        {
                            // Example: "PAGE|d1|t|ch|home|sel|isi|url" gives DeviceID d1,
                            // TrackDateTime t, Channel ch, PageName home and so on; a line with
                            // fewer than 8 parts throws IndexOutOfRangeException, which ends the
                            // whole push.
                            PageItem pItem = new PageItem(spArr[1], spArr[2], spArr[3], spArr[4], spArr[5], spArr[6], spArr[7]);

                            string postText = pageXML.ToString().Replace("#CHANNEL#", SecurityElement.Escape(pItem.Channel)).Replace("#PAGENAME#", SecurityElement.Escape(pItem.PageName)).Replace("#PROP1#", TrackingiOSVersion)
                                .Replace("#PROP2#", TrackingAppVersion).Replace("#PROP3#", TrackingDeviceType).Replace("#PROP4#", SecurityElement.Escape(pItem.TreatmentSelections)).Replace("#PROP5#", SecurityElement.Escape(pItem.ISIFromPage)).Replace("#PROP6#", SecurityElement.Escape(pItem.URLFromPage)).Replace("#DEVICEID#", SecurityElement.Escape(pItem.DeviceID)).Replace("#TRACKDATETIME#", SecurityElement.Escape(pItem.TrackDateTime));

                            // Re-appends the same fields with a new timestamp, since the Add
                            // method stamps DateTime.Now, not the logged time.
                            Action relog = () => AddPageItem(pItem.DeviceID, pItem.Channel, pItem.PageName, pItem.TreatmentSelections, pItem.ISIFromPage, pItem.URLFromPage);
                            if (!PostRequestToURL(postText, relog))
                            {
                                // Runs on this thread, already inside the monitor, which is
                                // re-entrant, so the synchronized Add call does not block.
                                relog();
                            }
                            
                        }
                        if (spArr[0] == "EVENT")
                        {
                            // Parts 1 to 9 map in order to DeviceID, TrackDateTime, EventName,
                            // EVar1 to EVar3, TreatmentSelections, ISIFromPage and URLFromPage.
                            EventItem evItem = new EventItem(spArr[1], spArr[2], spArr[3], spArr[4], spArr[5], spArr[6], spArr[7], spArr[8], spArr[9]);

                            string postText = eventXML.ToString().Replace("#EVENTNAME#", SecurityElement.Escape(evItem.EventName)).Replace("#EVAR1#", SecurityElement.Escape(evItem.EVar1)).Replace("#EVAR2#", SecurityElement.Escape(evItem.EVar2))
                                .Replace("#EVAR3#", SecurityElement.Escape(evItem.EVar3)).Replace("#PROP1#", TrackingiOSVersion).Replace("#PROP2#", TrackingAppVersion).Replace("#PROP3#", TrackingDeviceType)
                                .Replace("#PROP4#", SecurityElement.Escape(evItem.TreatmentSelections)).Replace("#PROP5#", SecurityElement.Escape(evItem.ISIFromPage)).Replace("#PROP6#", SecurityElement.Escape(evItem.URLFromPage)).Replace("#DEVICEID#", SecurityElement.Escape(evItem.DeviceID)).Replace("#TRACKDATETIME#", SecurityElement.Escape(evItem.TrackDateTime));

                            Action relog = () => AddEventItem(evItem.DeviceID, evItem.EventName, evItem.EVar1, evItem.EVar2, evItem.EVar3, evItem.TreatmentSelections, evItem.ISIFromPage, evItem.URLFromPage);
                            if (!PostRequestToURL(postText, relog))
                            {
                                relog();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLines = ErrorLines + "PushToSiteCatalyst: " + ex.Message + Environment.NewLine;
            }
           
        }

        /// <summary>
        /// False when the upload cannot be queued. An upload that fails once queued calls pRelog,
        /// so its item stays in the log for the next push.
        /// </summary>
        private bool PostRequestToURL(string pRequestXML, Action pRelog)
        {
            bool breturn = true;
            try
            {
                ThreadPool.QueueUserWorkItem(param =>
                {
                    try
                    {
                        //Do asynchronous upload to SiteCatalyst
                        byte[] arrBytes = Encoding.UTF8.GetBytes(pRequestXML);

                        // Each work item makes its own request; the body is the UTF-8 XML, and
                        // ContentLength must equal its byte count or the write fails.
                        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(SendToURL);
                        req.Method = "POST";
                        req.ContentType = "application/x-www-form-urlencoded";
                        req.ContentLength = arrBytes.Length;
      
                        using (Stream reqStream = req.GetRequestStream())
                        {
                            reqStream.Write(arrBytes, 0, arrBytes.Length);
                        }
                        // Closing the response releases the connection; an error status or network
                        // fault throws here and takes the catch path.
                        req.GetResponse().Close();
                    }
                    catch (Exception ex)
                    {
                        // The monitor the synchronized methods of this class take, so a
                        // re-log never interleaves with another write of the log file.
                        lock (this)
                        {
                            ErrorLines = ErrorLines + "PostRequestToURL: " + ex.Message + Environment.NewLine;
                            pRelog();
                        }
                    }
                });               
            }
            catch (Exception ex)
            {
                breturn = false;
                ErrorLines = ErrorLines + "PostRequestToURL: " + ex.Message + Environment.NewLine;
            }

            return breturn;
        }

    }

    /// <summary>
    /// Parsed form of a PAGE line, in the same field order the line stores after its tag.
    /// </summary>
    class PageItem
    {
        public PageItem()
        {
        }

        public PageItem(string pDeviceID, string pTrackDateTime, string pChannel, string pPageName, string pTreatmentSelections, string pISIFromPage, string pURLFromPage)
        {
            this.DeviceID = pDeviceID;
            this.TrackDateTime = pTrackDateTime;
            this.Channel = pChannel;
            this.PageName = pPageName;
            this.TreatmentSelections = pTreatmentSelections;
            this.ISIFromPage = pISIFromPage;
            this.URLFromPage = pURLFromPage;
        }

        public string DeviceID
        {
            get;
            set;
        }

        public string TrackDateTime
        {
            get;
            set;
        }

        public string Channel
        {
            get;
            set;
        }

        public string PageName
        {
            get;
            set;
        }

        public string TreatmentSelections
        {
            get;
            set;
        }

        public string ISIFromPage
        {
            get;
            set;
        }

        public string URLFromPage
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Parsed form of an EVENT line; constructor arguments follow the line's order after its tag.
    /// </summary>
    class EventItem
    {
        public EventItem()
        {
        }

        public EventItem(string pDeviceID, string pTrackDateTime, string pEventName, string pEVar1, string pEVar2, 
            string pEVar3, string pTreatmentSelections, string pISIFromPage, string pURLFromPage)
        {
            this.DeviceID = pDeviceID;
            this.TrackDateTime = pTrackDateTime;
            this.EventName = pEventName;
            this.EVar1 = pEVar1;
            this.EVar2 = pEVar2;
            this.EVar3 = pEVar3;
            this.TreatmentSelections = pTreatmentSelections;
            this.ISIFromPage = pISIFromPage;
            this.URLFromPage = pURLFromPage;
        }

        public string DeviceID
        {
            get;
            set;
        }

        public string TrackDateTime
        {
            get;
            set;
        }

        public string EventName
        {
            get;
            set;
        }

        public string EVar1
        {
            get;
            set;
        }

        public string EVar2
        {
            get;
            set;
        }

        public string EVar3
        {
            get;
            set;
        }

        public string TreatmentSelections
        {
            get;
            set;
        }

        public string ISIFromPage
        {
            get;
            set;
        }

        public string URLFromPage
        {
            get;
            set;
        }
    }
}
