using System;
using System.Windows.Forms;
using System.Text;
using EO.WebBrowser;
using dramenix.Helper;

namespace dramenix.Forms
{



    public partial class BrowserGoolgeImageSearch : Form
    {

        private PushImageToBrowserpopupCallback PushImageToBrowserpopup { get; set; }

        public delegate void PushImageToBrowserpopupCallback(String base64Img);

        /// <summary>
        /// searchString must not be null. Spaces become '+' for the query string; other characters
        /// are passed unescaped.
        /// </summary>
        public BrowserGoolgeImageSearch(PushImageToBrowserpopupCallback cb, String searchString)
        {
            InitializeComponent();
            PushImageToBrowserpopup = cb;

            // Registered before navigation so the injected grabber script can call
            // pushImageToOutlook on the first load.
            webView.RegisterJSExtensionFunction("pushImageToOutlook", new JSExtInvokeHandler(CallFromJavascript_TransferImage));
            searchString = searchString.Replace(' ', '+');
            webView.Url = "https://www.google.de/search?q=" + searchString + "&biw=1920&bih=955&source=lnms&tbm=isch&sa=X&ved=0CAcQ_AUoAmoVChMIruOjoLHgyAIVhQosCh3VxQRI&dpr=1";
            webView.LoadCompleted += LoadCompleted;
        }

        private void ConsoleMessage(object sender, ConsoleMessageEventArgs e)
        {
        }

        /// <summary>
        /// Runs after every completed load, injecting jQuery first and then the grabber script. The
        /// warning text is German only when the Language setting is exactly "de".
        /// </summary>
        private void LoadCompleted(object sender, LoadCompletedEventArgs e)
        {
            // add buttons after complete load
            String selectImageWarningDe = "Bitte Bild auswählen";
            String selectImageWarningEn = "Please select an image";
            String selectImageWarning = Properties.Settings.Default.Language == "de" ? selectImageWarningDe : selectImageWarningEn;
         
            StringBuilder script = new StringBuilder();
            script.Append(LongStrings.jquery);
            script.Append(LongStrings.getImageGrabberScript(selectImageWarning));

            // The script runs on a new thread, so this handler returns without waiting for it.
            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                BrowserHelper.ExecuteScript(webView, script.ToString());
            });
            thread.Start();
        }


        /// <summary>
        /// An empty or whitespace argument is ignored and the window stays open. An http(s) address
        /// is downloaded first; any other string is passed on unchanged. The form closes before the
        /// callback runs.
        /// </summary>
        private void CallFromJavascript_TransferImage(object sender, JSExtInvokeArgs e)
        {
            // Get parameter from arguments
            String srcString = e.Arguments[0] as String;

            if (!String.IsNullOrWhiteSpace(srcString))
            {
                if (srcString.StartsWith("http"))
                {
                    srcString = BrowserHelper.DownloadImage(srcString);
                }

                Close();
                PushImageToBrowserpopup(srcString);
            }
        }
    }//end cl
}//end ns
