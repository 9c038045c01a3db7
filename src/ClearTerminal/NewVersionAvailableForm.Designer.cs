namespace ClearTerminal
{
    partial class NewVersionAvailableForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewVersionAvailableForm));
            this.VersionLabel = new System.Windows.Forms.Label();
            this.garberexLink = new System.Windows.Forms.LinkLabel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.ReminderNotAgain = new System.Windows.Forms.RadioButton();
            this.ReminderOneWeek = new System.Windows.Forms.RadioButton();
            this.ReminderOneDay = new System.Windows.Forms.RadioButton();
            this.MyCloseButton = new System.Windows.Forms.Button();
            this.CurrentVersionLabel = new System.Windows.Forms.Label();
            this.ClearTerminalLink = new System.Windows.Forms.LinkLabel();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // VersionLabel
            // 
            this.VersionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.VersionLabel.Location = new System.Drawing.Point(5, 9);
            this.VersionLabel.Name = "VersionLabel";
            this.VersionLabel.Size = new System.Drawing.Size(295, 25);
            this.VersionLabel.TabIndex = 0;
            this.VersionLabel.Text = "ClearTerminal version x.x is now available.";
            this.VersionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // garberexLink
            // 
            this.garberexLink.AutoSize = true;
            this.garberexLink.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.garberexLink.Location = new System.Drawing.Point(28, 67);
            this.garberexLink.Name = "garberexLink";
            this.garberexLink.Size = new System.Drawing.Size(248, 20);
            this.garberexLink.TabIndex = 7;
            this.garberexLink.TabStop = true;
            this.garberexLink.Text = "Visit ElviRio on the Web";
            this.garberexLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.garberexLink_LinkClicked);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.ReminderNotAgain);
            this.groupBox1.Controls.Add(this.ReminderOneWeek);
            this.groupBox1.Controls.Add(this.ReminderOneDay);
            this.groupBox1.Location = new System.Drawing.Point(12, 138);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(281, 96);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Reminder options:";
            // 
            // ReminderNotAgain
            // 
            this.ReminderNotAgain.AutoSize = true;
            this.ReminderNotAgain.Location = new System.Drawing.Point(6, 65);
            this.ReminderNotAgain.Name = "ReminderNotAgain";
            this.ReminderNotAgain.Size = new System.Drawing.Size(208, 17);
            this.ReminderNotAgain.TabIndex = 2;
            this.ReminderNotAgain.Text = "Do not remind me again for this version";
            this.ReminderNotAgain.UseVisualStyleBackColor = true;
            // 
            // ReminderOneWeek
            // 
            this.ReminderOneWeek.AutoSize = true;
            this.ReminderOneWeek.Location = new System.Drawing.Point(6, 42);
            this.ReminderOneWeek.Name = "ReminderOneWeek";
            this.ReminderOneWeek.Size = new System.Drawing.Size(156, 17);
            this.ReminderOneWeek.TabIndex = 1;
            this.ReminderOneWeek.Text = "Remind me again in a week";
            this.ReminderOneWeek.UseVisualStyleBackColor = true;
            // 
            // ReminderOneDay
            // 
            this.ReminderOneDay.AutoSize = true;
            this.ReminderOneDay.Checked = true;
            this.ReminderOneDay.Location = new System.Drawing.Point(6, 19);
            this.ReminderOneDay.Name = "ReminderOneDay";
            this.ReminderOneDay.Size = new System.Drawing.Size(153, 17);
            this.ReminderOneDay.TabIndex = 0;
            this.ReminderOneDay.TabStop = true;
            this.ReminderOneDay.Text = "Remind me again tomorrow";
            this.ReminderOneDay.UseVisualStyleBackColor = true;
            // 
            // MyCloseButton
            // 
            this.MyCloseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.MyCloseButton.Location = new System.Drawing.Point(12, 240);
            this.MyCloseButton.Name = "MyCloseButton";
            this.MyCloseButton.Size = new System.Drawing.Size(281, 27);
            this.MyCloseButton.TabIndex = 9;
            this.MyCloseButton.Text = "&ok";
            this.MyCloseButton.UseVisualStyleBackColor = true;
            this.MyCloseButton.Click += new System.EventHandler(this.MyCloseButton_Click);
            // 
            // CurrentVersionLabel
            // 
            this.CurrentVersionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CurrentVersionLabel.Location = new System.Drawing.Point(5, 34);
            this.CurrentVersionLabel.Name = "CurrentVersionLabel";
            this.CurrentVersionLabel.Size = new System.Drawing.Size(295, 25);
            this.CurrentVersionLabel.TabIndex = 10;
            this.CurrentVersionLabel.Text = "You are using version y.y.";
            this.CurrentVersionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ClearTerminalLink
            // 
            this.ClearTerminalLink.AutoSize = true;
            this.ClearTerminalLink.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ClearTerminalLink.Location = new System.Drawing.Point(27, 103);
            this.ClearTerminalLink.Name = "ClearTerminalLink";
            this.ClearTerminalLink.Size = new System.Drawing.Size(251, 20);
            this.ClearTerminalLink.TabIndex = 11;
            this.ClearTerminalLink.TabStop = true;
            this.ClearTerminalLink.Text = "Visit ClearTerminal Homepage";
            this.ClearTerminalLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ClearTerminalLink_LinkClicked);
            // 
            // NewVersionAvailableForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.MyCloseButton;
            this.ClientSize = new System.Drawing.Size(305, 278);
            this.Controls.Add(this.ClearTerminalLink);
            this.Controls.Add(this.CurrentVersionLabel);
            this.Controls.Add(this.MyCloseButton);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.garberexLink);
            this.Controls.Add(this.VersionLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "NewVersionAvailableForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "New Version Available";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.NewVersionAvailableForm_FormClosed);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label VersionLabel;
        private System.Windows.Forms.LinkLabel garberexLink;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton ReminderNotAgain;
        private System.Windows.Forms.RadioButton ReminderOneWeek;
        private System.Windows.Forms.RadioButton ReminderOneDay;
        private System.Windows.Forms.Button MyCloseButton;
        private System.Windows.Forms.Label CurrentVersionLabel;
        private System.Windows.Forms.LinkLabel ClearTerminalLink;
    }
}
