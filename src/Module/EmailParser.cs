/*
 * Watches the default Outlook inbox for newly added items and hands each new mail to a
 * caller-supplied delegate as an EmailParseRequest. The constructor resolves the MAPI namespace
 * and inbox, then subscribes to the inbox items' ItemAdd event. The handler converts a mail into a
 * request with its body, recipients, sender and the session's accounts before invoking the
 * delegate.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;

namespace dramenix.Module
{
    class EmailParser
    {

        public delegate void ParseEmailDelegate(EmailParseRequest emailParseRequest);
        private Microsoft.Office.Interop.Outlook.Application Application { get; set; }
        private Microsoft.Office.Interop.Outlook.NameSpace outlookNameSpace;
        private Microsoft.Office.Interop.Outlook.MAPIFolder inbox;
        private Microsoft.Office.Interop.Outlook.Items items;
        private ParseEmailDelegate parseEmailDelegate { get; set; }

        public EmailParser(Microsoft.Office.Interop.Outlook.Application application, ParseEmailDelegate _parseEmailDelegate)
        {
            Application = application;
            parseEmailDelegate = _parseEmailDelegate;
            outlookNameSpace = Application.GetNamespace("MAPI");
            inbox = outlookNameSpace.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
            // Holding Items in a field keeps that COM object, and with it the ItemAdd
            // subscription, from being released.
            items = inbox.Items;
            items.ItemAdd += new ItemsEvents_ItemAddEventHandler(items_ItemAdd);
        }


        private void items_ItemAdd(object Item)
        {
            if (Item is Microsoft.Office.Interop.Outlook.MailItem)
            {
                Microsoft.Office.Interop.Outlook.MailItem mail = (Microsoft.Office.Interop.Outlook.MailItem)Item;
                // The request is built only when a delegate is set, so no Outlook properties are
                // read otherwise.
                if (parseEmailDelegate != null)
                {
                    var request = GetParseRequestFromMail(mail, inbox);
                    parseEmailDelegate(request);
                }
            } else if (Item is ContactItem)
            {
            }
            else if (Item is AppointmentItem)
            {
            }
            else if (Item is TaskItem)
            {
            }
        }

        /// <summary>
        /// Static, so any mail can be converted on demand; the folder argument is used only to
        /// reach its session's accounts.
        /// </summary>
        public static EmailParseRequest GetParseRequestFromMail(Microsoft.Office.Interop.Outlook.MailItem mail, Microsoft.Office.Interop.Outlook.MAPIFolder inbox)
        {
            var emailParseRequest = new EmailParseRequest();
            emailParseRequest.text = mail.Body;
            var recipients = new List<EmailAddress>();
            foreach (Recipient recipient in mail.Recipients)
            {
                var emailAddress = new EmailAddress();
                emailAddress.address = recipient.Address;
                emailAddress.name = recipient.Name;
                recipients.Add(emailAddress);
            }
            emailParseRequest.recipients = recipients;
            var sender = new EmailAddress();
            sender.name = mail.Sender.Name;


            // For Exchange senders ("EX"), Sender.Address is not an SMTP address, so the primary
            // SMTP address is read from the Exchange user.
            if (mail.SenderEmailType == "EX")
            {
                var user = mail.Sender.GetExchangeUser();
                sender.address = user.PrimarySmtpAddress;
            }
            else
            {
                sender.address = mail.Sender.Address;
            }

            emailParseRequest.sender = sender;

            var accounts = new List<EmailAddress>();
            // Lists every account configured in the inbox's session, with its SMTP address and
            // user name.
            foreach (Microsoft.Office.Interop.Outlook.Account account in inbox.Session.Accounts)
            {
                var emailAddress = new EmailAddress();
                emailAddress.address = account.SmtpAddress;
                emailAddress.name = account.UserName;
                accounts.Add(emailAddress);
            }
            emailParseRequest.accounts = accounts;

            return emailParseRequest;
        }
    }

}
