/*
 * Shows the progress of a BaseTransfer in a fixed dialog. The constructor subscribes to the
 * transfer's OnStatusChanged event and fills the fields once. Each notification is marshalled to
 * the UI thread and refreshed through UpdateScreen. Once the transfer is Complete, the result box
 * is coloured, the button becomes Close, the status is logged, and the form closes itself on
 * success when AutoClose is set. Closing the window while the transfer runs asks for confirmation
 * and aborts the transfer if the user agrees.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ClearTerminal
{
	/// <summary>
	/// Shows the progress of a transfer and lets the user cancel it.
	/// </summary>
	public class TransferMonitorForm: System.Windows.Forms.Form
	{
		/// <summary>
		/// Set once in the constructor; it is never null, because null is rejected there.
		/// </summary>
		protected BaseTransfer myTransfer;
		/// <summary>
		/// When true, the form closes itself after a successful transfer only; after a failure it
		/// stays open so the error can be read.
		/// </summary>
		public bool AutoClose;

		public TransferMonitorForm(BaseTransfer transferToMonitor)
		{
            if (transferToMonitor == null)
                throw new ArgumentNullException();

			this.myTransfer = transferToMonitor;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			myTransfer.OnStatusChanged += new BaseTransfer.OnStatusChangedCallback(OnStatusChanged);

			// Fills the fields before the first status notification arrives.
			UpdateScreen(true);
		}

        private void CancelButton_Click(object sender, EventArgs e)
		{
			// Close raises FormClosing, so the button and the window's close box share the same
			// confirm-and-abort path.
			this.Close();
		}

		/*****************************************
		This will be called either by the timer thread, or the
		transfer thread.
		*****************************************/
		protected void OnStatusChanged()
		{
			// Status events may come from non-UI threads; BeginInvoke queues the call on the UI
			// thread without blocking the caller.
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new BaseTransfer.OnStatusChangedCallback(OnStatusChanged));
				return;
			}

			if (myTransfer.Complete)
			{
				if (myTransfer.Status == BaseTransfer.TransferStatusEnum.CompletedOK)
				{
					LastErrorTextBox.Text = "Success!";
					LastErrorTextBox.BackColor = Color.LightGreen;
					this.Text = "Success via " + myTransfer.ToString();
				}
				else
				{
					// The failure text itself comes from LastErrorDescription, which UpdateScreen
					// writes below.
					LastErrorTextBox.BackColor = Color.LightPink;
					this.Text = "Failure via " + myTransfer.ToString();
				}

				MyCancelButton.Text = "Close";

				Logger.sysLog.LogInfo("Transfer complete, status: " + myTransfer.Status.ToString());
				// Passing false keeps the Success or Failure caption set just above from being
				// overwritten.
				UpdateScreen(false);

				// Close the window?
				if (AutoClose && myTransfer.Status == BaseTransfer.TransferStatusEnum.CompletedOK)
					Close();
			}
			else
				UpdateScreen(true);
		}

		protected void UpdateScreen(bool updateWindowTitle)
		{
			if (updateWindowTitle)
				this.Text = string.Format("{0}% complete, {1}", myTransfer.PercentageComplete, myTransfer.ToString());

			SendingTextBox.Text = myTransfer.DataDescription;

			if (myTransfer.Status == BaseTransfer.TransferStatusEnum.CompletedOK)
				LastErrorTextBox.Text = "Success!";
			else
				LastErrorTextBox.Text = myTransfer.LastErrorDescription;

			RetriesTextBox.Text = myTransfer.ConsecutiveErrorCount.ToString();
			TotalRetriesTextBox.Text = myTransfer.TotalErrorCount.ToString();

			ErrorCheckingTextBox.Text = myTransfer.ErrorChecking;				
			PacketTextBox.Text = myTransfer.Packet.ToString();

			// Both byte counts go through MetricFormatter and have "Bytes" appended.
			BytesLabel.Text = string.Format("{0}Bytes / {1}Bytes", MetricFormatter.Format(myTransfer.TransferredSoFar, 3), MetricFormatter.Format(myTransfer.TotalSize, 3));
			// PercentageComplete is assigned directly, and InitializeComponent leaves the bar's
			// default 0 to 100 range unchanged.
			ProgressBar.Value = myTransfer.PercentageComplete;
		}

        private void TransferMonitorForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Imitate a "cancel" if the user closes the window.
            if (!myTransfer.Complete &&
                e.CloseReason == CloseReason.UserClosing &&
                MessageBox.Show("Cancel the transfer?", "Cancel?", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
            {
                // Answering No cancels the close, so both the window and the transfer keep
                // running.
                e.Cancel = true;
                return;
            }
            // Transfer is still running, abort it. 
            if (!myTransfer.Complete)
            {
                // Reached on a Yes answer, or for any close reason other than UserClosing, which
                // is not prompted at all.
                myTransfer.AbortTransfer();
            }
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		
		
        private System.Windows.Forms.Button MyCancelButton;
        private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox SendingTextBox;
		private System.Windows.Forms.TextBox PacketTextBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox ErrorCheckingTextBox;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox TotalRetriesTextBox;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox RetriesTextBox;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox LastErrorTextBox;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.ProgressBar ProgressBar;
		private System.Windows.Forms.Label BytesLabel;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TransferMonitorForm));
            this.MyCancelButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SendingTextBox = new System.Windows.Forms.TextBox();
            this.PacketTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.ErrorCheckingTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.TotalRetriesTextBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.RetriesTextBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.LastErrorTextBox = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.ProgressBar = new System.Windows.Forms.ProgressBar();
            this.BytesLabel = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // MyCancelButton
            // 
            this.MyCancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.MyCancelButton.Location = new System.Drawing.Point(215, 161);
            this.MyCancelButton.Name = "MyCancelButton";
            this.MyCancelButton.Size = new System.Drawing.Size(109, 27);
            this.MyCancelButton.TabIndex = 0;
            this.MyCancelButton.Text = "&Cancel";
            this.MyCancelButton.UseVisualStyleBackColor = true;
            this.MyCancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(49, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Sending:";
            // 
            // SendingTextBox
            // 
            this.SendingTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.SendingTextBox.Location = new System.Drawing.Point(67, 15);
            this.SendingTextBox.Name = "SendingTextBox";
            this.SendingTextBox.ReadOnly = true;
            this.SendingTextBox.Size = new System.Drawing.Size(257, 20);
            this.SendingTextBox.TabIndex = 2;
            // 
            // PacketTextBox
            // 
            this.PacketTextBox.Location = new System.Drawing.Point(67, 41);
            this.PacketTextBox.Name = "PacketTextBox";
            this.PacketTextBox.ReadOnly = true;
            this.PacketTextBox.Size = new System.Drawing.Size(74, 20);
            this.PacketTextBox.TabIndex = 4;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 44);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(44, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Packet:";
            // 
            // ErrorCheckingTextBox
            // 
            this.ErrorCheckingTextBox.Location = new System.Drawing.Point(250, 41);
            this.ErrorCheckingTextBox.Name = "ErrorCheckingTextBox";
            this.ErrorCheckingTextBox.ReadOnly = true;
            this.ErrorCheckingTextBox.Size = new System.Drawing.Size(74, 20);
            this.ErrorCheckingTextBox.TabIndex = 6;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(164, 44);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(80, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Error Checking:";
            // 
            // TotalRetriesTextBox
            // 
            this.TotalRetriesTextBox.Location = new System.Drawing.Point(250, 67);
            this.TotalRetriesTextBox.Name = "TotalRetriesTextBox";
            this.TotalRetriesTextBox.ReadOnly = true;
            this.TotalRetriesTextBox.Size = new System.Drawing.Size(74, 20);
            this.TotalRetriesTextBox.TabIndex = 10;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(164, 70);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(70, 13);
            this.label4.TabIndex = 9;
            this.label4.Text = "Total Retries:";
            // 
            // RetriesTextBox
            // 
            this.RetriesTextBox.Location = new System.Drawing.Point(67, 67);
            this.RetriesTextBox.Name = "RetriesTextBox";
            this.RetriesTextBox.ReadOnly = true;
            this.RetriesTextBox.Size = new System.Drawing.Size(74, 20);
            this.RetriesTextBox.TabIndex = 8;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 70);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(43, 13);
            this.label5.TabIndex = 7;
            this.label5.Text = "Retries:";
            // 
            // LastErrorTextBox
            // 
            this.LastErrorTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.LastErrorTextBox.Location = new System.Drawing.Point(67, 93);
            this.LastErrorTextBox.Name = "LastErrorTextBox";
            this.LastErrorTextBox.ReadOnly = true;
            this.LastErrorTextBox.Size = new System.Drawing.Size(257, 20);
            this.LastErrorTextBox.TabIndex = 12;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(12, 96);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(55, 13);
            this.label6.TabIndex = 11;
            this.label6.Text = "Last Error:";
            // 
            // ProgressBar
            // 
            this.ProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ProgressBar.Location = new System.Drawing.Point(15, 124);
            this.ProgressBar.Name = "ProgressBar";
            this.ProgressBar.Size = new System.Drawing.Size(308, 23);
            this.ProgressBar.TabIndex = 13;
            // 
            // BytesLabel
            // 
            this.BytesLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.BytesLabel.AutoEllipsis = true;
            this.BytesLabel.Location = new System.Drawing.Point(12, 150);
            this.BytesLabel.Name = "BytesLabel";
            this.BytesLabel.Size = new System.Drawing.Size(197, 13);
            this.BytesLabel.TabIndex = 14;
            // 
            // TransferMonitorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(343, 200);
            this.Controls.Add(this.BytesLabel);
            this.Controls.Add(this.ProgressBar);
            this.Controls.Add(this.LastErrorTextBox);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.TotalRetriesTextBox);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.RetriesTextBox);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.ErrorCheckingTextBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.PacketTextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.SendingTextBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.MyCancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "TransferMonitorForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Sending...";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TransferMonitorForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

		}

        /// <summary>
        /// Created in InitializeComponent inside the components container, so Dispose releases it
        /// through components.
        /// </summary>
        private Timer timer1;
	}
}
