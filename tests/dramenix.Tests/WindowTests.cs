using System;
using System.Linq;
using System.Net;
using System.Threading;
using dramenix.Helper;
using EO.WebBrowser;
using Xunit;

namespace dramenix.Tests
{
    /// <summary>The windows that the page opens: image search, leads, LinkedIn, logins and links.</summary>
    [Collection("Outlook")]
    public class WindowTests
    {
        private readonly HostFixture outlook;

        public WindowTests(HostFixture outlook) { this.outlook = outlook; }

        [Fact]
        public void ImageSearchRunsGrabberAndHandsOnThePickedImage()
        {
            byte[] image = { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };
            var listener = new HttpListener();
            // A port from 20000 to 39999; Random.Next excludes the upper bound.
            int port = new Random().Next(20000, 40000);
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // Answers a single request only, so the picked image must be the one fetch made.
            listener.BeginGetContext(result =>
            {
                HttpListenerContext context = listener.EndGetContext(result);
                context.Response.ContentType = "image/png";
                context.Response.OutputStream.Write(image, 0, image.Length);
                context.Response.Close();
            }, null);

            int mark = outlook.Mark;
            outlook.Run("page SetOutlookLanguage en", "page GetImageFromGoogle ACME logo", "loaded <img src=\"x.png\">");
            // The query "ACME logo" is expected URL-encoded as ACME+logo.
            outlook.Expect(mark, "url https://www.google.de/search?q=ACME+logo&");
            // The alert is in English because the language was set to en above.
            outlook.Expect(mark, "alert(\"Please select an image\")");
            // The script injected into the search page starts with jQuery and hands the picked
            // source back through extInvoke.
            string script = WebView.Newest(v => v.HasFunction("pushImageToOutlook")).Scripts.Last();
            Assert.StartsWith(LongStrings.jquery, script);
            Assert.Contains("jQuery v3", LongStrings.jquery);
            Assert.Contains("eoapi.extInvoke('pushImageToOutlook', [pickedSrc]);", script);

            // An empty pick keeps the image search window open.
            outlook.Run("page pushImageToOutlook \"\"");
            Assert.NotNull(outlook.Window("BrowserGoolgeImageSearch"));
            outlook.Run("page pushImageToOutlook http://127.0.0.1:" + port + "/logo.png");
            outlook.Expect(mark, "globalUpdateImage('data:image/png;base64," + Convert.ToBase64String(image) + "');");
            Assert.Null(outlook.Window("BrowserGoolgeImageSearch"));
            listener.Stop();

            // A data URL is handed on as it is, with no download; the listener is already stopped.
            outlook.Run("page GetImageFromGoogle logo", "page pushImageToOutlook data:image/gif;base64,R0lG");
            outlook.Expect(mark, "globalUpdateImage('data:image/gif;base64,R0lG');");
        }

        [Fact]
        public void LeadsTabOpensAndClosesAndLinkedInUnsupportedPageIsReloaded()
        {
            int mark = outlook.Mark;
            outlook.Run("page OpenLeadsTab https://leads.example/list");
            Assert.Equal("https://leads.example/list", outlook.Run(() => outlook.Window("BrowserCustom").Text));
            outlook.Run("page CloseExternalBrowser");
            Assert.Null(outlook.Window("BrowserCustom"));

            // LinkedIn's unsupported-browser page is expected to be reloaded with
            // allowUnsupportedBrowser=true.
            outlook.Run("page OpenWindowInOutlook https://www.linkedin.com/feed", "loaded <div class=\"unsupported-page\"></div>");
            outlook.Expect(mark, "url https://www.linkedin.com/?allowUnsupportedBrowser=true");
            outlook.Run("page CloseExternalBrowser");
        }

