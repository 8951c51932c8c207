using System;
using System.Diagnostics;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using EO.WebBrowser;

namespace dramenix.Forms
{
    public partial class BrowserCustom : Form
    {
        private AuthenticationCallback authenticationCallback { get; set; }
        /// <summary>
        /// Arguments depend on the flow: (token, verifier, xing error), (code, error,
        /// error_description, app, success), (access token, "", ""), or only the first one for
        /// Dynamics and SSO pages.
        /// </summary>
        public delegate void AuthenticationCallback(String arg1, String arg2, String arg3, String arg4, String arg5);
        delegate void CloseDelegate();
        private bool isDynamicWindowsLogin;
        private String initialUrl;
        private bool dynamicsLoadCompleted;

        /// <summary>
        /// UrlChanged is only hooked when a callback is given; LoadCompleted is always hooked.
        /// </summary>
        public BrowserCustom(String url, AuthenticationCallback _authenticationCallback = null, bool isDynamicWindowsLogin = false)
        {
            initialUrl = url;
            InitializeComponent();
            this.isDynamicWindowsLogin = isDynamicWindowsLogin;
            if (_authenticationCallback != null)
            {
                this.authenticationCallback = _authenticationCallback;
                webView.UrlChanged += webView_UrlChanged;
            }

            webView.LoadCompleted += webView_LoadCompleted;
            webView.Url = url;
            this.Text = url;
        }

        private void webView_LoadCompleted(object sender, EventArgs e)
        {
            // LinkedIn pages return here and never reach the callback branches.
            if (webView.Url != null && webView.Url.StartsWith("https://www.linkedin.com/"))
            {
                if (webView.GetHtml().Contains("class=\"unsupported-page\""))
                {
                    webView.LoadUrl("https://www.linkedin.com/?allowUnsupportedBrowser=true");
                }
                return;
            }

            if (isDynamicWindowsLogin)
            {
                // The flag limits the callback to the first completed load whose URL starts with
                // the initial URL.
                if (!dynamicsLoadCompleted && webView.Url.StartsWith(initialUrl))
                {
                    dynamicsLoadCompleted = true;
                    authenticationCallback(webView.Url, null, null, null, null);

                    // Close Form asynchron, otherwise update of new data does not work properly.

                    var newThread = new Thread(() =>
                    {
                        // Invoke is needed because Close must run on the UI thread, not on this
                        // worker.
                        Thread.Sleep(500);
                        try
                        {
                            this.Invoke(new CloseDelegate(this.Close));
                        }
                        catch (InvalidOperationException)
                        {
                            // The user closed the window already, or an earlier redirect did.
                        }
                    });
                    newThread.Start();
                }
            }
            else if (webView.Url != null && System.Text.RegularExpressions.Regex.Match(webView.Url, @"^https\:\/\/(api.stg|api)\.talmelia\.com\/api\/sso\/(microsoft|google)\/callback").Success && authenticationCallback != null)
            {
                // On the SSO callback page the page's plain text is the result handed back.
                String text = webView.GetText();
                authenticationCallback(text, null, null, null, null);

                // Close Form asynchron, otherwise update of new data does not work properly.

                var newThread = new Thread(() =>
                {
                    Thread.Sleep(500);
                    try
                    {
                        this.Invoke(new CloseDelegate(this.Close));
                    }
                    catch (InvalidOperationException)
                    {
                        // The user closed the window already, or an earlier redirect did.
                    }
                });
                newThread.Start();
            }
        }

        private void webView_UrlChanged(object sender, EventArgs e)
        {
            try
            {
                // Only redirects to the fixed site prefix are considered.
                if (webView.Url != null && webView.Url.StartsWith("https://www.talmelia.com/") && authenticationCallback != null)
                {
                    Uri uri = new Uri(webView.Url);
                    if (webView.Url.Contains("xing-login.html"))
                    {
                        String oauth_token = HttpUtility.ParseQueryString(uri.Query).Get("oauth_token");
                        String oauth_verifier = HttpUtility.ParseQueryString(uri.Query).Get("oauth_verifier");
                        String xing_error = HttpUtility.ParseQueryString(uri.Query).Get("xing_error");
                        // This branch does not close the window and reports again on every
                        // matching URL change.
                        authenticationCallback(oauth_token, oauth_verifier, xing_error, null, null);
                    }
                    else if (webView.Url.Contains("code=") || webView.Url.Contains("error_description=") || webView.Url.Contains("app=") || webView.Url.Contains("success="))
                    {
                        String error = HttpUtility.ParseQueryString(uri.Query).Get("error");
                        String error_description = HttpUtility.ParseQueryString(uri.Query).Get("error_description");
                        String code = HttpUtility.ParseQueryString(uri.Query).Get("code");
                        String app = HttpUtility.ParseQueryString(uri.Query).Get("app");
                        String success = HttpUtility.ParseQueryString(uri.Query).Get("success");
                        // Query values that are absent arrive as null.
                        authenticationCallback(code, error, error_description, app, success);
                   


                        // Close Form asynchron, otherwise update of new data does not work properly.

                        var newThread = new Thread(() =>
                        {
                            Thread.Sleep(500);
                            try
                            {
                                this.Invoke(new CloseDelegate(this.Close));
                            }
                            catch (InvalidOperationException)
                            {
                                // The user closed the window already, or an earlier redirect did.
                            }
                        });
                        newThread.Start();
                    }
                    else if (webView.Url.Contains("access_token="))
                    {
                        // The token is in the fragment, not the query; Substring drops the leading
                        // '#'. Example: "#access_token=abc&expires_in=3600" gives "abc". With no
                        // fragment, Substring throws and the catch below swallows it. The value is
                        // not URL-decoded, and the last access_token pair wins.
                        var fragment = uri.Fragment.Substring(1);
                        String access_token = "";
                        foreach (var part in fragment.Split('&'))
                        {
                            var keyValue = part.Split('=');
                            if (keyValue[0] == "access_token")
                            {
                                access_token = keyValue[1];
                            }
                        }

                        authenticationCallback(access_token, "", "", null, null);

                        // Close Form asynchron, otherwise update of new data does not work properly.

                        var newThread = new Thread(() =>
                        {
                            Thread.Sleep(500);
                            try
                            {
                                this.Invoke(new CloseDelegate(this.Close));
                            }
                            catch (InvalidOperationException)
                            {
                                // The user closed the window already, or an earlier redirect did.
                            }
                        });
                        newThread.Start();
                    }
                }
            }
            catch (Exception exc)
            {
                // Failures are only written to debug output; no callback runs and the window stays
                // open.
                Debug.WriteLine(exc);
                return;
            }
        }
    } // End class
} // end ns
