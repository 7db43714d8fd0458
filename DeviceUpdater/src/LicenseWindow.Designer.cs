namespace DeviceUpdater
{
    partial class LicenseWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseWindow));
            this.lstBxLicenses = new System.Windows.Forms.ListBox();
            this.tbLicense = new System.Windows.Forms.TextBox();
            this.lbLicenses = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lstBxLicenses
            // 
            this.lstBxLicenses.FormattingEnabled = true;
            this.lstBxLicenses.Location = new System.Drawing.Point(15, 34);
            this.lstBxLicenses.Name = "lstBxLicenses";
            this.lstBxLicenses.ScrollAlwaysVisible = true;
            this.lstBxLicenses.Size = new System.Drawing.Size(145, 433);
            this.lstBxLicenses.TabIndex = 0;
            this.lstBxLicenses.SelectedIndexChanged += new System.EventHandler(this.LstBxLicenses_SelectedIndexChanged);
            // 
            // tbLicense
            // 
            this.tbLicense.Location = new System.Drawing.Point(179, 34);
            this.tbLicense.Multiline = true;
            this.tbLicense.Name = "tbLicense";
            this.tbLicense.ReadOnly = true;
            this.tbLicense.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbLicense.Size = new System.Drawing.Size(449, 433);
            this.tbLicense.TabIndex = 2;
            // 
            // lbLicenses
            // 
            this.lbLicenses.AutoSize = true;
            this.lbLicenses.BackColor = System.Drawing.Color.Transparent;
            this.lbLicenses.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbLicenses.Location = new System.Drawing.Point(12, 9);
            this.lbLicenses.Name = "lbLicenses";
            this.lbLicenses.Size = new System.Drawing.Size(70, 16);
            this.lbLicenses.TabIndex = 3;
            this.lbLicenses.Text = "Licenses";
            // 
            // LicenseWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::DeviceUpdater.Properties.Resources.Farbverlauf_Blau;
            this.ClientSize = new System.Drawing.Size(640, 479);
            this.Controls.Add(this.lbLicenses);
            this.Controls.Add(this.tbLicense);
            this.Controls.Add(this.lstBxLicenses);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenseWindow";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Licenses";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ListBox lstBxLicenses;
        private System.Windows.Forms.TextBox tbLicense;
        private System.Windows.Forms.Label lbLicenses;
    }
}
