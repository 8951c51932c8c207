// Stand-in for EO.WebBrowser, a Chromium browser engine for Windows Forms: not a browser. It renders nothing and runs no
// JavaScript. A WebView keeps its address (setting Url or LoadUrl prints it and raises UrlChanged), its JSInitCode, the
// JavaScript extension functions registered on it and every script that it is asked to run (printed one a line and kept).
// The host plays the page through the members under "The page's part".
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace EO.WebBrowser
{
    public delegate void JSExtInvokeHandler(object sender, JSExtInvokeArgs e);
    public delegate void NewWindowHandler(object sender, NewWindowEventArgs e);
    public delegate void CertificateErrorHandler(object sender, CertificateErrorEventArgs e);
    public delegate void NeedClientCertificateHandler(object sender, NeedClientCertificateEventArgs e);
    public delegate void LoadCompletedEventHandler(object sender, LoadCompletedEventArgs e);
    public delegate void ResponseEventHandler(object sender, ResponseEventArgs e);

    public class JSExtInvokeArgs : EventArgs
    {
        public JSExtInvokeArgs(object[] arguments) { Arguments = arguments; }

        public object[] Arguments { get; }
    }

    public class NewWindowEventArgs : EventArgs
    {
        public NewWindowEventArgs(string targetUrl) { TargetUrl = targetUrl; }

        public string TargetUrl { get; }
    }

    public class CertificateErrorEventArgs : EventArgs { }

    public class NeedClientCertificateEventArgs : EventArgs
    {
        public void ContinueWithoutCertificate() { }
    }

    public class LoadCompletedEventArgs : EventArgs { }

    public class ConsoleMessageEventArgs : EventArgs { }

    public class Request
    {
        public Request(NameValueCollection headers) { Headers = headers; }

        public NameValueCollection Headers { get; }
    }

    public class ResponseEventArgs : EventArgs
    {
        public ResponseEventArgs(Request request) { Request = request; }

        public Request Request { get; }
    }

    public class EngineOptions
    {
        public string CachePath { get; set; }
    }

    public static class Runtime
    {
        public static string LicenseKey { get; private set; }
        public static EngineOptions DefaultEngineOptions { get; } = new EngineOptions();

        /// <summary>Keeps the key; checks nothing.</summary>
        public static void AddLicense(string key) { LicenseKey = key; }
    }

    public class WebView
    {
        private static readonly List<WebView> views = new List<WebView>();
        private readonly Dictionary<string, JSExtInvokeHandler> functions = new Dictionary<string, JSExtInvokeHandler>();
        private readonly List<string> scripts = new List<string>();
        private readonly int number;
        private string url;
        private string html = "";

        public WebView()
        {
            lock (views)
            {
                views.Add(this);
                number = views.Count;
            }
        }

        public event NewWindowHandler NewWindow;
        public event CertificateErrorHandler CertificateError;
        public event NeedClientCertificateHandler NeedClientCertificate;
        public event LoadCompletedEventHandler LoadCompleted;
        public event EventHandler UrlChanged;
        public event ResponseEventHandler AfterReceiveHeaders;

        public string JSInitCode { get; set; }

        public string Url
        {
            get { return url; }
            set { LoadUrl(value); }
        }

        public void LoadUrl(string url)
        {
            this.url = url;
            Print("url " + url);
            UrlChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SetOptions(EO.WebEngine.BrowserOptions options) { }

        public void RegisterJSExtensionFunction(string name, JSExtInvokeHandler handler) { functions[name] = handler; }

        public void QueueScriptCall(string code)
        {
            lock (scripts)
            {
                scripts.Add(code);
            }
            string line = code.Replace("\r", "").Replace("\n", " ");
            Print("script " + (line.Length > 1000 ? line.Substring(0, 100) + " ... " + line.Substring(line.Length - 700) : line));
        }

        public string GetHtml() { return html; }

        public string GetText() { return Regex.Replace(html, "<[^>]*>", ""); }

        public void Close(bool force) { Print("closed"); }

        public static void ShowDebugUI() { Console.WriteLine("browser engine: debug window shown"); }

        private void Print(string text) { Console.WriteLine("[webview " + number + "] " + text); }

        // The page's part, played by the host.

        /// <summary>The newest WebView that fits, or null.</summary>
        public static WebView Newest(Func<WebView, bool> fits)
        {
            lock (views)
            {
                return views.LastOrDefault(fits);
            }
        }

        public IList<string> Scripts
        {
            get { lock (scripts) { return scripts.ToList(); } }
        }

        public bool HasFunction(string name) { return functions.ContainsKey(name); }

        /// <summary>The page calls a registered extension function.</summary>
        public void CallFunction(string name, params object[] arguments) { functions[name](this, new JSExtInvokeArgs(arguments)); }

        /// <summary>The page opens a link in a new window.</summary>
        public void OpenNewWindow(string targetUrl) { NewWindow?.Invoke(this, new NewWindowEventArgs(targetUrl)); }

        /// <summary>The current page finishes loading with this HTML.</summary>
        public void FinishLoad(string html)
        {
            this.html = html;
            LoadCompleted?.Invoke(this, new LoadCompletedEventArgs());
        }

        /// <summary>A request of the page's is answered; these were its headers.</summary>
        public void ReceiveHeaders(NameValueCollection headers) { AfterReceiveHeaders?.Invoke(this, new ResponseEventArgs(new Request(headers))); }
    }
}

namespace EO.WebEngine
{
    public class BrowserOptions
    {
        public bool? EnableWebSecurity { get; set; }
    }
}

namespace EO.Base
{
    public delegate void ExceptionEventHandler(object sender, ExceptionEventArgs e);

    public class ExceptionEventArgs : EventArgs { }

    public static class Runtime
    {
        public static event ExceptionEventHandler Exception;
    }
}

namespace EO.WinForm
{
    public class WebControl : Control
    {
        public EO.WebBrowser.WebView WebView { get; set; }
    }
}
