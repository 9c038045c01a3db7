namespace ClearTerminal
{
	partial class SystemLogForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SystemLogForm));
			this.logList = new ClearTerminal.SystemLogForm.ListViewDoubleBuffered();
			this.Date = new System.Windows.Forms.ColumnHeader();
			this.Time = new System.Windows.Forms.ColumnHeader();
			this.Module = new System.Windows.Forms.ColumnHeader();
			this.Message = new System.Windows.Forms.ColumnHeader();
			this.autoScrollCheckbox = new System.Windows.Forms.CheckBox();
			this.rescrollTimer = new System.Windows.Forms.Timer(this.components);
			this.saveLogButton = new System.Windows.Forms.Button();
			this.saveLogFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.alwaysOnTopCheckbox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// logList
			// 
			this.logList.AllowColumnReorder = true;
			this.logList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.logList.AutoArrange = false;
			this.logList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Date,
            this.Time,
            this.Module,
            this.Message});
			this.logList.FullRowSelect = true;
			this.logList.GridLines = true;
			this.logList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.logList.Location = new System.Drawing.Point(13, 46);
			this.logList.Name = "logList";
			this.logList.Size = new System.Drawing.Size(826, 383);
			this.logList.TabIndex = 1;
			this.logList.UseCompatibleStateImageBehavior = false;
			this.logList.View = System.Windows.Forms.View.Details;
			this.logList.DoubleClick += new System.EventHandler(this.logList_DoubleClick);
			// 
			// Date
			// 
			this.Date.Text = "Date";
			// 
			// Time
			// 
			this.Time.Text = "Time";
			this.Time.Width = 196;
			// 
			// Module
			// 
			this.Module.Text = "Module";
			// 
			// Message
			// 
			this.Message.Text = "Message";
			this.Message.Width = 357;
			// 
			// autoScrollCheckbox
			// 
			this.autoScrollCheckbox.AutoSize = true;
			this.autoScrollCheckbox.Checked = true;
			this.autoScrollCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.autoScrollCheckbox.Location = new System.Drawing.Point(12, 6);
			this.autoScrollCheckbox.Name = "autoScrollCheckbox";
			this.autoScrollCheckbox.Size = new System.Drawing.Size(213, 17);
			this.autoScrollCheckbox.TabIndex = 2;
			this.autoScrollCheckbox.Text = "Automatically scroll to the end of the log";
			this.autoScrollCheckbox.UseVisualStyleBackColor = true;
			this.autoScrollCheckbox.CheckedChanged += new System.EventHandler(this.autoScrollCheckbox_CheckedChanged);
			// 
			// rescrollTimer
			// 
			this.rescrollTimer.Interval = 200;
			this.rescrollTimer.Tick += new System.EventHandler(this.rescrollTimer_Tick);
			// 
			// saveLogButton
			// 
			this.saveLogButton.AutoEllipsis = true;
			this.saveLogButton.Location = new System.Drawing.Point(239, 6);
			this.saveLogButton.Name = "saveLogButton";
			this.saveLogButton.Size = new System.Drawing.Size(598, 34);
			this.saveLogButton.TabIndex = 3;
			this.saveLogButton.Text = "button1";
			this.saveLogButton.UseVisualStyleBackColor = true;
			this.saveLogButton.Click += new System.EventHandler(this.saveLogButton_Click);
			// 
			// saveLogFileDialog
			// 
			this.saveLogFileDialog.DefaultExt = "txt";
			this.saveLogFileDialog.Filter = "Text Log|*.txt";
			this.saveLogFileDialog.RestoreDirectory = true;
			this.saveLogFileDialog.Title = "Save Log to Which File ?";
			// 
			// alwaysOnTopCheckbox
			// 
			this.alwaysOnTopCheckbox.AutoSize = true;
			this.alwaysOnTopCheckbox.Location = new System.Drawing.Point(12, 23);
			this.alwaysOnTopCheckbox.Name = "alwaysOnTopCheckbox";
			this.alwaysOnTopCheckbox.Size = new System.Drawing.Size(133, 17);
			this.alwaysOnTopCheckbox.TabIndex = 4;
			this.alwaysOnTopCheckbox.Text = "Window always on top";
			this.alwaysOnTopCheckbox.UseVisualStyleBackColor = true;
			this.alwaysOnTopCheckbox.CheckedChanged += new System.EventHandler(this.alwaysOnTopCheckbox_CheckedChanged);
			// 
			// SystemLogForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(851, 441);
			this.Controls.Add(this.alwaysOnTopCheckbox);
			this.Controls.Add(this.saveLogButton);
			this.Controls.Add(this.autoScrollCheckbox);
			this.Controls.Add(this.logList);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "SystemLogForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "System Log";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.Form_SystemLog_Load);
			this.SizeChanged += new System.EventHandler(this.logList_SizeChanged);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SystemLogForm_FormClosed);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SystemLogForm_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private SystemLogForm.ListViewDoubleBuffered logList;
		private System.Windows.Forms.ColumnHeader Time;
		private System.Windows.Forms.ColumnHeader Module;
		private System.Windows.Forms.ColumnHeader Message;
		private System.Windows.Forms.CheckBox autoScrollCheckbox;
		private System.Windows.Forms.ColumnHeader Date;
		private System.Windows.Forms.Timer rescrollTimer;
		private System.Windows.Forms.Button saveLogButton;
		private System.Windows.Forms.SaveFileDialog saveLogFileDialog;
		private System.Windows.Forms.CheckBox alwaysOnTopCheckbox;
	}
}
