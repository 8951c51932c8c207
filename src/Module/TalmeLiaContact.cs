namespace dramenix.Module
{
    /// <summary>
    /// A contact as the page sends it. gender: 0 male, 1 female, negative when not given.
    /// </summary>
    public class TalmeLiaContact
    {
        public string title;
        public string salutation;
        public int gender = -1;
        public string suffix;
        public string firstName;
        public string lastName;
        public string email;
        public string emaildisplayname;
        public string position;
        public string mobile;
        public string organization;
        public string street;
        public string city;
        public string zip;
        public string country;
        public string state;
        public string phone;
        public string fax;
        public string website;
        public string note;
        public string imageBase64;
    }
}
