using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace AutoHotKey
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
			_onCompleteAction = onCompleteAction;
			// The work runs on its own thread so the modal dialog can keep painting while it
			// waits.
			_workerThread = new Thread(workAction.Invoke);
			_monitorThread = new Thread(Monitor);
			StartPosition = FormStartPosition.CenterScreen;
			ShowInTaskbar = false;
			ControlBox = false;

			InitializeComponent();
			Text = title;
			_rtbMain.Text = description;

			_btnCancel.Click += Cancel;
		}

		public void Start()
		{
			// The worker starts before ShowDialog, which blocks the caller until the form is
			// closed; the monitor starts once the form is shown, so it never closes a form not yet
			// shown.
			_workerThread.Start();
			Shown += (sender, eventArgs) => _monitorThread.Start();
			ShowDialog();
		}

		private void Monitor()
		{
			// Polls once a second, so the dialog stays open up to about a second after the work
			// ends.
			while (_workerThread.IsAlive)
			{
				Thread.Sleep(1000);
			}

			// Closed on the thread that owns the form: called from this thread it can hang, and a
			// hidden (not closed) modal dialog can leave the window under it disabled.
			Invoke((Action)Close);
			_onCompleteAction?.Invoke();
		}

		private void Cancel(object sender, EventArgs eventArgs)
		{
			// Thread.Abort raises ThreadAbortException in the worker; the completion action is
			// skipped because the monitor is aborted too.
			_workerThread.Abort();
			_monitorThread.Abort();
			Close();
		}

		private void InitializeComponent()
		{
			_prbMain = new ProgressBar();
			_rtbMain = new RichTextBox();
			_btnCancel = new Button();
			SuspendLayout();
			// 
			// _prbMain
			// 
			_prbMain.Location = new Point(12, 12);
			_prbMain.MarqueeAnimationSpeed = 20;
			_prbMain.Name = "_prbMain";
			_prbMain.Size = new Size(260, 23);
			_prbMain.Style = ProgressBarStyle.Marquee;
			_prbMain.TabIndex = 2;
			_prbMain.UseWaitCursor = true;
			// 
			// _rtbMain
			// 
			_rtbMain.BorderStyle = BorderStyle.None;
			_rtbMain.Location = new Point(12, 41);
			_rtbMain.Name = "_rtbMain";
			_rtbMain.ReadOnly = true;
			_rtbMain.ScrollBars = RichTextBoxScrollBars.None;
			_rtbMain.Size = new Size(260, 39);
			_rtbMain.TabIndex = 3;
			_rtbMain.Text = "";
			// 
			// _btnCancel
			// 
			_btnCancel.Location = new Point(197, 86);
			_btnCancel.Name = "_btnCancel";
			_btnCancel.Size = new Size(75, 23);
			_btnCancel.TabIndex = 0;
			_btnCancel.Text = "Cancel";
			_btnCancel.UseVisualStyleBackColor = true;
			// 
			// ProgressDialog
			// 
			AutoScaleDimensions = new SizeF(96f, 96f);
			AutoScaleMode = AutoScaleMode.Dpi;
			ClientSize = new Size(284, 121);
			Controls.Add(_rtbMain);
			Controls.Add(_prbMain);
			Controls.Add(_btnCancel);
			Name = "ProgressDialog";
			ResumeLayout(false);
		}
	}
}
