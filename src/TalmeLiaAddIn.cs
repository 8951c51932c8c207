using Microsoft.Office.Tools.Outlook;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using dramenix.Forms;
using dramenix.Module;
using Word = Microsoft.Office.Interop.Word;
using System.Threading;
using Microsoft.Office.Core;
using dramenix.Properties;
using Microsoft.Win32;

namespace dramenix
{
    [StartupObject(0)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public sealed partial class TalmeLiaAddIn : OutlookAddInBase
    {
        private static List<EmailParseRequest> parseRequestQueue = new List<EmailParseRequest>();
        private EmailParser emailParser;

        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            SetApplicationCulture(Settings.Default.Language);
            emailParser = new EmailParser(Application, ParseEmail);
            new ShortcutListenerForm(this).Show();
            ((Outlook.ApplicationEvents_11_Event)Application).Quit += new Outlook.ApplicationEvents_11_QuitEventHandler(ThisAddIn_Quit);
        }

        private void ThisAddIn_Quit()
        {
            browserWindow.closeBrowser();
            browserWindow.Close();
        }

        public void ParseEmail(EmailParseRequest request)
        {
            if (browserWindow != null)
            {
                browserWindow.newEmailParseRequest(request);
            }
            else
            {
                lock(parseRequestQueue)
                {
                    parseRequestQueue.Add(request);
                }
            }
        }

        private void processParseRequestQueue()
        {
            lock(parseRequestQueue)
            {
                foreach(EmailParseRequest request in parseRequestQueue)
                {
                    browserWindow.newEmailParseRequest(request);
                }

                parseRequestQueue.Clear();
            }
        }
        
        public void Browser_Initialize()
        {
            if (browserWindow == null)
            {
                browserWindow = new Browser(OpenOutlookContactWindow, Browser_ShowEmailTracking, processParseRequestQueue);
                browserWindow.Show();
                browserWindow.MakeFormInvisible();
            }
        }

        public void Browser_ShowEmailTracking()
        {
            Browser_Show();
        }

        public void Browser_ShowSettings()
        {
            Browser_Initialize();
            browserWindow.ShowSettings();

            RefreshRibbonControls();
        }

        public void Browser_ShowSuggestions()
        {
            Browser_Initialize();
            browserWindow.ShowSuggestions();
        }

        public void Browser_Show()
        {
            Browser_Initialize();
            browserWindow.MakeFormVisible(); 
        }

        public void Browser_TalmeliaAPICall(bool isFromShortcut)
        {
            Browser_TalmeliaAPICall(isFromShortcut, null);
        }

        public void Browser_TalmeliaAPICall(bool isFromShortcut, IRibbonControl control)
        {
            Browser_Initialize();

            string allText = "";

            // Clipboard Grab
            if (isFromShortcut)
            {
                allText = Clipboard.GetText();

                if (!string.IsNullOrWhiteSpace(allText))
                {
                    Clipboard.Clear();
                }
            }
            // Selection Grab
            else
            {
                allText = GetSelection().Trim();

                // EmailParse
                if (allText.Length < 2 && control != null)
                {
                    Outlook.MailItem mailItem = null;

                    // CONTEXT
                    if (control.Context is Outlook.Inspector) // New Window
                    {
                        mailItem = (control.Context as Outlook.Inspector).CurrentItem as Outlook.MailItem;
                    }
                    else if (control.Context is Outlook.Explorer && (control.Context as Outlook.Explorer).Selection.Count > 0) // Same Window
                    {
                        mailItem = (control.Context as Outlook.Explorer).Selection[1] as Outlook.MailItem;
                    }

                    // SET ITEM
                    if (mailItem != null)
                    {
                        EmailParseRequest request = EmailParser.GetParseRequestFromMail(mailItem, Application.GetNamespace("MAPI").GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox));

                        if (browserWindow != null)
                        {
                            browserWindow.MakeManualEmailParseRequest(request);
                            return;
                        }
                    }
                }
            }

            browserWindow.MakeApiCall(allText, isFromShortcut);
        }
        
        public void Browser_PushAddress(List<TalmeLiaContact> talmeliaContacts)
        {
            Browser_Initialize();
            browserWindow.PushAddress(talmeliaContacts);
        }

