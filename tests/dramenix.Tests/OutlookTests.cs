using System.Globalization;
using System.Threading;
using dramenix.Properties;
using Xunit;

namespace dramenix.Tests
{
    /// <summary>What Outlook starts: the add-in's start, its ribbon, the inbox watcher and the quit.</summary>
    [Collection("Outlook")]
    public class OutlookTests
    {
        private readonly HostFixture outlook;

        public OutlookTests(HostFixture outlook) { this.outlook = outlook; }

        [Fact]
        public void StartAppliesLanguageShowsRibbonAndCreatesHiddenBrowser()
        {
            // Only what was printed before the page reported ready.
            string start = outlook.Output.Substring(0, outlook.ReadyMark);
            Assert.Contains("ribbon Microsoft.Outlook.Explorer: grabberGroup=", start);
            Assert.Contains("ribbon Microsoft.Outlook.Mail.Read: grabberGroup=", start);
            Assert.Contains("url https://dataquality.vendor.example/latest/index.html", start);
            // The culture is read on the UI thread, because Run does not carry the caller's
            // culture there.
            Assert.Equal(CultureInfo.CreateSpecificCulture(Settings.Default.Language).Name, outlook.Run(() => Thread.CurrentThread.CurrentUICulture.Name));
            Assert.NotNull(TalmeLiaAddIn.browserWindow);
        }

        [Fact]
        public void MailArrivingBeforeReadyIsSentOnceThePageIsReady()
        {
            // The early mail must be held back until ApplicationReady, then sent once.
            Assert.DoesNotContain("newEmailParseRequest", outlook.Output.Substring(0, outlook.ReadyMark));
            outlook.Expect(outlook.ReadyMark, "window.newEmailParseRequest({\"text\":\"early mail\",\"sender\":{\"name\":\"early\",\"address\":\"early@example.com\"}");

            int mark = outlook.Mark;
            // Only mails give a parse request; an appointment arriving in the inbox must not.
            outlook.Run("appointment Team meeting");
            outlook.ExpectNone(mark, "newEmailParseRequest");
        }

        [Fact]
        public void GrabWithSelectedTextSendsItAndShowsWindow()
        {
            int mark = outlook.Mark;
            // The Browser is hidden first, so the Visible assertion proves the grab shows it
            // again; the two selected lines come back joined by an escaped newline.
            outlook.Run("mail anna@acme.example Hello | Dear Max", "select Anna Smith\\nACME GmbH", "close Browser", "ribbon grabButton");
            outlook.Expect(mark, "MAKE_OUTLOOK_APICALL(\"Anna Smith\\nACME GmbH\", false);");
            Assert.True(outlook.Run(() => TalmeLiaAddIn.browserWindow.Visible));
        }

        [Fact]
        public void GrabWithoutSelectionSendsTheMailFromExplorerAndInspector()
        {
            string accounts = "\"accounts\":[{\"name\":\"Max Muster\",\"address\":\"max.muster@example.com\"}]";
            int mark = outlook.Mark;
            outlook.Run("mail bob@corp.example(EX) Offer | Our offer", "ribbon grabButton");
            outlook.Expect(mark, "window.newManualEmailParseRequest({\"text\":\"Our offer\",\"sender\":{\"name\":\"bob\",\"address\":\"bob@corp.example\"},"
                + "\"recipients\":[{\"name\":\"Max Muster\",\"address\":\"max.muster@example.com\"}]," + accounts + "});");

            mark = outlook.Mark;
            // The same grab from a mail's inspector instead of the explorer's selection.
            outlook.Run("mail carol@shop.example Invoice | Your invoice", "ribbon grabButton inspector");
            outlook.Expect(mark, "window.newManualEmailParseRequest({\"text\":\"Your invoice\",\"sender\":{\"name\":\"carol\",\"address\":\"carol@shop.example\"}");
        }

        [Fact]
        public void ShowSuggestionsSettingsAndTheSettingsDialog()
        {
            int mark = outlook.Mark;
            outlook.Run("ribbon suggestionsButton");
            outlook.Expect(mark, "window.location.hash = '/autolist';");

            // Switching the language relabels the ribbon: English labels first, then German ones.
            outlook.Run("page SetOutlookLanguage en", "ribbon settingsButton");
            string after = outlook.Expect(mark, "window.location.hash = '/settings';");
            Assert.Contains("ribbon Microsoft.Outlook.Explorer: grabberGroup=Grabber, grabButton=Grab, showButton=Show window", after);
            outlook.Run("page SetOutlookLanguage de", "ribbon settingsButton");
            outlook.Expect(mark, "grabButton=Grabben, showButton=Fenster anzeigen");

            mark = outlook.Mark;
            outlook.Run("ribbon settingsDialogButton", "click TalmeliaSettings btnCrmSettings");
            outlook.Expect(mark, "window.location.hash = '/settings';");
            Assert.Equal("CRM settings", outlook.Run(() => outlook.Window("TalmeliaSettings").Controls[0].Text));
            outlook.Run("close TalmeliaSettings");
        }

        [Fact]
        public void QuitClosesTheBrowser()
        {
            int mark = outlook.Mark;
            // Only the webview is closed; browserWindow is still read afterwards and expected
            // hidden.
            outlook.Run("quit");
            outlook.Expect(mark, "[webview 1] closed");
            Assert.False(outlook.Run(() => TalmeLiaAddIn.browserWindow.Visible));
        }
    }
}
