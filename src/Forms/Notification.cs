using System;
using System.Drawing;
using System.Windows.Forms;

namespace dramenix.Forms
{
    /// <summary>
    /// Small window with a notification's text and date; a click on it shows the add-in and closes the window.
    /// </summary>
    public class Notification : Form
    {
        private Label lblText;
        private Label lblDate;
        private Browser.ShowTalmeliaDelegate showTalmeliaDelegate;

        public Notification(Browser.ShowTalmeliaDelegate _showTalmeliaDelegate, string notificationText, string notificationDate)
        {
            InitializeComponent();
            showTalmeliaDelegate = _showTalmeliaDelegate;
            lblText.Text = notificationText;
            lblDate.Text = notificationDate;
        }

        private void Notification_Click(object sender, EventArgs e)
        {
            showTalmeliaDelegate();
            Close();
        }

        private void InitializeComponent()
        {
            this.lblText = new Label();
            this.lblDate = new Label();
            this.SuspendLayout();
            this.lblText.Location = new Point(12, 9);
            this.lblText.Name = "lblText";
            this.lblText.Size = new Size(276, 40);
            this.lblText.Click += new EventHandler(this.Notification_Click);
            this.lblDate.ForeColor = SystemColors.GrayText;
            this.lblDate.Location = new Point(12, 52);
            this.lblDate.Name = "lblDate";
            this.lblDate.Size = new Size(276, 18);
            this.lblDate.Click += new EventHandler(this.Notification_Click);
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(300, 80);
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.lblDate);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "Notification";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Location = new Point(Screen.PrimaryScreen.WorkingArea.Right - 310, Screen.PrimaryScreen.WorkingArea.Bottom - 110);
            this.TopMost = true;
            this.Click += new EventHandler(this.Notification_Click);
            this.ResumeLayout(false);
        }
    }
}
