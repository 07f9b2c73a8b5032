/*
 * Fills a details list with one row per HotKeyCommand.HotKeyAttributes entry, ordered by name,
 * with its trigger, category and description. InitializeComponent must run first because it
 * creates the list the rows go into.
 */
using System.Linq;
using System.Windows.Forms;
using AutoHotKey.Command;

namespace AutoHotKey.Controls {
    /// <summary>
    /// Lists every hot key command with its trigger, category and description.
    /// </summary>
    public class CommandsForm : Form {
        public CommandsForm() {
            InitializeComponent();
            foreach (var attribute in HotKeyCommand.HotKeyAttributes.OrderBy(x => x.Name)) {
                commandsListView.Items.Add(new ListViewItem(new[] { attribute.Name, attribute.TriggerDisplay, attribute.Category.ToString(), attribute.Description }));
            }
        }

        private void InitializeComponent() {
            this.commandsListView = new System.Windows.Forms.ListView();
            this.SuspendLayout();
            // 
            // commandsListView
            // 
            this.commandsListView.Columns.Add("Name", 170);
            this.commandsListView.Columns.Add("Trigger", 80);
            this.commandsListView.Columns.Add("Category", 110);
            this.commandsListView.Columns.Add("Description", 600);
            this.commandsListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.commandsListView.FullRowSelect = true;
            this.commandsListView.Name = "commandsListView";
            this.commandsListView.TabIndex = 0;
            this.commandsListView.View = System.Windows.Forms.View.Details;
            // 
            // CommandsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(980, 300);
            this.Controls.Add(this.commandsListView);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CommandsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "NetFORUM Buddy - Hot Keys";
            this.TopMost = true;
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ListView commandsListView;
    }
}