        [Fact]
        public void LinkedInTokenIsForwardedAndItsWindowCloses()
        {
            int mark = outlook.Mark;
            // The LinkedIn window stays hidden, and a header without a token leaves it open.
            outlook.Run("page OpenWindowInOutlook https://www.linkedin.com/sales?orig=snaptoken", "header Accept: text/html");
            Assert.False(outlook.Run(() => outlook.Window("LinkedInSearchWrapper").Visible));
            outlook.Run("header Csrf-Token: ajax:'42");
            // The single quote in the token is escaped as \' inside the JavaScript string.
            outlook.Expect(mark, "window.forwardLinkedInToken('ajax:\\'42');");
            Assert.Null(outlook.Window("LinkedInSearchWrapper"));
        }

        [Fact]
        public void SalesforceLoginHandsBackTheCodeAndCloses()
        {
            int mark = outlook.Mark;
            // %27 is decoded to a quote and then escaped as \'; the window is expected gone about
            // a second later.
            outlook.Run("page AuthenticateSalesforce https://login.example/oauth", "navigate https://www.talmelia.com/oauth?code=c%271&app=c%27rm&success=o%27k");
            outlook.Expect(mark, "window.outlookOAuthResponse('c\\'1', null, 'c\\'rm', 'o\\'k');");
            Thread.Sleep(1000);
            Assert.Null(outlook.Window("BrowserCustom"));

            // The user closes the window before it closes itself.
            outlook.Run("page AuthenticateSalesforce https://login.example/oauth", "navigate https://www.talmelia.com/oauth?code=c2", "close BrowserCustom");
            Thread.Sleep(1000);
            Assert.Null(outlook.Window("BrowserCustom"));
        }

        [Fact]
        public void LoginRedirectsErrorTokenXingAndSsoAreHandedBack()
        {
            // The error and its description are joined by a space, with + decoded as a space; the
            // token comes from the fragment, the SSO result from the page's pre text, and XING's
            // from oauth_token.
            string[,] cases =
            {
                { "navigate https://www.talmelia.com/oauth?error=access_denied&error_description=User+denied", "window.outlookOAuthResponse(null, 'access_denied User denied', '', '');" },
                { "navigate https://www.talmelia.com/cb#access_token=tok9&expires_in=3600", "window.outlookOAuthResponse('tok9', null, '', '');" },
                { "navigate https://api.talmelia.com/api/sso/google/callback?x=1|loaded <pre>sso-result</pre>", "window.outlookOAuthResponse('sso-result', null, '', '');" },
                { "navigate https://www.talmelia.com/xing-login.html?oauth_token=xt&oauth_verifier=v", "window.outlookOAuthResponse('xt', null, '', '');" },
            };
            for (int i = 0; i < cases.GetLength(0); i++)
            {
                int mark = outlook.Mark;
                outlook.Run("page AuthenticateSalesforce https://login.example/oauth");
                // Each case may hold two host lines split at "|".
                outlook.Run(cases[i, 0].Split('|'));
                outlook.Expect(mark, cases[i, 1]);
            }
            Thread.Sleep(1000);
            // Unlike a code, these responses leave the login window open.
            Assert.NotNull(outlook.Window("BrowserCustom"));
            outlook.Run("page CloseExternalBrowser");
        }

        [Fact]
        public void DynamicsLoginHandsBackTheCode()
        {
            int mark = outlook.Mark;
            outlook.Run("page AuthenticateDynamicsWindows https://login.example/dyn", "navigate https://www.talmelia.com/dyn?code=d%2742");
            outlook.Expect(mark, "window.outlookDynamicsWindowsResponse('d\\'42', '');");
        }

        [Fact]
        public void NewWindowLinksOpenInAddInWindowOrAsMail()
        {
            int mark = outlook.Mark;
            // A XING profile link opens in an add-in window titled with its URL; a mailto link
            // becomes an Outlook mail whose %20 is decoded to a space.
            outlook.Run("window https://www.xing.com/profile/Anna_Smith");
            Assert.Equal("https://www.xing.com/profile/Anna_Smith", outlook.Run(() => outlook.Window("BrowserCustom").Text));
            outlook.Run("page CloseExternalBrowser", "window mailto:anna@acme.example?subject=Hello%20Anna");
            outlook.Expect(mark, "Outlook shows a new mail: To=anna@acme.example, Subject=Hello Anna");
        }
    }
}
