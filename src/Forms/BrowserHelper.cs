using System;
using System.Net;
using EO.WebBrowser;

namespace dramenix.Forms
{
    public static class BrowserHelper
    {
        /// <summary>
        /// Queues the script in the WebView; safe to call from any thread.
        /// </summary>
        public static void ExecuteScript(WebView webView, string script)
        {
            webView.QueueScriptCall(script);
        }

        /// <summary>
        /// Downloads an image as a data URL: "data:&lt;content type&gt;;base64,&lt;bytes&gt;".
        /// </summary>
        public static string DownloadImage(string url)
        {
            using (WebClient client = new WebClient())
            {
                byte[] imageBytes = client.DownloadData(url);
                return "data:" + client.ResponseHeaders[HttpResponseHeader.ContentType] + ";base64," + Convert.ToBase64String(imageBytes);
            }
        }
    }
}
