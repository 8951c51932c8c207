/*
 * Hosts a web page in a Windows Forms window and connects it to the Outlook add-in in both
 * directions. The constructor prepares the engine cache and builds a block of JavaScript globals
 * from saved settings. It then loads the page and registers named extension functions that page
 * script can call back into .NET. Scripts bound for the page go through InjectScript. Forced
 * scripts run at once; the rest wait in a shared static queue that a background thread empties
 * every 250 ms, but only after the page has called ApplicationReady. Public methods such as
 * MakeApiCall, PushAddress and ShowSettings queue a script and then show the window, and a user
 * close only hides it.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using EO.WinForm;
using EO.WebBrowser;
using EO.Base;
using dramenix.Forms;
using dramenix.Module;
using System.Windows.Forms.VisualStyles;
using System.Reflection;
using Microsoft.Win32;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

namespace dramenix.Forms
{
    public class Browser : Form
    {
        private static readonly string[] outlookBrowserLinks = new string[] { "xing.com", "linkedin.com" };
        /// <summary>
        /// Holds only the most recently opened in-app window, because every opener overwrites it.
        /// CloseExternalBrowser can therefore close only that latest one.
        /// </summary>
        private BrowserCustom openedExternalBrowser;
        /// <summary>
        /// Static, so it is shared by every Browser instance. It is set to true by
        /// CallFromJavascript_ApplicationReady and nothing in this class sets it back to false.
        /// </summary>
        private static bool ReadyForExecution = false;
        /// <summary>
        /// Scripts waiting for the page to be ready. The list is also the lock object used by both
        /// InjectScript and the drain thread, so the two never touch it at the same time.
        /// </summary>
        private static List<string> ScriptExecutionQueue = new List<string>();

        private System.ComponentModel.IContainer components = null;
        private EO.WinForm.WebControl webControl1;
        private EO.WebBrowser.WebView webView;

        private GrabIntoOutlookCallback grabIntoOutlookCallback { get; set; }
        private ShowTalmeliaDelegate showTalmeliaDelegate { get; set; }
        private ReadyForExecutionCallback readyForExecutionCallback { get; set; }
        public delegate void ShowTalmeliaDelegate();
        public delegate bool GrabIntoOutlookCallback(TalmeLiaContact contact);
        public delegate void ReadyForExecutionCallback();
        /// <summary>
        /// If this is blank after trimming, the constructor replaces it with the local file URL
        /// returned by InitializeBrowserFiles.
        /// </summary>
        public string DataQualityUrl = "https://dataquality.vendor.example/latest/index.html";

        public Browser(GrabIntoOutlookCallback _grabIntoOutlookCallback, ShowTalmeliaDelegate _showTalmeliaDelegate, ReadyForExecutionCallback _readyForExecutionCallback)
        {
            InitializeComponent();

            // Use local data quality file
            if (DataQualityUrl.Trim().Length == 0)
            {
                DataQualityUrl = InitializeBrowserFiles();
            }

            grabIntoOutlookCallback = _grabIntoOutlookCallback;
            showTalmeliaDelegate = _showTalmeliaDelegate;
            readyForExecutionCallback = _readyForExecutionCallback;

            EO.WebBrowser.Runtime.AddLicense("YOUR_EO_WEBBROWSER_LICENSE_KEY");

            // Terminal installs skip the cache relocation and keep the engine's default cache
            // location.
            if (!Properties.Settings.Default.isTerminal)
            {
                var applicationData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                var talmeliaOAppDataPath = applicationData + "\\talmeLia GmbH\\talmeLia Outlook Add-in";
                var cachePath = talmeliaOAppDataPath + "\\Cache";
                var browserCachePath = applicationData + "\\Temp\\eo.webbrowser.cache.15.2.78.2";
                Directory.CreateDirectory(cachePath);
                // One-time migration of the engine's former cache folder under Temp. It runs only
                // when the old cache and the add-in data folder both exist and the marker file is
                // absent. The marker written at the end stops the copy from repeating on later
                // starts.
                if (Directory.Exists(browserCachePath) && Directory.Exists(talmeliaOAppDataPath) && !File.Exists(talmeliaOAppDataPath + "\\migration_to_new_cache_folder_successfull"))
                {
                    foreach (string dirPath in Directory.GetDirectories(browserCachePath, "*", SearchOption.AllDirectories))
                    {
                        // Recreates the whole folder tree first so the File.Copy calls below have
                        // target directories. Replace swaps the old cache prefix for the new cache
                        // root in each path.
                        Directory.CreateDirectory(dirPath.Replace(browserCachePath, cachePath));
                    }
                    foreach (string newPath in Directory.GetFiles(browserCachePath, "*.*", SearchOption.AllDirectories))
                    {
                        // The overwrite flag replaces files already present in the new cache
                        // instead of throwing.
                        File.Copy(newPath, newPath.Replace(browserCachePath, cachePath), true);
                    }
                    File.WriteAllText(talmeliaOAppDataPath + "\\migration_to_new_cache_folder_successfull", "true");
                }
                EO.WebBrowser.Runtime.DefaultEngineOptions.CachePath = cachePath;
            }
            EO.WebEngine.BrowserOptions options = new EO.WebEngine.BrowserOptions();
            // The remote page keeps the same-origin policy.
            options.EnableWebSecurity = true;
            webView.SetOptions(options);

            // Code to inject into browser on instanciation
            StringBuilder jsInitCode = new StringBuilder();
            // These three globals start as true, but MakeApiCall and PushAddress later call
            // MAKE_OUTLOOK_APICALL and PUSH_ADDRESS as functions. The loaded page must replace
            // them with functions before those queued scripts run.
            jsInitCode.Append("var ENVIRONMENT_IS_OUTLOOK = true; var MAKE_OUTLOOK_APICALL = true; var PUSH_ADDRESS = true;");
            jsInitCode.Append("var drameNixSettings = {};");

            // String settings are written as single-quoted JS literals. Boolean settings go
            // through BoolToJsString so they appear as bare true or false.
            jsInitCode.Append("drameNixSettings.licenseKey='" + Properties.Settings.Default.LicenseKey + "';");
            jsInitCode.Append("drameNixSettings.clientId='" + Properties.Settings.Default.ClientId + "';");
            jsInitCode.Append("drameNixSettings.productId='" + Properties.Settings.Default.ProductId + "';");
            // Salesforce Relevant Settings
            jsInitCode.Append("drameNixSettings.salesforceSelected=" + BoolToJsString(Properties.Settings.Default.SalesforceGrabDirectly) + ";");
            jsInitCode.Append("drameNixSettings.salesforceUrl='" + Properties.Settings.Default.SalesforceBaseUrl + "';");
            jsInitCode.Append("drameNixSettings.salesforceLeadsDeactivated=" + BoolToJsString(Properties.Settings.Default.SalesforceLeadsDisabled) + ";");
            jsInitCode.Append("drameNixSettings.salesforceGermanSalutation=" + BoolToJsString(Properties.Settings.Default.SalesforceGermanSalutation) + ";");
            jsInitCode.Append("drameNixSettings.salesforceLeadRecordTypesExist=" + BoolToJsString(Properties.Settings.Default.SalesforceLeadRecordTypesExist) + ";");
            jsInitCode.Append("drameNixSettings.salesforceAccountRecordTypesExist=" + BoolToJsString(Properties.Settings.Default.SalesforceAccountRecordTypesExist) + ";");
            jsInitCode.Append("drameNixSettings.salesforceContactRecordTypesExist=" + BoolToJsString(Properties.Settings.Default.SalesforceContactRecordTypesExist) + ";");
            // Dynamics Relevant Settings
            jsInitCode.Append("drameNixSettings.dynamicsSelected=" + BoolToJsString(Properties.Settings.Default.DynamicsGrabDirectly) + ";");
            jsInitCode.Append("drameNixSettings.dynamicsUrl='" + Properties.Settings.Default.DynamicsBaseUrl + "';");
            // Pipedrive Relevant Settings
            jsInitCode.Append("drameNixSettings.pipedriveSelected=" + BoolToJsString(Properties.Settings.Default.PipedriveGrabDirectly) + ";");
            jsInitCode.Append("drameNixSettings.pipedriveApiToken='" + Properties.Settings.Default.PipedriveApiToken + "';");
            // Unlike the flags above, isMsi and isTerminal are written as quoted C# ToString text,
            // so page code receives 'True' or 'False' strings rather than JS booleans.
            jsInitCode.Append("drameNixSettings.isMsi='" + Properties.Settings.Default.isMsi.ToString() + "';");
            jsInitCode.Append("drameNixSettings.isTerminal='" + Properties.Settings.Default.isTerminal.ToString() + "';");
            // The language code is upper-cased, so a saved "de" reaches the page as 'DE'.
            jsInitCode.Append("drameNixSettings.Language='" + Properties.Settings.Default.Language.ToUpper() + "';");

            // Legacy
            jsInitCode.Append("var addinLoading = true;");
            jsInitCode.Append("var outlookOAuthResponse = function(){};");
            jsInitCode.Append("var isGrabberVisible = false;");
            webView.JSInitCode = jsInitCode.ToString();

            // Assigning Url starts loading the page. The init code above was assigned first, so it
            // is already set when the load starts.
            webView.Url = DataQualityUrl;

            // Each registered name becomes callable from page script. The handler reads the passed
            // values from e.Arguments by position.
            webView.RegisterJSExtensionFunction("SetOutlookLanguage", CallFromJavascript_SetLanguage);
            webView.RegisterJSExtensionFunction("GrabIntoOutlook", CallFromJavascript_GrabIntoOutlook);
            webView.RegisterJSExtensionFunction("GetImageFromGoogle", CallFromJavascript_GetImageFromGoogle);
            webView.RegisterJSExtensionFunction("OpenLeadsTab", CallFromJavascript_OpenLeadsTab);
            webView.RegisterJSExtensionFunction("ApplicationReady", CallFromJavascript_ApplicationReady);
            webView.RegisterJSExtensionFunction("ToggleDebugInterface", CallFromJavascript_ToggleDebugInterface);

            webView.RegisterJSExtensionFunction("AuthenticateSalesforce", CallFromJavascript_AuthenticateSalesforce);
            webView.RegisterJSExtensionFunction("AuthenticateDynamicsWindows", CallFromJavascript_AuthenticateDynamicsWindows);
            webView.RegisterJSExtensionFunction("ToggleEnableShortcut", CallFromJavascript_ToggleEnableShortcut);
            webView.RegisterJSExtensionFunction("OpenWindowInOutlook", CallFromJavascript_OpenWindowInOutlook);
            webView.RegisterJSExtensionFunction("CloseExternalBrowser", CallFromJavascript_CloseExternalBrowser);


            // Popup and target="_blank" requests are routed to HandleNewWindow instead of opening
            // another engine window.
            webView.NewWindow += HandleNewWindow;
            webView.CertificateError += CertificateError;
            webView.NeedClientCertificate += handleNeedClientCertificate;
            EO.Base.Runtime.Exception += new EO.Base.ExceptionEventHandler(RuntimeEventHandler);

            // Drain loop. It runs as a background thread so it does not keep the process alive,
            // and it polls every 250 ms. It holds the queue lock while running the whole batch, so
            // InjectScript callers wait until the batch finishes. Scripts run in the order they
            // were added.
            new System.Threading.Thread(() =>
            {
                System.Threading.Thread.CurrentThread.IsBackground = true;

                while (true)
                {
                    System.Threading.Thread.Sleep(250);

                    if (ReadyForExecution)
                    {
                        lock (ScriptExecutionQueue)
                        {
                            foreach (var item in ScriptExecutionQueue)
                            {
                                // This call is made from the worker thread, not the UI thread; how
                                // the script reaches the view is handled by
                                // BrowserHelper.ExecuteScript.
                                BrowserHelper.ExecuteScript(webView, item);

                            }
                            // The list is cleared only after the full batch has run. Scripts added
                            // meanwhile are blocked by the lock and land in the next batch.
                            ScriptExecutionQueue.Clear();
                        }
                    }
                }
            }).Start();

            Load += Browser_Load;
        }
        private void handleNeedClientCertificate(object sender, NeedClientCertificateEventArgs e)
        {
            // Any site that asks for a client certificate is continued without one.
            e.ContinueWithoutCertificate();
        }
        private void RuntimeEventHandler(object sender, EO.Base.ExceptionEventArgs e)
        {
        }
        public void newEmailParseRequest(EmailParseRequest request)
        {
            // Both scripts are queued rather than forced, so they run in this order and only once
            // the page has reported ready.
            InjectScript("console.log('parse');", false);
            // The request object is serialized to JSON and inserted inline as the function's
            // argument literal.
            InjectScript("window.newEmailParseRequest(" + HttpClient.jsonSerializer.Serialize(request) + ");", false);
        }
        public void MakeManualEmailParseRequest(EmailParseRequest request)
        {
            InjectScript("window.newManualEmailParseRequest(" + HttpClient.jsonSerializer.Serialize(request) + ");", false);
            this.MakeFormVisible();
        }

        /// <summary>
        /// With force set, the script runs immediately even before the page is ready, and it can
        /// overtake scripts still queued. Otherwise it is appended and runs on the next drain after
        /// readiness.
        /// </summary>
        public void InjectScript(string script, bool force = false)
        {
            if (force == true)
            {
                BrowserHelper.ExecuteScript(webView, script);
            }
            else
            {
                lock (ScriptExecutionQueue)
                {
                    ScriptExecutionQueue.Add(script);
                }
            }
        }


        /// <summary>
        /// Intercepts all connections from the browser when a _blank or popup link is clicked.
        /// Links to the listed social networks are opened in an internal browser window,
        /// other web links in the user´s default browser and mailto links in a new mail item.
        /// </summary>
        private void HandleNewWindow(object sender, NewWindowEventArgs e)
        {
            try
            {
                // The "http" prefix test covers both http and https. Any other scheme falls
                // through to the mailto branch.
                if (!string.IsNullOrWhiteSpace(e.TargetUrl) && e.TargetUrl.StartsWith("http"))
                {
                    Uri targetUri = new Uri(e.TargetUrl);
                    if (outlookBrowserLinks.Any(o => targetUri.Host.Contains(o)))
                    {
                        openedExternalBrowser = new BrowserCustom(e.TargetUrl);
                        openedExternalBrowser.Show();
                    }
                    else
                    {
                        // Process.Start with a URL hands it to the shell, which opens the user's
                        // default browser.
                        System.Diagnostics.Process.Start(e.TargetUrl);
                    }
                }
                // Open Email Client
                else if (e.TargetUrl.StartsWith("mailto:"))
                {
                    // Worked example: "mailto:X?subject=Hi%20there&body=Y" becomes
                    // "X?subject=Hi%20there&body=Y". The receiver is the text before '?', which is
                    // X. The subject is the text after "subject=" up to the next '&', unescaped to
                    // "Hi there". Without '?' the whole remainder is the receiver, and without
                    // "subject=" the subject is empty.
                    string mailToStr = e.TargetUrl.Replace("mailto:", "");
                    string mailToReceiver = mailToStr.Contains('?') ? mailToStr.Substring(0, mailToStr.IndexOf('?')) : mailToStr;
                    string mailToSubject = mailToStr.Contains("subject=") ? System.Uri.UnescapeDataString(mailToStr.Substring(mailToStr.IndexOf("subject=") + "subject=".Length).Split('&')[0]) : "";

                    Microsoft.Office.Interop.Outlook.Application application = new Microsoft.Office.Interop.Outlook.Application();
                    // Creates a new mail item through Outlook interop, and Display(true) opens it
                    // modally. Any exception here, or a null TargetUrl reaching the StartsWith
                    // call, lands in the empty catch below.
                    Microsoft.Office.Interop.Outlook._MailItem mailItem = (Microsoft.Office.Interop.Outlook._MailItem)(application.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem));
                    mailItem.To = mailToReceiver;
                    mailItem.Subject = mailToSubject;
                    mailItem.Display(true);
                }
            }
            catch (Exception) { }
        }
        private string InitializeBrowserFiles()
        {
            string browserFilesPath = "";
            // Extract whole browser directory into new directory on user's harddrive
            if (Properties.Settings.Default.isMsi == false || Properties.Settings.Default.isTerminal == false)
            {
                string tempPath = Path.GetTempPath() + "ixraDex";
                // Backslashes become forward slashes for the URL, and the trailing slash lets the
                // file name be appended directly in the return statement.
                browserFilesPath = "file:///" + tempPath.Replace("\\", "/") + "/";
                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }
                string resourceName = "dramenix.browserfiles.zip";
                string outputZipFile = tempPath + "\\" + resourceName;
                using (Stream outStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                {
                    // The resource is copied to disk through a single buffer sized from the stream
                    // length, so the zip lands next to its extraction folder.
                    FileStream file = File.Create(outputZipFile, (int)outStream.Length);
                    byte[] buffer = new byte[outStream.Length];
                    outStream.Read(buffer, 0, buffer.Length);
                    file.Write(buffer, 0, buffer.Length);
                    file.Close();
                    file.Dispose();
                }
                FastZip fastZip = new FastZip();
                // The empty file filter applies no name filtering, so all entries are extracted
                // into tempPath.
                fastZip.ExtractZip(outputZipFile, tempPath, "");
            }
            else
            {

                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Office\Outlook\Addins\" + "talmelia-outlook-addin");
                string manifestPath = (string)key.GetValue("Manifest");
                key.Close();
                manifestPath = manifestPath.Substring(("file:///").Length);
                int index = manifestPath.IndexOf('|');
                manifestPath = manifestPath.Substring(0, index);
                string addinDir = Path.GetDirectoryName(manifestPath);
                browserFilesPath = "file:///" + addinDir.Replace("\\", "/") + "/";
            }
            return browserFilesPath + "Index.html";
        }

        #region JavaScript Communication
        /// <summary>
        /// This is the only place ReadyForExecution becomes true. From here on the drain thread
        /// flushes everything, including scripts queued before the page finished loading. The owner
        /// is notified afterwards.
        /// </summary>
        private void CallFromJavascript_ApplicationReady(object sender, JSExtInvokeArgs e)
        {
            ReadyForExecution = true;
            readyForExecutionCallback();
        }
        private void CallFromJavascript_ToggleDebugInterface(object sender, JSExtInvokeArgs e)
        {
            try
            {
                // Opens the engine's debug tools; any failure is swallowed.
                WebView.ShowDebugUI();
            }
            catch (Exception) { }
        }
        private void CallFromJavascript_CloseExternalBrowser(object sender, JSExtInvokeArgs e)
        {
            if (openedExternalBrowser != null)
            {
                openedExternalBrowser.Close();
            }
        }
        /// <summary>
        /// Normalizes the language from the page: it is lower-cased, "gb" maps to "en", and
        /// anything other than "de" or "en" falls back to "en". For example, "DE" becomes "de" and
        /// "FR" becomes "en". The result is saved and applied as the add-in culture.
        /// </summary>
        private void CallFromJavascript_SetLanguage(object sender, JSExtInvokeArgs e)
        {
            string language = e.Arguments[0] as string;
            language = language.ToLower();
            if (language == "gb")
            {
                language = "en";
            }
            if (language != "de" && language != "en")
            {
                language = "en";
            }
            Properties.Settings.Default.Language = language;
            Properties.Settings.Default.Save();
            TalmeLiaAddIn.SetApplicationCulture(language);
        }
        private void CallFromJavascript_GrabIntoOutlook(object sender, JSExtInvokeArgs e)
        {
            // The first argument is a JSON contact passed to the owner's callback. The bool result
            // goes back through the queue, so true produces GrabIntoOutlookDone(true). The leading
            // && check skips the call when the page defines no such function.
            bool returnVal = grabIntoOutlookCallback(HttpClient.jsonSerializer.Deserialize<TalmeLiaContact>(e.Arguments[0] as string));
            InjectScript("window.GrabIntoOutlookDone && window.GrabIntoOutlookDone(" + returnVal.ToString().ToLower() + ");");
        }

        delegate void ShowNotificationDelegate(string notificationText, string notificationDate);

        private void CallFromJavascript_GetImageFromGoogle(object sender, JSExtInvokeArgs e)
        {
            string imageQuery = e.Arguments[0] as string;
            // Opens a search window. PushImageToBrowserpopup is the callback that passes the
            // chosen image back to the page.
            new BrowserGoolgeImageSearch(PushImageToBrowserpopup, imageQuery).Show();
        }
        private void CallFromJavascript_OpenLeadsTab(object sender, JSExtInvokeArgs e)
        {
            string urlToOpen = e.Arguments[0] as string;
            // Opens the given URL in an in-app window and makes it the one CloseExternalBrowser
            // targets.
            openedExternalBrowser = new BrowserCustom(urlToOpen);
            openedExternalBrowser.Show();
        }

        private void CallFromJavascript_AuthenticateSalesforce(object sender, JSExtInvokeArgs e)
        {
            string urlToOpen = e.Arguments[0] as string;
            // The in-app window gets a callback whose five string parameters match
            // AuthenticateSalesforce below, which relays the outcome to the page.
            BrowserCustom.AuthenticationCallback authCallback = new BrowserCustom.AuthenticationCallback(AuthenticateSalesforce);

            openedExternalBrowser = new BrowserCustom(urlToOpen, authCallback);
            openedExternalBrowser.Show();
        }
        private void CallFromJavascript_AuthenticateDynamicsWindows(object sender, JSExtInvokeArgs e)
        {
            string urlToOpen = e.Arguments[0] as string;
            // Same pattern as the method above, but the outcome is handled by
            // AuthenticateDynamicsWindows.
            BrowserCustom.AuthenticationCallback authCallback = new BrowserCustom.AuthenticationCallback(AuthenticateDynamicsWindows);

            openedExternalBrowser = new BrowserCustom(urlToOpen, authCallback);
            openedExternalBrowser.Show();
        }
        private void CallFromJavascript_ToggleEnableShortcut(object sender, JSExtInvokeArgs e)
        {
            try
            {
                // Convert.ToBoolean accepts "true" or "false" in any letter case and turns a null
                // string into false. Other text throws FormatException, which is caught, leaving
                // the saved setting unchanged.
                bool isEnabled = Convert.ToBoolean(e.Arguments[0] as string);
                Properties.Settings.Default.GlobalShortcutActive = isEnabled;
                Properties.Settings.Default.Save();
            }
            catch (Exception) { }
        }

        private void CallFromJavascript_OpenWindowInOutlook(object sender, JSExtInvokeArgs e)
        {
            try
            {
                string redirectUrl = e.Arguments[0] as string;
                // URLs containing "?orig=snaptoken" go to a wrapper form instead of a visible
                // window. The wrapper reports a token through ForwardLeads.
                if (redirectUrl.Contains("?orig=snaptoken"))
                {
                    var linkedInSearchWrapper = new LinkedInSearchWrapper(redirectUrl, ForwardLeads);
                    linkedInSearchWrapper.Size = new System.Drawing.Size(1, 1);
                    // Show followed by Hide leaves the form created but not visible. The 1x1 size
                    // and far off-screen location keep it out of view.
                    linkedInSearchWrapper.Show();
                    linkedInSearchWrapper.Hide();
                    linkedInSearchWrapper.Visible = false;
                    linkedInSearchWrapper.Location = new System.Drawing.Point(-10000, -10000);

                }
                else
                {
                    // All other URLs open in a normal in-app window that replaces the tracked
                    // reference.
                    openedExternalBrowser = new BrowserCustom(redirectUrl);
                    openedExternalBrowser.Show();
                }

            }
            catch (Exception) { }
        }
        private void ShowNotificationWrapper(string notificationText, string notificationDate)
        {
            new Notification(showTalmeliaDelegate, notificationText, notificationDate).Show();
        }
        private void ForwardLeads(string token)
        {
            try
            {
                // The token is escaped because it is placed inside a single-quoted JS literal.
                InjectScript("window.forwardLinkedInToken('" + EscapeJsString(token) + "');");
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Whitespace-only inputs are normalized to "". A present auth code, or an app of
        /// "email-suggestions", sends a success response. Otherwise a present error or description
        /// sends an error response, and with neither nothing is sent. Both responses are forced, so
        /// they run at once rather than waiting in the queue.
        /// </summary>
        private void AuthenticateSalesforce(string authCode, string error, string errorDesc, string app, string success)
        {
            try
            {
                authCode = string.IsNullOrWhiteSpace(authCode) ? "" : authCode;
                error = string.IsNullOrWhiteSpace(error) ? "" : error;
                errorDesc = string.IsNullOrWhiteSpace(errorDesc) ? "" : errorDesc;
                app = string.IsNullOrWhiteSpace(app) ? "" : EscapeJsString(app);
                success = string.IsNullOrWhiteSpace(success) ? "" : EscapeJsString(success);
                if (!string.IsNullOrWhiteSpace(authCode) || app.Equals("email-suggestions"))
                {
                    InjectScript("window.outlookOAuthResponse('" + EscapeJsString(authCode) + "', null, '" + app + "', '" + success + "');", true);
                }
                else if (!string.IsNullOrWhiteSpace(error) || !string.IsNullOrWhiteSpace(errorDesc))
                {
                    // Example: error "denied" with an empty description gives "denied " and then
                    // "denied" after Trim. With both set they are joined by one space.
                    string errorMessage = (!string.IsNullOrWhiteSpace(error) ? error : "") + " " + (!string.IsNullOrWhiteSpace(errorDesc) ? errorDesc : "");
                    errorMessage = errorMessage.Trim();
                    errorMessage = EscapeJsString(errorMessage);
                    InjectScript("window.outlookOAuthResponse(null, '" + errorMessage + "', '" + app + "', '" + success + "');", true);
                }
            }
            catch (Exception) { }
        }

        private void AuthenticateDynamicsWindows(string authCode, string error, string errorDesc, string app, string success)
        {
            try
            {
                // Only the auth code is forwarded, with null replaced by empty; the other
                // parameters are not used. This response is queued, not forced.
                InjectScript("window.outlookDynamicsWindowsResponse('" + EscapeJsString(authCode ?? "") + "', '');");
            }
            catch (Exception) { }
        }
        private void PushImageToBrowserpopup(string base64Img)
        {
            // The base64 text is inserted without escaping. The standard base64 alphabet has no
            // quotes or backslashes, so it fits inside the single-quoted literal.
            InjectScript("globalUpdateImage('" + base64Img + "');");
        }
        #endregion

        public void ShowSettings()
        {
            // Changing the hash routes the page to its settings view. Because the script is
            // queued, the change applies only once the page is ready.
            InjectScript("window.location.hash = '/settings';");
            MakeFormVisible();
        }
        public void ShowSuggestions()
        {
            InjectScript("window.location.hash = '/autolist';");
            MakeFormVisible();
        }
        public void MakeApiCall(string text, bool isFromShortcut)
        {
            // The text is serialized to a JSON string literal, which quotes and escapes it. The
            // bool becomes lower-case true or false.
            InjectScript("MAKE_OUTLOOK_APICALL(" + HttpClient.jsonSerializer.Serialize(text) + ", " + isFromShortcut.ToString().ToLower() + ");");
            MakeFormVisible();
        }
        public void PushAddress(List<TalmeLiaContact> talmeliaContacts)
        {
            // The whole list is serialized to one JSON array and passed as a single argument.
            string jsonEncodedAddress = HttpClient.jsonSerializer.Serialize(talmeliaContacts);
            InjectScript("PUSH_ADDRESS(" + jsonEncodedAddress + ");");
            MakeFormVisible();
        }
        void CertificateError(object sender, CertificateErrorEventArgs args)
        {
            // Requests with an invalid certificate are not continued.
        }

        /// <summary>
        /// Every close request is cancelled and the window is hidden instead, so the form and its
        /// web view stay alive. The web view is closed only through closeBrowser.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            e.Cancel = true;
            MakeFormInvisible();
        }
        /// <summary>
        /// The visibility flags are queued before the window shows, so the page learns of the
        /// change on the next drain. Setting TopMost on and then off raises the window above other
        /// applications once without pinning it there.
        /// </summary>
        public void MakeFormVisible()
        {
            InjectScript("window.isGrabberVisible = true");
            InjectScript("window.grabberVisibilityChanged && window.grabberVisibilityChanged(true);");
            base.Show();
            this.BringToFront();
            if (this.WindowState == FormWindowState.Minimized)
            {
                this.WindowState = FormWindowState.Normal;
            }
            TopMost = true;
            TopMost = false;
        }
        public void MakeFormInvisible()
        {
            // The page is told the window is hidden before Hide, and the flag is reset for the
            // next MakeFormVisible call.
            InjectScript("window.isGrabberVisible = false");
            InjectScript("window.grabberVisibilityChanged && window.grabberVisibilityChanged(false);");
            this.Hide();
        }


        private string BoolToJsString(bool boolean)
        {
            // C# prints "True" or "False"; lower-casing gives valid JS literals.
            return boolean.ToString().ToLower();
        }
        private string EscapeJsString(string text)
        {
            // Backslashes are doubled first so the backslashes added before quotes are not doubled
            // again. Example: a'b\c becomes a\'b\\c. Only these two characters are escaped.
            return text.Replace("\\", "\\\\").Replace("'", "\\'");
        }
        private void Browser_Load(object sender, EventArgs e)
        {
            if (Properties.Settings.Default.BrowserWindowLocation != null)
            {
                // A saved location is applied only when both coordinates are positive, so
                // positions at 0 or negative values keep the default placement.
                if (Properties.Settings.Default.BrowserWindowLocation.X > 0 && Properties.Settings.Default.BrowserWindowLocation.Y > 0)
                {
                    this.Location = Properties.Settings.Default.BrowserWindowLocation;
                }
            }
            if (Properties.Settings.Default.BrowserWindowSize != null)
            {
                this.Size = Properties.Settings.Default.BrowserWindowSize;
            }

            // The handlers are attached after restoring, so applying the saved location and size
            // does not immediately save them again.
            this.SizeChanged += Browser_BoundsChanged;
            this.Move += Browser_BoundsChanged;
        }

        /// <summary>
        /// Saves the bounds on every move or resize. The location is saved only when both
        /// coordinates are positive. When the window is maximized or minimized, RestoreBounds
        /// supplies the normal size so that size is what gets remembered.
        /// </summary>
        private void Browser_BoundsChanged(object sender, EventArgs e)
        {
            if (this.Location.X > 0 && this.Location.Y > 0)
            {
                Properties.Settings.Default.BrowserWindowLocation = this.Location;
            }

            if (this.WindowState == FormWindowState.Normal)
            {
                Properties.Settings.Default.BrowserWindowSize = this.Size;
            }
            else
            {
                Properties.Settings.Default.BrowserWindowSize = this.RestoreBounds.Size;
            }

            Properties.Settings.Default.Save();
        }

        public void closeBrowser()
        {
            // Closing the form only hides it, so this is the call in this class that shuts the web
            // view down.
            webView.Close(true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls: a WebControl fills the form and displays webView. It must run first
        /// in the constructor because the later setup uses webView.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Browser));
            this.webControl1 = new EO.WinForm.WebControl();
            this.webView = new EO.WebBrowser.WebView();
            this.SuspendLayout();
            // 
            // webControl1
            // 
            this.webControl1.BackColor = System.Drawing.Color.White;
            this.webControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webControl1.Location = new System.Drawing.Point(0, 0);
            this.webControl1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.webControl1.Name = "webControl1";
            this.webControl1.Size = new System.Drawing.Size(713, 898);
            this.webControl1.TabIndex = 0;
            this.webControl1.Text = "webControl1";
            this.webControl1.WebView = this.webView;
            // 
            // Browser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(713, 898);
            this.Controls.Add(this.webControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "Browser";
            this.Text = "talmeLia";
            this.Load += new System.EventHandler(this.Browser_Load);
            this.ResumeLayout(false);
        }
    }
}
