/*
 * Shows a modal marquee dialog while a work action runs on a background thread, then closes itself
 * and runs a completion action. A second thread polls the worker once a second. When the worker
 * ends, it closes the form through Invoke and then calls the completion action on that monitor
 * thread, not the UI thread. Cancel aborts both threads and closes the form, so the completion
 * action does not run.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace NetForumBuddy
{
    public class ProgressDialog : Form
    {
        private Button _btnCancel;
        private ProgressBar _prbMain;
        private RichTextBox _rtbMain;
        private readonly Thread _workerThread;
        private readonly Thread _monitorThread;
        private readonly Action _onCompleteAction;
        
        public ProgressDialog(string title, string description, Action workAction, Action onCompleteAction)
        {
            this._onCompleteAction = onCompleteAction;

            _workerThread = new Thread(new ThreadStart(workAction));
            _monitorThread = new Thread(new ThreadStart(Monitor));
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            // With no control box, the Cancel button and the worker finishing are the only close
            // paths set up here.
            ControlBox = false;
            InitializeComponent();

            Text = title;
            _rtbMain.Text = description;

            _btnCancel.Click += Cancel;
        }

        public void Start()
        {
            _workerThread.Start();
            Shown += (sender, eventArgs) => _monitorThread.Start();
            // The worker thread starts before ShowDialog, because ShowDialog blocks until the
            // dialog closes; the monitor starts once the dialog is shown, so it never closes a
            // dialog not yet shown.
            ShowDialog();
        }

        private void Monitor()
        {
            while (_workerThread.IsAlive)
            {
                // Completion is noticed up to one second after the worker ends.
                Thread.Sleep(1000);
            }

            // Closed on the UI thread that owns the form, not on the monitor thread.
            Invoke((Action)Close);

            _onCompleteAction?.Invoke();
        }

        private void Cancel(object sender, EventArgs eventArgs)
        {
            _workerThread.Abort();
            _monitorThread.Abort();
            Close();
        }

        #region Windows.Forms Generated Code

        private void InitializeComponent()
        {
            _prbMain = new ProgressBar();
            _rtbMain = new RichTextBox();
            _btnCancel = new Button();
            this.SuspendLayout();
            // 
            // _prbMain
            // 
            this._prbMain.Location = new Point(12, 12);
            this._prbMain.MarqueeAnimationSpeed = 20;
            this._prbMain.Name = "_prbMain";
            this._prbMain.Size = new Size(260, 23);
            this._prbMain.Style = ProgressBarStyle.Marquee;
            this._prbMain.TabIndex = 2;
            this._prbMain.UseWaitCursor = true;
            // 
            // _rtbMain
            // 
            this._rtbMain.BorderStyle = BorderStyle.None;
            this._rtbMain.Location = new Point(12, 41);
            this._rtbMain.Name = "_rtbMain";
            this._rtbMain.ReadOnly = true;
            this._rtbMain.ScrollBars = RichTextBoxScrollBars.None;
            this._rtbMain.Size = new Size(260, 39);
            this._rtbMain.TabIndex = 3;
            this._rtbMain.Text = "";
            // 
            // _btnCancel
            // 
            this._btnCancel.Location = new Point(197, 86);
            this._btnCancel.Name = "_btnCancel";
            this._btnCancel.Size = new Size(75, 23);
            this._btnCancel.TabIndex = 0;
            this._btnCancel.Text = "Cancel";
            this._btnCancel.UseVisualStyleBackColor = true;
            // 
            // ProgressDialog
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(284, 121);
            this.Controls.Add(this._rtbMain);
            this.Controls.Add(this._prbMain);
            this.Controls.Add(this._btnCancel);
            this.Name = "ProgressDialog";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
