using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace dramenix.Forms
{
    /// <summary>
    /// Fixed dialog with one button; its text and layout come from the form's resources.
    /// </summary>
    public class TalmeliaSettings : Form
    {
        private IContainer components;
        private Button btnCrmSettings;

        public TalmeliaSettings()
        {
            InitializeComponent();
        }

        private void TalmeliaSettings_Load(object sender, EventArgs e)
        {

        }

        private void btnCrmSettings_Click(object sender, EventArgs e)
        {
            // Uses the static browser window, so the settings page opens in the shared panel.
            TalmeLiaAddIn.browserWindow.ShowSettings();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TalmeliaSettings));
            this.btnCrmSettings = new Button();
            this.SuspendLayout();
            resources.ApplyResources(this.btnCrmSettings, "btnCrmSettings");
            this.btnCrmSettings.Name = "btnCrmSettings";
            this.btnCrmSettings.UseVisualStyleBackColor = true;
            this.btnCrmSettings.Click += new EventHandler(this.btnCrmSettings_Click);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.btnCrmSettings);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TalmeliaSettings";
            this.Load += new EventHandler(this.TalmeliaSettings_Load);
            this.ResumeLayout(false);
        }
    }
}
