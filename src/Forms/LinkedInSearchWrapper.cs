using EO.WebBrowser;
using System;
using System.Windows.Forms;
using dramenix.Helper;

namespace dramenix.Forms
{
    public partial class LinkedInSearchWrapper : Form
    {
        /// <summary>
        /// Stays null when the constructor gets no callback; the call below then throws
        /// NullReferenceException, which is caught, and the window stays open.
        /// </summary>
        private GetLeadsCallback getLeadsCallback { get; set; }
        public delegate void GetLeadsCallback(String leads);
        delegate void CloseDelegate();

        /// <summary>
        /// Handlers are attached before Url is set, so the first navigation's headers and load are
        /// already observed.
        /// </summary>
        public LinkedInSearchWrapper(String url, GetLeadsCallback _getLeadsCallback = null)
        {
            InitializeComponent();
            webView.AfterReceiveHeaders += WebView_AfterReceiveHeaders;
            webView.LoadCompleted += WebView_LoadCompleted;
            webView.Url = url;
            this.Text = url;

            if (_getLeadsCallback != null)
            {
                this.getLeadsCallback = _getLeadsCallback;
            }
        }

        private void WebView_AfterReceiveHeaders(object sender, ResponseEventArgs e)
        {
            // If e.Request is null it means there was no network request involved.
            // For example, if the navigation happens in the same process (do not
            // navigation to a different page after all), EO.WebBrowser will retrieve
            // the data from its internal cache and use that to render the content.
            // In this case, e.Request will be null.
            if (e.Request == null)
            {
                return;
            }

            try
            {
                // The first request carrying a Csrf-Token header ends the window: its value goes
                // to the callback, and only then is the form closed.
                String headerValue = e.Request.Headers.Get("Csrf-Token");
                if (headerValue != null)
                {
                    getLeadsCallback(headerValue);
                    Close();
                }
            }
            catch (System.NullReferenceException)
            {
                return;
            }
        }

        private void WebView_LoadCompleted(object sender, EventArgs e)
        {
            // A page marked as unsupported is reloaded with a flag asking the site to continue,
            // and LoadCompleted runs again for it.
            if (webView.GetHtml().Contains("class=\"unsupported-page\""))
            {
                webView.LoadUrl("https://www.linkedin.com/?allowUnsupportedBrowser=true");
            }
        }
    }
}
