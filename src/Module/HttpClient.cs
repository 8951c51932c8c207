using System.Web.Script.Serialization;

namespace dramenix.Module
{
    public static class HttpClient
    {
        public static JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
    }
}
