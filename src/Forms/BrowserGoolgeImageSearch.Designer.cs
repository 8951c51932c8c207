namespace dramenix.Forms
{
    partial class BrowserGoolgeImageSearch
    {
        private System.ComponentModel.IContainer components = null;
        private EO.WinForm.WebControl webControl;
        private EO.WebBrowser.WebView webView;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrowserGoolgeImageSearch));
            this.webControl = new EO.WinForm.WebControl();
            this.webView = new EO.WebBrowser.WebView();
            this.SuspendLayout();
            // 
            // webControl
            // 
            this.webControl.BackColor = System.Drawing.Color.White;
            this.webControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webControl.Location = new System.Drawing.Point(0, 0);
            this.webControl.Name = "webControl";
            this.webControl.Size = new System.Drawing.Size(1008, 461);
            this.webControl.TabIndex = 0;
            this.webControl.Text = "webControl1";
            this.webControl.WebView = this.webView;
            // 
            // BrowserGoolgeImageSearch
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1008, 461);
            this.Controls.Add(this.webControl);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "BrowserGoolgeImageSearch";
            this.Text = "talmeLia DataQuality - Google Image Search";
            this.ResumeLayout(false);
        }
    }
}
