using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using dramenix.Properties;
using Xunit;

namespace dramenix.Tests
{
    /// <summary>What the page asks of the add-in, the global shortcut and the Browser window.</summary>
    [Collection("Outlook")]
    public class PageTests
    {
        /// <summary>
        /// Sent as the contact's image data URL; the test asserts only that a picture is saved.
        /// </summary>
        private const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC";
        private readonly HostFixture outlook;

        public PageTests(HostFixture outlook) { this.outlook = outlook; }

        [Fact]
        public void GrabIntoOutlookSavesContactWithEveryField()
        {
            int mark = outlook.Mark;
            // In English the title Dr. wins over the salutation Prof.; in German the cases below
            // expect both, as "Prof. Dr.".
            outlook.Run("page SetOutlookLanguage en", "page GrabIntoOutlook {\"title\":\"Dr.\",\"salutation\":\"Prof.\",\"gender\":0,\"suffix\":\"Jr.\","
                + "\"firstName\":\"Anna\",\"lastName\":\"Smith\",\"email\":\"anna@acme.example\",\"emaildisplayname\":\"Anna Smith (ACME)\",\"position\":\"CEO\","
                + "\"mobile\":\"+49 170 1\",\"organization\":\"ACME\",\"street\":\"Main St 1\",\"city\":\"Berlin\",\"zip\":\"10115\",\"country\":\"Germany\","
                + "\"state\":\"BE\",\"phone\":\"+49 30 1\",\"fax\":\"+49 30 2\",\"website\":\"acme.example\",\"note\":\"met at fair\",\"imageBase64\":\"data:image/png;base64," + Png + "\"}");
            string saved = outlook.Expect(mark, "Outlook saves a contact: ");
            // Gender 0 is expected as olMale; the fields follow the stub's property order.
            Assert.Contains("Outlook saves a contact: Title=Dr., Gender=olMale, Suffix=Jr., FirstName=Anna, LastName=Smith, Email1Address=anna@acme.example, "
                + "Email1DisplayName=Anna Smith (ACME), JobTitle=CEO, MobileTelephoneNumber=+49 170 1, CompanyName=ACME, BusinessAddressStreet=Main St 1, "
                + "BusinessAddressCity=Berlin, BusinessAddressPostalCode=10115, BusinessAddressCountry=Germany, BusinessAddressState=BE, "
                + "BusinessTelephoneNumber=+49 30 1, BusinessFaxNumber=+49 30 2, WebPage=acme.example, Body=met at fair, picture of ", saved);
            outlook.Expect(mark, "window.GrabIntoOutlookDone && window.GrabIntoOutlookDone(true);");
        }

        [Fact]
        public void ContactTitleFollowsLanguageTitleSalutationAndGender()
        {
            // Columns: language, JSON fields, expected text. German joins salutation and title
            // ("Prof. Dr.") or prefixes "Frau" for gender 1; English gender 0 gives "Mr."; without
            // a gender, no title is printed.
            string[,] cases =
            {
                { "de", "\"title\":\"Dr.\",\"salutation\":\"Prof.\"", "Title=Prof. Dr., " },
                { "de", "\"title\":\"Dr.\",\"gender\":1", "Title=Frau Dr., Gender=olFemale" },
                { "en", "\"salutation\":\"Sir\"", "Title=Sir, " },
                { "en", "\"gender\":0", "Title=Mr., Gender=olMale" },
                { "de", "\"firstName\":\"X\"", "Outlook saves a contact: Gender=olUnspecified, FirstName=X" },
            };
            for (int i = 0; i < cases.GetLength(0); i++)
            {
                int mark = outlook.Mark;
                outlook.Run("page SetOutlookLanguage " + cases[i, 0], "page GrabIntoOutlook {" + cases[i, 1] + "}");
                outlook.Expect(mark, cases[i, 2]);
            }
        }

        [Fact]
        public void SetLanguageAndToggleShortcutAreSaved()
        {
            // Unknown codes such as "gb" and "fr" fall back to "en"; "DE" is lowered to "de".
            foreach (var language in new[] { Tuple.Create("gb", "en"), Tuple.Create("fr", "en"), Tuple.Create("DE", "de") })
            {
                outlook.Run("page SetOutlookLanguage " + language.Item1);
                // Reload reads back what was saved, so the assertion proves the setting persisted,
                // not just changed in memory.
                Settings.Default.Reload();
                Assert.Equal(language.Item2, Settings.Default.Language);
                Assert.StartsWith(language.Item2, outlook.Run(() => Thread.CurrentThread.CurrentUICulture.Name));
            }
            outlook.Run("page ToggleEnableShortcut true");
            Settings.Default.Reload();
            Assert.True(Settings.Default.GlobalShortcutActive);
            outlook.Run("page ToggleEnableShortcut false");
            Settings.Default.Reload();
            Assert.False(Settings.Default.GlobalShortcutActive);
        }

        [Fact]
        public void ShortcutSendsClipboardOnlyWhenEnabledAndPressedTwice()
        {
            int mark = outlook.Mark;
            // Two ctrl+c presses send the clipboard text; the clipboard is expected empty
            // afterwards.
            outlook.Run("page ToggleEnableShortcut true", "clipboard Copied Person", "press ctrl+c ctrl+c");
            outlook.Expect(mark, "MAKE_OUTLOOK_APICALL(\"Copied Person\", true);");
            Assert.Equal("", outlook.Run(() => Clipboard.GetText()));

            mark = outlook.Mark;
            // A single press, a plain c and a disabled shortcut must each send nothing.
            outlook.Run("clipboard Once", "press ctrl+c", "press c", "page ToggleEnableShortcut false", "clipboard Disabled", "press ctrl+c ctrl+c");
            outlook.ExpectNone(mark, "MAKE_OUTLOOK_APICALL");
        }

        [Fact]
        public void PushAddressAndDebugInterface()
        {
            int mark = outlook.Mark;
            outlook.Run("close Browser", "push [{\"firstName\":\"Bob\",\"gender\":0}]", "page ToggleDebugInterface");
            // Fields the page left out are serialized as null.
            outlook.Expect(mark, "PUSH_ADDRESS([{\"title\":null,\"salutation\":null,\"gender\":0,\"suffix\":null,\"firstName\":\"Bob\"");
            outlook.Expect(mark, "debug window shown");
            Assert.True(outlook.Run(() => TalmeLiaAddIn.browserWindow.Visible));
        }

        [Fact]
        public void ClosingBrowserHidesItAndKeepsItsBounds()
        {
            // Closing only hides the Browser and saves its last location and size.
            outlook.Run("ribbon showButton", "move Browser 100 120 800 600", "close Browser");
            Assert.False(outlook.Run(() => TalmeLiaAddIn.browserWindow.Visible));
            Settings.Default.Reload();
            Assert.Equal(new Point(100, 120), Settings.Default.BrowserWindowLocation);
            Assert.Equal(new Size(800, 600), Settings.Default.BrowserWindowSize);
        }

        [Fact]
        public void NotificationShowsTextAndDateAndAClickShowsTheAddIn()
        {
            // The text before "|" is the message and the text after it is the date label.
            outlook.Run("close Browser", "notify New lead: ACME | 13.12.2026");
            Form notification = outlook.Window("Notification");
            Assert.Equal("New lead: ACME", outlook.Run(() => notification.Controls[0].Text));
            Assert.Equal("13.12.2026", outlook.Run(() => notification.Controls[1].Text));
            outlook.Run("click Notification lblText");
            Assert.Null(outlook.Window("Notification"));
            Assert.True(outlook.Run(() => TalmeLiaAddIn.browserWindow.Visible));
        }
    }
}
