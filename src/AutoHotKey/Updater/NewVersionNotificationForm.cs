/*
 * Shows the available version next to the running assembly's version. Its button opens that
 * version's release page through NetForumBuddyUpdater, then closes the form.
 */
using System;
using System.Windows.Forms;

namespace AutoHotKey.Updater {
    /// <summary>
    /// Tells of a newer version on the release page and opens it there.
    /// </summary>
    public class NewVersionNotificationForm : Form {
        private Version _version;

        public NewVersionNotificationForm() {
            InitializeComponent();
        }

        /// <summary>
        /// Call this before the form is shown: the button click passes _version, which is null
        /// until this sets it.
        /// </summary>
        public void SetVersion(Version version) {
            _version = version;
            messageLabel.Text = $"NetFORUM Buddy {version} is available, you are on {GetType().Assembly.GetName().Version}.";
        }

        private void InitializeComponent() {
            this.messageLabel = new System.Windows.Forms.Label();
            this.openButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // messageLabel
            // 
            this.messageLabel.Location = new System.Drawing.Point(12, 12);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(330, 40);
            this.messageLabel.TabIndex = 0;
            // 
            // openButton
            // 
            this.openButton.Location = new System.Drawing.Point(207, 62);
            this.openButton.Name = "openButton";
            this.openButton.Size = new System.Drawing.Size(135, 23);
            this.openButton.TabIndex = 1;
            this.openButton.Text = "Open Release Page";
            this.openButton.UseVisualStyleBackColor = true;
            this.openButton.Click += new System.EventHandler(this.openButton_Click);
            // 
            // NewVersionNotificationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(354, 97);
            this.Controls.Add(this.openButton);
            this.Controls.Add(this.messageLabel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewVersionNotificationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "NetFORUM Buddy - New Version";
            this.TopMost = true;
            this.ResumeLayout(false);
        }

        private void openButton_Click(object sender, EventArgs e) {
            NetForumBuddyUpdater.OpenVersionInBrowser(_version);
            this.Close();
        }

        private System.Windows.Forms.Label messageLabel;
        private System.Windows.Forms.Button openButton;
    }
}
