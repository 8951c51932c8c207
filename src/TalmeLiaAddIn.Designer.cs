using Outlook = Microsoft.Office.Interop.Outlook;
using dramenix.Forms;

namespace dramenix
{
    public sealed partial class TalmeLiaAddIn
    {
        internal Outlook.Application Application;
        private object missing;
        internal Microsoft.Office.Tools.CustomTaskPaneCollection CustomTaskPanes;

        public static Browser browserWindow;
        private static Ribbon outlookRibbon;
    }

    internal sealed partial class Globals
    {
        private Globals()
        {
        }

        internal static Microsoft.Office.Tools.Outlook.Factory Factory { get; set; }

        internal static TalmeLiaAddIn TalmeLiaAddIn { get; set; }
    }
}
