// The example host: it plays Outlook's part, and the web page's, for the add-in. It makes Outlook's stand-in (an inbox, a
// Contacts folder, one account), loads the add-in as Office does and runs a Windows Forms message loop while it reads one
// command a line from standard input; the README lists the commands. What the stand-ins show is printed.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using dramenix;
using dramenix.Module;
using EO.WebBrowser;
using Microsoft.Office.Tools.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookHost
{
    public class Host
    {
        private const byte VK_CONTROL = 0x11;
        private const uint KEYEVENTF_KEYUP = 0x0002;

        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        public Host()
        {
            Outlook.GetNamespace("MAPI").Accounts.Add(new Outlook.Account { UserName = "Max Muster", SmtpAddress = "max.muster@example.com" });
            Office = AddInLoader.Load(Outlook, (factory, services) => new TalmeLiaAddIn(factory, services));
        }

        public Outlook.Application Outlook { get; } = new Outlook.Application();
        public AddInLoader Office { get; }
        public Outlook.MAPIFolder Inbox { get { return Outlook.GetNamespace("MAPI").GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderInbox); } }
        private Outlook.MailItem SelectedMail { get { return (Outlook.MailItem)Outlook.ActiveExplorer().Selection[1]; } }

        /// <summary>Runs one command on the UI thread.</summary>
        public void Run(string line)
        {
            string command = line.Split(' ')[0];
            string rest = line.Substring(command.Length).Trim();
            string[] halves = rest.Split(new[] { '|' }, 2).Select(h => h.Trim()).ToArray();
            try
            {
                switch (command)
                {
                    case "mail": Mail(halves[0], halves.Length > 1 ? halves[1].Replace("\\n", "\n") : ""); break;
                    case "appointment": Inbox.Items.Add(new Outlook.AppointmentItem { Subject = rest }); break;
                    case "select": SelectedMail.SelectedText = rest.Replace("\\n", "\n"); break;
                    case "ribbon":
                        object context = rest.EndsWith(" inspector") ? (object)SelectedMail.GetInspector : Outlook.ActiveExplorer();
                        Office.Ribbon.Click(rest.Split(' ')[0], context);
                        break;
                    case "page":
                        string function = rest.Split(' ')[0];
                        string argument = rest.Substring(function.Length).Trim();
                        object[] arguments = argument.Length == 0 ? new object[0] : new object[] { argument == "\"\"" ? "" : argument };
                        WebView.Newest(v => v.HasFunction(function)).CallFunction(function, arguments);
                        break;
                    case "window": WebView.Newest(v => v.HasFunction("ApplicationReady")).OpenNewWindow(rest); break;
                    case "navigate": WebView.Newest(v => true).LoadUrl(rest); break;
                    case "loaded": WebView.Newest(v => true).FinishLoad(rest); break;
                    case "header":
                        string[] header = rest.Split(new[] { ':' }, 2);
                        WebView.Newest(v => true).ReceiveHeaders(new NameValueCollection { { header[0].Trim(), header[1].Trim() } });
                        break;
                    case "push": ((TalmeLiaAddIn)Office.AddIn).Browser_PushAddress(new JavaScriptSerializer().Deserialize<List<TalmeLiaContact>>(rest)); break;
                    case "notify":
                        typeof(dramenix.Forms.Browser).GetMethod("ShowNotificationWrapper", BindingFlags.NonPublic | BindingFlags.Instance)
                            .Invoke(TalmeLiaAddIn.browserWindow, new object[] { halves[0], halves.Length > 1 ? halves[1] : "" });
                        break;
                    case "clipboard": Clipboard.SetText(rest); break;
                    case "press": foreach (string keys in rest.Split(' ')) Press(keys); break;
                    case "click":
                        Control target = FindForm(rest.Split(' ')[0]);
                        if (rest.Contains(' ')) target = target.Controls.Find(rest.Split(' ')[1], true)[0];
                        typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { EventArgs.Empty });
                        break;
                    case "close": FindForm(rest).Close(); break;
                    case "move":
                        int[] bounds = rest.Split(' ').Skip(1).Select(int.Parse).ToArray();
                        FindForm(rest.Split(' ')[0]).Bounds = new Rectangle(bounds[0], bounds[1], bounds[2], bounds[3]);
                        break;
                    case "windows":
                        foreach (Form form in Application.OpenForms)
                            Console.WriteLine("window " + form.GetType().Name + " \"" + form.Text + "\" " + (form.Visible ? "shown" : "hidden") + " at " + form.Bounds);
                        break;
                    case "quit":
                        Outlook.Quit();
                        Office.Unload();
                        break;
                    default: Console.WriteLine("unknown command: " + command); break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
            }
        }

        /// <summary>"from" is an address, or an Exchange user's SMTP address followed by "(EX)".</summary>
        private void Mail(string fromAndSubject, string body)
        {
            string from = fromAndSubject.Split(' ')[0];
            bool isExchange = from.EndsWith("(EX)");
            string smtp = from.Replace("(EX)", "");
            string name = smtp.Split('@')[0];
            var account = Outlook.GetNamespace("MAPI").Accounts[0];
            var mail = new Outlook.MailItem
            {
                Subject = fromAndSubject.Substring(from.Length).Trim(),
                Body = body,
                To = account.SmtpAddress,
                SenderEmailType = isExchange ? "EX" : "SMTP",
                Sender = new Outlook.AddressEntry
                {
                    Name = name,
                    Address = isExchange ? "/o=ExchangeLabs/ou=Exchange Administrative Group/cn=Recipients/cn=" + name : smtp,
                    ExchangeUser = isExchange ? new Outlook.ExchangeUser { PrimarySmtpAddress = smtp } : null
                }
            };
            mail.Recipients.Add(new Outlook.Recipient { Name = account.UserName, Address = account.SmtpAddress });
            Outlook.ActiveExplorer().Selection.Clear();
            Outlook.ActiveExplorer().Selection.Add(mail);
            Inbox.Items.Add(mail);
        }

        /// <summary>Keys such as "ctrl+c": Ctrl goes down, the key is pressed, Ctrl goes up.</summary>
        private static void Press(string keys)
        {
            bool ctrl = keys.StartsWith("ctrl+");
            byte key = (byte)char.ToUpper(keys[keys.Length - 1]);
            if (ctrl) keybd_event(VK_CONTROL, 0, 0, UIntPtr.Zero);
            keybd_event(key, 0, 0, UIntPtr.Zero);
            keybd_event(key, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
            if (ctrl) keybd_event(VK_CONTROL, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
        }

        private static Form FindForm(string typeName)
        {
            return Application.OpenForms.Cast<Form>().Last(f => f.GetType().Name == typeName);
        }
    }

    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            DateTime started = DateTime.Now;
            Control invoker = new Control();
            IntPtr handle = invoker.Handle;
            Host host = new Host();

            new Thread(() =>
            {
                // Commands run on the UI thread in its own context, as Outlook's calls do, not in this thread's (its culture).
                ExecutionContext.SuppressFlow();
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#"))
                        continue;
                    Console.WriteLine("> " + line);
                    if (line.StartsWith("wait "))
                        Thread.Sleep(int.Parse(line.Substring(5)));
                    else
                        invoker.Invoke(new Action(() => host.Run(line)));
                    if (line == "quit")
                        break;
                }
                // The add-in's listener form calls onto the UI thread 8 s after the start: keep the loop running until then.
                Thread.Sleep(TimeSpan.FromMilliseconds(Math.Max(1000, 9000 - (DateTime.Now - started).TotalMilliseconds)));
                invoker.Invoke(new Action(Application.ExitThread));
            }) { IsBackground = true }.Start();

            Application.Run();
        }
    }
}
