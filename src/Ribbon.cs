using System.Runtime.InteropServices;
using dramenix.Forms;
using dramenix.Helper;
using dramenix.Properties;
using Office = Microsoft.Office.Core;

namespace dramenix
{
    /// <summary>
    /// The add-in's group on the explorer's and the read mail's ribbon; its labels follow the Language setting.
    /// </summary>
    [ComVisible(true)]
    public class Ribbon : Office.IRibbonExtensibility
    {
        public Office.IRibbonUI ribbon;
        private TalmeLiaAddIn talmeLiaAddIn;

        public Ribbon(TalmeLiaAddIn _talmeLiaAddIn)
        {
            talmeLiaAddIn = _talmeLiaAddIn;
        }

        public string GetCustomUI(string ribbonID)
        {
            switch (ribbonID)
            {
                case "Microsoft.Outlook.Explorer":
                    return LongStrings.ReadResource("dramenix.Ribbon.xml");
                case "Microsoft.Outlook.Mail.Read":
                    return LongStrings.ReadResource("dramenix.Ribbon.xml").Replace("TabMail", "TabReadMessage");
                default:
                    return null;
            }
        }

        public void Ribbon_Load(Office.IRibbonUI ribbonUI)
        {
            this.ribbon = ribbonUI;
        }

        public void OnGrab(Office.IRibbonControl control)
        {
            talmeLiaAddIn.Browser_TalmeliaAPICall(false, control);
        }

        public void OnShow(Office.IRibbonControl control)
        {
            talmeLiaAddIn.Browser_Show();
        }

        public void OnSuggestions(Office.IRibbonControl control)
        {
            talmeLiaAddIn.Browser_ShowSuggestions();
        }

        public void OnSettings(Office.IRibbonControl control)
        {
            talmeLiaAddIn.Browser_ShowSettings();
        }

        public void OnSettingsDialog(Office.IRibbonControl control)
        {
            new TalmeliaSettings().Show();
        }

        public string GetLabel(Office.IRibbonControl control)
        {
            bool isDe = Settings.Default.Language == "de";
            switch (control.Id)
            {
                case "grabButton":
                    return isDe ? "Grabben" : "Grab";
                case "showButton":
                    return isDe ? "Fenster anzeigen" : "Show window";
                case "suggestionsButton":
                    return isDe ? "Vorschläge" : "Suggestions";
                case "settingsButton":
                    return isDe ? "Einstellungen" : "Settings";
                default:
                    return "Grabber";
            }
        }
    }
}
