/*
 * Extends WebClient so every request it creates gets a configurable timeout in milliseconds, 30000
 * (30 seconds) unless one is given.
 */
using System;
using System.Net;

namespace MobileFramework
{
    public class WebData : WebClient
    {
        private int _timeout;

        public WebData()
	    {
		    _timeout = 30000;
	    }

        public WebData(int timeout)
	    {
		    _timeout = timeout;
	    }

        public int Timeout { get { return _timeout; } set { _timeout = value; } }

        /// <summary>
        /// WebClient calls this for each operation, so a Timeout change applies to the next
        /// request, not one already running.
        /// </summary>
        protected override WebRequest GetWebRequest(Uri address)
        {
            var result = base.GetWebRequest(address);
            result.Timeout = _timeout; 
            return result;
        }

        protected override void OnDownloadProgressChanged(DownloadProgressChangedEventArgs e)
        {
            base.OnDownloadProgressChanged(e);
        }

        protected override void OnDownloadDataCompleted(System.Net.DownloadDataCompletedEventArgs args)
        {
            base.OnDownloadDataCompleted(args);
        }

    }
}
