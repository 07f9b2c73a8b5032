/*
 * Edits the four boolean settings in a dialog. The boxes are filled from the current settings when
 * the form is built, and Save writes them back and closes the form.
 */
using System;
using System.Windows.Forms;
using NetForumBuddy;

namespace AutoHotKey.Controls {
    public class SettingsForm : Form {
        /// <summary>
        /// InitializeComponent must run first, because it creates the check boxes read here. The
        /// values are copied only once, so a form reused later keeps whatever its boxes last
        /// showed.
        /// </summary>
        public SettingsForm() {
            InitializeComponent();
            uppercaseKeywords.Checked = NetForumBuddySettingsManager.Current.UppercaseKeywords;
            suppressNoLock.Checked = NetForumBuddySettingsManager.Current.SuppressNoLock;
            denseFormatting.Checked = NetForumBuddySettingsManager.Current.DenseFormatting;
            suppressNewVersionNotification.Checked = NetForumBuddySettingsManager.Current.SuppressNewVersionNotification;

        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsForm));
            this.uppercaseKeywords = new System.Windows.Forms.CheckBox();
            this.saveButton = new System.Windows.Forms.Button();
            this.suppressNoLock = new System.Windows.Forms.CheckBox();
            this.denseFormatting = new System.Windows.Forms.CheckBox();
            this.suppressNewVersionNotification = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // uppercaseKeywords
            // 
            this.uppercaseKeywords.AutoSize = true;
            this.uppercaseKeywords.Location = new System.Drawing.Point(12, 12);
            this.uppercaseKeywords.Name = "uppercaseKeywords";
            this.uppercaseKeywords.Size = new System.Drawing.Size(127, 17);
            this.uppercaseKeywords.TabIndex = 0;
            this.uppercaseKeywords.Text = "Uppercase Keywords";
            this.uppercaseKeywords.UseVisualStyleBackColor = true;
            // 
            // saveButton
            // 
            this.saveButton.Location = new System.Drawing.Point(197, 122);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 23);
            this.saveButton.TabIndex = 1;
            this.saveButton.Text = "Save";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // suppressNoLock
            // 
            this.suppressNoLock.AutoSize = true;
            this.suppressNoLock.Location = new System.Drawing.Point(12, 36);
            this.suppressNoLock.Name = "suppressNoLock";
            this.suppressNoLock.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.suppressNoLock.Size = new System.Drawing.Size(123, 17);
            this.suppressNoLock.TabIndex = 2;
            this.suppressNoLock.Text = "Suppress (NOLOCK)";
            this.suppressNoLock.UseVisualStyleBackColor = true;
            // 
            // denseFormatting
            // 
            this.denseFormatting.AutoSize = true;
            this.denseFormatting.Location = new System.Drawing.Point(12, 60);
            this.denseFormatting.Name = "denseFormatting";
            this.denseFormatting.Size = new System.Drawing.Size(109, 17);
            this.denseFormatting.TabIndex = 3;
            this.denseFormatting.Text = "Dense Formatting";
            this.denseFormatting.UseVisualStyleBackColor = true;
            // 
            // suppressNewVersionNotification
            // 
            this.suppressNewVersionNotification.AutoSize = true;
            this.suppressNewVersionNotification.Location = new System.Drawing.Point(12, 84);
            this.suppressNewVersionNotification.Name = "suppressNewVersionNotification";
            this.suppressNewVersionNotification.Size = new System.Drawing.Size(189, 17);
            this.suppressNewVersionNotification.TabIndex = 4;
            this.suppressNewVersionNotification.Text = "Suppress New Version Notification";
            this.suppressNewVersionNotification.UseVisualStyleBackColor = true;
            // 
            // SettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(284, 157);
            this.Controls.Add(this.suppressNewVersionNotification);
            this.Controls.Add(this.denseFormatting);
            this.Controls.Add(this.suppressNoLock);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.uppercaseKeywords);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "NetFORUM Buddy - Settings";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Changes the shared Current object in place before saving it. Save then reloads from
        /// disk, which replaces Current with a new instance.
        /// </summary>
        private void saveButton_Click(object sender, EventArgs e) {
            var current = NetForumBuddySettingsManager.Current;
            current.UppercaseKeywords = uppercaseKeywords.Checked;
            current.SuppressNoLock = suppressNoLock.Checked;
            current.DenseFormatting = denseFormatting.Checked;
            current.SuppressNewVersionNotification = suppressNewVersionNotification.Checked;
            NetForumBuddySettingsManager.Save(current);
            this.Close();
        }

        private System.Windows.Forms.CheckBox suppressNoLock;
        private System.Windows.Forms.CheckBox denseFormatting;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.CheckBox suppressNewVersionNotification;
        private System.Windows.Forms.CheckBox uppercaseKeywords;
    }
}
