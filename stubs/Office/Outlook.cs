// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook) and the part of Word's (Microsoft.Office.Interop.Word)
// that a mail's inspector shows: not Outlook. Folders hold items in memory, a mail added to a folder raises ItemAdd, and what
// Outlook would show in a window (a contact, a new mail) is printed instead. Only the members that the add-in calls, plus what
// the example host needs to play Outlook's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0, olAppointmentItem = 1, olContactItem = 2, olTaskItem = 3 }
    public enum OlDefaultFolders { olFolderInbox = 6, olFolderContacts = 10 }
    public enum OlGender { olUnspecified = 0, olFemale = 1, olMale = 2 }

    public delegate void ApplicationEvents_11_QuitEventHandler();
    public delegate void ItemsEvents_ItemAddEventHandler(object Item);

    public interface ApplicationEvents_11_Event
    {
        event ApplicationEvents_11_QuitEventHandler Quit;
    }

    public class Application : ApplicationEvents_11_Event
    {
        private readonly NameSpace session;
        private readonly Explorer explorer = new Explorer();
        private ApplicationEvents_11_QuitEventHandler quit;

        public Application()
        {
            session = new NameSpace();
        }

        /// <summary>
        /// Type is ignored and the one session is always returned; Outlook itself supports only
        /// "MAPI" here.
        /// </summary>
        public NameSpace GetNamespace(string Type) { return session; }

        public Explorer ActiveExplorer() { return explorer; }

        // Embedded interop types hand back object as dynamic.
        public dynamic CreateItem(OlItemType ItemType)
        {
            switch (ItemType)
            {
                case OlItemType.olMailItem: return new MailItem();
                case OlItemType.olContactItem: return new ContactItem(session);
                case OlItemType.olAppointmentItem: return new AppointmentItem();
                default: return new TaskItem();
            }
        }

        event ApplicationEvents_11_QuitEventHandler ApplicationEvents_11_Event.Quit
        {
            add { quit += value; }
            remove { quit -= value; }
        }

        /// <summary>The user quits Outlook: Quit is raised.</summary>
        public void Quit()
        {
            quit?.Invoke();
        }
    }

    public class NameSpace
    {
        private readonly Dictionary<OlDefaultFolders, MAPIFolder> folders = new Dictionary<OlDefaultFolders, MAPIFolder>();

        /// <summary>
        /// A List indexes from 0, unlike Outlook's Accounts collection, which indexes from 1.
        /// </summary>
        public List<Account> Accounts { get; } = new List<Account>();

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            if (!folders.ContainsKey(FolderType))
            {
                folders[FolderType] = new MAPIFolder(this);
            }
            return folders[FolderType];
        }
    }

    public class Account
    {
        public string UserName { get; set; }
        public string SmtpAddress { get; set; }
    }

    public class MAPIFolder
    {
        public MAPIFolder(NameSpace session) { Session = session; }

        public NameSpace Session { get; }
        public Items Items { get; } = new Items();

        /// <summary>
        /// Filter and TableContents are ignored, so every item becomes a row, unlike Outlook, which
        /// keeps only the rows matching Filter.
        /// </summary>
        public Table GetTable(object Filter, object TableContents) { return new Table(Items); }
    }

    public class Items : IEnumerable
    {
        private readonly List<object> items = new List<object>();

        public event ItemsEvents_ItemAddEventHandler ItemAdd;

        public int Count { get { return items.Count; } }

        /// <summary>An item arrives in the folder: ItemAdd is raised.</summary>
        public void Add(object item)
        {
            // Appends the given object; Outlook's Items.Add instead takes an item type and creates
            // a new item.
            items.Add(item);
            ItemAdd?.Invoke(item);
        }

        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Table
    {
        private readonly Items items;

        public Table(Items items) { this.items = items; }

        public Columns Columns { get; } = new Columns();

        /// <summary>One row an item, one column a property named in Columns.</summary>
        public object[,] GetArray(int MaxRows)
        {
            var rows = items.Cast<object>().Take(MaxRows).ToList();
            var array = new object[rows.Count, Columns.Names.Count];
            for (int r = 0; r < rows.Count; r++)
            {
                for (int c = 0; c < Columns.Names.Count; c++)
                {
                    array[r, c] = rows[r].GetType().GetProperty(Columns.Names[c])?.GetValue(rows[r]);
                }
            }
            return array;
        }
    }

    public class Columns
    {
        internal List<string> Names { get; } = new List<string>();

        public void RemoveAll() { Names.Clear(); }

        public void Add(string Name) { Names.Add(Name); }
    }

    public class Explorer
    {
        public Selection Selection { get; } = new Selection();
    }

    public class Selection : List<object>
    {
        public new object this[int index] { get { return base[index - 1]; } }
    }

    public class Inspector
    {
        public Inspector(object item, string selectedText)
        {
            CurrentItem = item;
            WordEditor = new Word.Document(selectedText);
        }

        public object CurrentItem { get; }
        public dynamic WordEditor { get; }
    }

    public class Recipient
    {
        public string Name { get; set; }
        public string Address { get; set; }
    }

    public class ExchangeUser
    {
        public string PrimarySmtpAddress { get; set; }
    }

    public class AddressEntry
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public ExchangeUser ExchangeUser { get; set; }

        public ExchangeUser GetExchangeUser() { return ExchangeUser; }
    }

    public interface _MailItem
    {
        string To { get; set; }
        string Subject { get; set; }
        void Display(object Modal);
    }

    public class MailItem : _MailItem
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        /// <summary>
        /// A List indexes from 0, unlike Outlook's Recipients collection, which indexes from 1.
        /// </summary>
        public List<Recipient> Recipients { get; } = new List<Recipient>();
        public AddressEntry Sender { get; set; }
        public string SenderEmailType { get; set; }
        /// <summary>What the user has selected in the mail's text, one paragraph a line.</summary>
        public string SelectedText { get; set; } = "";

        public Inspector GetInspector { get { return new Inspector(this, SelectedText); } }

        public void Display(object Modal)
        {
            Console.WriteLine("Outlook shows a new mail: To=" + To + ", Subject=" + Subject);
        }
    }

    public class MeetingItem
    {
        public Inspector GetInspector { get { return new Inspector(this, ""); } }
    }

    public class AppointmentItem
    {
        public string Subject { get; set; }
    }

    public class TaskItem
    {
        public string Subject { get; set; }
    }

    public interface _ContactItem
    {
        void Display(object Modal);
    }

    public class ContactItem : _ContactItem
    {
        private readonly NameSpace session;
        private byte[] picture;

        public ContactItem(NameSpace session) { this.session = session; }

        public string Title { get; set; }
        public OlGender Gender { get; set; }
        public string Suffix { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email1Address { get; set; }
        public string Email1DisplayName { get; set; }
        public string JobTitle { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string CompanyName { get; set; }
        public string BusinessAddressStreet { get; set; }
        public string BusinessAddressCity { get; set; }
        public string BusinessAddressPostalCode { get; set; }
        public string BusinessAddressCountry { get; set; }
        public string BusinessAddressState { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string BusinessFaxNumber { get; set; }
        public string WebPage { get; set; }
        public string Body { get; set; }
        public DateTime LastModificationTime { get; private set; }

        public void AddPicture(string Path)
        {
            picture = File.ReadAllBytes(Path);
        }

        /// <summary>The contact window; the user saves it at once, into the Contacts folder.</summary>
        public void Display(object Modal)
        {
            LastModificationTime = DateTime.Now;
            session.GetDefaultFolder(OlDefaultFolders.olFolderContacts).Items.Add(this);
            var fields = GetType().GetProperties()
                .Where(p => p.Name != "LastModificationTime" && !string.IsNullOrEmpty(p.GetValue(this)?.ToString()))
                .Select(p => p.Name + "=" + p.GetValue(this));
            Console.WriteLine("Outlook saves a contact: " + string.Join(", ", fields)
                + (picture == null ? "" : ", picture of " + picture.Length + " bytes"));
        }
    }
}

namespace Microsoft.Office.Interop.Word
{
    public enum WdSelectionType { wdNoSelection = 0, wdSelectionIP = 1, wdSelectionNormal = 2 }

    public class Document
    {
        public Document(string selectedText) { Application = new Application(selectedText); }

        public Application Application { get; }
    }

    public class Application
    {
        public Application(string selectedText) { Selection = new Selection(selectedText); }

        public Selection Selection { get; }
    }

    /// <summary>Each line of the selected text is a paragraph whose range ends in "\r".</summary>
    public class Selection
    {
        public Selection(string text)
        {
            Type = string.IsNullOrEmpty(text) ? WdSelectionType.wdSelectionIP : WdSelectionType.wdSelectionNormal;
            Paragraphs = string.IsNullOrEmpty(text) ? new List<Paragraph>()
                : text.Split('\n').Select(line => new Paragraph { Range = new Range { Text = line + "\r" } }).ToList();
        }

        public WdSelectionType Type { get; }
        public List<Paragraph> Paragraphs { get; }
    }

    public class Paragraph
    {
        public Range Range { get; set; }
    }

    public class Range
    {
        public string Text { get; set; }
    }
}
