using System;
using System.Windows.Forms;
using System.Threading;
using System.Web;

namespace dramenix.Forms
{
    public partial class ShortcutListenerForm : Form
    {
        private System.ComponentModel.IContainer components;
        private TalmeLiaAddIn talmeLiaAddIn;

        public ShortcutListenerForm(TalmeLiaAddIn _talmeLiaAddIn)
        {
            talmeLiaAddIn = _talmeLiaAddIn;
            InitializeComponent();
        }

        private void InitializeBrowserAndHooks()
        {
            // The observer must exist before SetHooks runs, because Hook calls through the static
            // keyboardHookObserver.
            keyboardHookObserver = new KeyboardHookObserver(talmeLiaAddIn);
            talmeLiaAddIn.Browser_Initialize();
            SetHooks = new HookDelegate(Hook);
            SetHooks();
            // ReleaseHooks stays null until this line runs after the delay.
            ReleaseHooks = new HookDelegate(Unhook);
        }

        /// <summary>
        /// These are static, so they are shared by every instance of this form.
        /// </summary>
        private static KeyboardHookObserver keyboardHookObserver { get; set; }
        private static HookDelegate SetHooks { get; set; }
        private static HookDelegate ReleaseHooks { get; set; }
        private delegate void HookDelegate();
        private delegate void InitializeBrowserDelegate();

        private void ShortcutListenerForm_Load(object sender, EventArgs e)
        {
            new Thread(() =>
            {
                // Waits 8000 ms (eight seconds) after the form loads before the browser panel and
                // shortcut hooks start.
                Thread.Sleep(8000);
                // Invoke runs the setup on the thread that created this form's handle, not on this
                // worker thread.
                this.Invoke(new InitializeBrowserDelegate(InitializeBrowserAndHooks));
                this.Dispose(false);
            }
                ).Start();
        }

        private void ExecHookLoop()
        {
            while (true)
            {
                try
                {
                    Thread.Sleep(60000);
                    this.Invoke(ReleaseHooks);
                    this.Invoke(SetHooks);
                }
                catch
                {

                }
            }
        }

        private void Hook()
        {
            keyboardHookObserver.SetHooks();
        }

        private void Unhook()
        {
            keyboardHookObserver.ReleaseHooks();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The zero height and the position at -10000 keep this window off-screen.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(124, 0);
            this.Location = new System.Drawing.Point(-10000, -10000);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShortcutListenerForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Load += new EventHandler(this.ShortcutListenerForm_Load);
            this.ResumeLayout(false);
        }
    }
}
