using System.Collections.Generic;

namespace dramenix.Module
{
    /// <summary>
    /// A mail as the page parses it: its text, sender and recipients, and the user's own accounts.
    /// </summary>
    public class EmailParseRequest
    {
        public string text;
        public EmailAddress sender;
        public List<EmailAddress> recipients;
        public List<EmailAddress> accounts;
    }

    public class EmailAddress
    {
        public string name;
        public string address;
    }
}
