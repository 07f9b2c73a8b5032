/*
 * About dialog showing the title, an icon and the assembly version, with a link label that opens a
 * web page.
 */
using System;
using System.Windows.Forms;

namespace AutoHotKey.Controls
{
    public partial class AboutForm : Form
    { 
        public AboutForm()
        {
            InitializeComponent();
            // Must come after InitializeComponent, which creates the label.
            lblVersion.Text = $@"Version {GetType().Assembly.GetName().Version}";
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lnkTelviLor = new System.Windows.Forms.LinkLabel();
            this.lblTelviLor = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.BackgroundImage")));
            this.pictureBox1.Location = new System.Drawing.Point(208, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(64, 64);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(13, 13);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(124, 17);
            this.lblTitle.TabIndex = 1;
            this.lblTitle.Text = "NetFORUM Buddy";
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new System.Drawing.Point(13, 41);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(62, 13);
            this.lblVersion.TabIndex = 2;
            this.lblVersion.Text = "Version X.Y";
            // 
            // lnkTelviLor
            // 
            this.lnkTelviLor.AutoSize = true;
            this.lnkTelviLor.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.lnkTelviLor.Location = new System.Drawing.Point(13, 91);
            this.lnkTelviLor.Name = "lnkTelviLor";
            this.lnkTelviLor.Size = new System.Drawing.Size(121, 13);
            this.lnkTelviLor.TabIndex = 3;
            this.lnkTelviLor.TabStop = true;
            this.lnkTelviLor.Text = "https://telvilor.com/";
            this.lnkTelviLor.Click += new System.EventHandler(this.lnkTelviLor_Click);
            // 
            // lblTelviLor
            // 
            this.lblTelviLor.AutoSize = true;
            this.lblTelviLor.Location = new System.Drawing.Point(13, 66);
            this.lblTelviLor.Name = "lblTelviLor";
            this.lblTelviLor.Size = new System.Drawing.Size(133, 13);
            this.lblTelviLor.TabIndex = 4;
            this.lblTelviLor.Text = "Developed by TelviLor";
            // 
            // AboutForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(284, 127);
            this.Controls.Add(this.lblTelviLor);
            this.Controls.Add(this.lnkTelviLor);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.pictureBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "NetFORUM Buddy - About";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void lnkTelviLor_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("https://telvilor.com");
        }
    }
}