        private string GetSelection()
        {
            string selection = string.Empty;

            try
            {
                Outlook.Selection currentSelection = Application.ActiveExplorer().Selection;

                for (int i = 1; i <= currentSelection.Count; i++)
                {
                    Outlook.Inspector currentInspector = null;

                    object item = currentSelection[i];
                    if (item is Outlook.MailItem)
                    {
                        currentInspector = ((Outlook.MailItem)item).GetInspector;
                    }
                    else if (item is Outlook.MeetingItem)
                    {
                        currentInspector = ((Outlook.MeetingItem)item).GetInspector;
                    }

                    Word.Document wordDoc = currentInspector.WordEditor;

                    if (wordDoc.Application.Selection != null)
                    {
                        Word.Selection currentWordsSelection = wordDoc.Application.Selection;

                        if (currentWordsSelection.Type != Word.WdSelectionType.wdSelectionIP)
                        {

                            foreach (Word.Paragraph para in currentWordsSelection.Paragraphs)
                            {
                                selection += para.Range.Text.Replace("\v", "\n").Replace("\r", "\n").Replace("\a", "");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {}

            return selection;
        }

        private bool OpenOutlookContactWindow(TalmeLiaContact contact)
        {
            DateTime since = DateTime.Now; // For GrabNew
            Thread.Sleep(50);

            Outlook.ContactItem newContact = Application.CreateItem(Outlook.OlItemType.olContactItem);

            bool hasTitle       = !string.IsNullOrWhiteSpace(contact.title);
            bool hasSalutation  = !string.IsNullOrWhiteSpace(contact.salutation);
            bool isGenderGiven  = contact.gender >= 0;

            string cult = Thread.CurrentThread.CurrentUICulture.Name;
            bool isDe   = cult!= null && cult.ToLower().StartsWith("de-");

            string strMr = isDe? "Herr" : "Mr.";
            string strMs = isDe? "Frau" : "Ms.";

            string strGenderSalutation = "";
            if (isGenderGiven)
            {
                strGenderSalutation = contact.gender == 0 ? strMr : strMs;
            }

            if (hasTitle && hasSalutation)
            {
                if (isDe)
                {
                    newContact.Title = contact.salutation + " " + contact.title;
                }
                else
                {
                    // EN
                    newContact.Title = contact.title;
                }
            }
            else if (hasTitle)
            {
                if (isDe)
                {
                    newContact.Title = strGenderSalutation + " " + contact.title;
                }
                else
                {
                    // EN
                    newContact.Title = contact.title;
                }
            }
            else if (hasSalutation)
            {
                newContact.Title = contact.salutation;
            }
            else
            {
                newContact.Title = strGenderSalutation;
            }

            if (contact.gender == 0)
            {
                newContact.Gender = Outlook.OlGender.olMale;
            }

            if (contact.gender == 1)
            {
                newContact.Gender = Outlook.OlGender.olFemale;
            }

            newContact.Suffix = contact.suffix;
            newContact.FirstName = contact.firstName;
            newContact.LastName = contact.lastName;
            newContact.Email1Address = contact.email;
            newContact.JobTitle = contact.position;
            newContact.MobileTelephoneNumber = contact.mobile;
            newContact.CompanyName = contact.organization;
            newContact.BusinessAddressStreet = contact.street;
            newContact.BusinessAddressCity = contact.city;
            newContact.BusinessAddressPostalCode = contact.zip;
            newContact.BusinessAddressCountry = contact.country;
            newContact.BusinessAddressState = contact.state;
            newContact.BusinessTelephoneNumber = contact.phone;
            newContact.BusinessFaxNumber = contact.fax;
            newContact.WebPage = contact.website;
            newContact.Body = contact.note;

            if (!string.IsNullOrWhiteSpace(contact.imageBase64))
            {
                try
                {
                    string imagePath = Path.GetTempPath() + "ixraDex";
                    if (Settings.Default.isMsi && Settings.Default.isTerminal)
                    {
                        // If the add-in is installed per MSI and it is running on a terminal server, the temp files may be stored in the add-in installed directory.
                        string searchLocation = "Software\\Microsoft\\Office\\Outlook\\Addins\\talmelia-outlook-addin";
                        RegistryKey rk = Registry.LocalMachine.OpenSubKey(searchLocation);
                        string manifestLocation = (string)rk.GetValue("Manifest");
                        rk.Close();

                        manifestLocation = manifestLocation.Substring("file:///".Length);
                        int indexOfPipe = manifestLocation.IndexOf('|');
                        manifestLocation = manifestLocation.Substring(0, indexOfPipe);

                        imagePath = Path.GetDirectoryName(manifestLocation);
                    }

                    if (!Directory.Exists(imagePath))
                    {
                        Directory.CreateDirectory(imagePath);
                    }
                    
                    string mediaItemLocation = imagePath + "\\" + Guid.NewGuid().ToString("N") + ".jpg";

                    string imageString = contact.imageBase64.Substring(contact.imageBase64.IndexOf("base64,") + ("base64,".Length));
                    byte[] pictureBytes = Convert.FromBase64String(imageString);
                    MemoryStream ms = new MemoryStream(pictureBytes, 0, pictureBytes.Length);
                    ms.Write(pictureBytes, 0, pictureBytes.Length);
                    
                    Image pictureImage = Image.FromStream(ms, true);
                    pictureImage.Save(mediaItemLocation);
                    pictureImage.Dispose();
                    ms.Dispose();

                    newContact.AddPicture(mediaItemLocation);
                    File.Delete(mediaItemLocation);
                }
                catch(Exception ex){}
            }

            string mailName = contact.emaildisplayname;
            if (!string.IsNullOrWhiteSpace(mailName))
            {
                newContact.Email1DisplayName = mailName;
            }

            Thread.Sleep(100);
            try
            {
                ((Outlook._ContactItem)newContact).Display(true);
                return hasModifiedContact(Application, since); // For GrabNew
            }
            catch (COMException e1)
            {
                if (Thread.CurrentThread.CurrentUICulture.Name.StartsWith("en"))
                {
                    MessageBox.Show("To grab a new contact, please close the current \"Create Contact\" dialog");
                }
                else
                {
                    // German
                    MessageBox.Show("Um einen neuen Kontakt zu grabben, bitte zuerst den aktuellen \"Kontakt Erstellen\" Dialog schließen");
                }
            }
            
            return false;
        }

        private bool hasModifiedContact(Outlook.Application application, DateTime since)
        {
            Outlook.MAPIFolder contactsFolder = application.GetNamespace("MAPI").GetDefaultFolder(Outlook.OlDefaultFolders.olFolderContacts);

            Outlook.Table table = contactsFolder.GetTable(null, Outlook.OlItemType.olContactItem);
            table.Columns.RemoveAll();
            table.Columns.Add("LastModificationTime");

            // Get an array of values for the rows.
            object[,] tableItems = table.GetArray(1000000);
            try
            {
                for (int r = 0; r <= tableItems.GetUpperBound(0); r++)
                {
                    if (((DateTime)tableItems[r, 0]).Ticks > since.Ticks)
                    {
                        return true;
                    }
                }
            }
            catch (Exception e) { }

            return false;
        }

        public static void RefreshRibbonControls()
        {
            if (outlookRibbon != null && outlookRibbon.ribbon != null)
            {
                outlookRibbon.ribbon.Invalidate();
            }
        }

        protected override Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            outlookRibbon = new Ribbon(this);

            return outlookRibbon;
        }

        #region VSTO-Generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode muss nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
        }

        public static void SetApplicationCulture(string cultureString)
        {
            CultureInfo newCulture = CultureInfo.CreateSpecificCulture(cultureString);
            Thread.CurrentThread.CurrentUICulture = newCulture;
        }
        #endregion

        #region Designer

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TalmeLiaAddIn(Factory factory, IServiceProvider serviceProvider)
            : base(factory, serviceProvider, "AddIn", "ThisAddIn")
        {
            missing = Type.Missing;
            Globals.Factory = factory;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void Initialize()
        {
            base.Initialize();
            this.Application = this.GetHostItem<Outlook.Application>(typeof(Outlook.Application), "Application");
            Globals.TalmeLiaAddIn = this;
            System.Windows.Forms.Application.EnableVisualStyles();
            this.InitializeCachedData();
            this.InitializeControls();
            this.InitializeComponents();
            this.InitializeData();
        }

        [DebuggerNonUserCode]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void FinishInitialization()
        {
            this.InternalStartup();
            this.OnStartup();
        }

        [DebuggerNonUserCode]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void InitializeDataBindings()
        {
            this.BeginInitialization();
            this.BindToData();
            this.EndInitialization();
        }

        [DebuggerNonUserCode]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private void InitializeCachedData()
        {
            if (this.DataHost == null)
            {
                return;
            }
            if (this.DataHost.IsCacheInitialized)
            {
                this.DataHost.FillCachedData(this);
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private void InitializeData()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private void BindToData()
        {
        }

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        private void StartCaching(string MemberName)
        {
            this.DataHost.StartCaching(this, MemberName);
        }

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        private void StopCaching(string MemberName)
        {
            this.DataHost.StopCaching(this, MemberName);
        }

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        private bool IsCached(string MemberName)
        {
            return this.DataHost.IsCached(this, MemberName);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private void BeginInitialization()
        {
            this.BeginInit();
            this.CustomTaskPanes.BeginInit();
        }

        [DebuggerNonUserCode]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private void EndInitialization()
        {
            this.CustomTaskPanes.EndInit();
            this.EndInit();
        }

        [DebuggerNonUserCode]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private void InitializeControls()
        {
            this.CustomTaskPanes = Globals.Factory.CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private void InitializeComponents()
        {
        }

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        private bool NeedsFill(string MemberName)
        {
            return this.DataHost.NeedsFill(this, MemberName);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void OnShutdown()
        {
            this.CustomTaskPanes.Dispose();
            base.OnShutdown();
        }

        #endregion
    }
}
