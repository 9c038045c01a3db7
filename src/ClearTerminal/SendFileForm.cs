/*
 * Picks a file and a transfer protocol to send. On OK the handler tries to open the named file for
 * reading; on failure it shows an ErrorForm and leaves the dialog open, and on success it stores
 * the stream in dataStream and closes with OK. The protocol and screen-update choices are exposed
 * through public controls for the caller to read.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace ClearTerminal
{
    /// <summary>
    /// Asks for the file to send and the transfer protocol. On OK the file is open in
    /// <see cref="dataStream"/>; the transfer that uses it closes it.
    /// </summary>
    public class SendFileForm : Form
    {
        /// <summary>
        /// The opened file. Null unless the dialog closed with OK.
        /// </summary>
        public FileStream dataStream;

        public SendFileForm()
        {
            InitializeComponent();
        }

        private void BrowseButton_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog f = new OpenFileDialog())
            {
                f.Filter = "All files (*.*)|*.*";
                f.Title = "Send File...";
                // The text is passed untrimmed, unlike the save-settings dialog.
                f.FileName = FileNameTextBox.Text;
                if (f.ShowDialog(this) == DialogResult.OK)
                {
                    FileNameTextBox.Text = f.FileName;
                }
            }
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            try
            {
                // FileMode.Open throws when the file is missing, and an empty name throws too;
                // every such exception lands in the catch below.
                dataStream = new FileStream(FileNameTextBox.Text, FileMode.Open, FileAccess.Read);
            }
            catch (Exception ex)
            {
                // The dialog stays open so that another file can be picked.
                using (ErrorForm f = new ErrorForm("Unable to open the file.", ex))
                {
                    f.SetIgnoreButtonText("Ok");
                    f.ShowDialog();
                }
                return;
            }
            // Reached only when the open succeeded, so an OK result always comes with a non-null
            // dataStream.
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.FileLabel = new System.Windows.Forms.Label();
            this.FileNameTextBox = new System.Windows.Forms.TextBox();
            this.BrowseButton = new System.Windows.Forms.Button();
            this.ProtocolGroupBox = new System.Windows.Forms.GroupBox();
            this.RawRadio = new System.Windows.Forms.RadioButton();
            this.XModemRadio = new System.Windows.Forms.RadioButton();
            this.XModem1KRadio = new System.Windows.Forms.RadioButton();
            this.DisableScreenCheckbox = new System.Windows.Forms.CheckBox();
            this.OKButton = new System.Windows.Forms.Button();
            this.CancelButton1 = new System.Windows.Forms.Button();
            this.ProtocolGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // FileLabel
            // 
            this.FileLabel.AutoSize = true;
            this.FileLabel.Location = new System.Drawing.Point(12, 15);
            this.FileLabel.Name = "FileLabel";
            this.FileLabel.Size = new System.Drawing.Size(26, 13);
            this.FileLabel.TabIndex = 0;
            this.FileLabel.Text = "&File:";
            // 
            // FileNameTextBox
            // 
            this.FileNameTextBox.Location = new System.Drawing.Point(48, 12);
            this.FileNameTextBox.Name = "FileNameTextBox";
            this.FileNameTextBox.Size = new System.Drawing.Size(268, 20);
            this.FileNameTextBox.TabIndex = 1;
            // 
            // BrowseButton
            // 
            this.BrowseButton.Location = new System.Drawing.Point(322, 10);
            this.BrowseButton.Name = "BrowseButton";
            this.BrowseButton.Size = new System.Drawing.Size(75, 23);
            this.BrowseButton.TabIndex = 2;
            this.BrowseButton.Text = "&Browse...";
            this.BrowseButton.UseVisualStyleBackColor = true;
            this.BrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // ProtocolGroupBox
            // 
            this.ProtocolGroupBox.Controls.Add(this.RawRadio);
            this.ProtocolGroupBox.Controls.Add(this.XModemRadio);
            this.ProtocolGroupBox.Controls.Add(this.XModem1KRadio);
            this.ProtocolGroupBox.Location = new System.Drawing.Point(15, 42);
            this.ProtocolGroupBox.Name = "ProtocolGroupBox";
            this.ProtocolGroupBox.Size = new System.Drawing.Size(382, 94);
            this.ProtocolGroupBox.TabIndex = 3;
            this.ProtocolGroupBox.TabStop = false;
            this.ProtocolGroupBox.Text = "Protocol";
            // 
            // RawRadio
            // 
            this.RawRadio.Checked = true;
            this.RawRadio.Location = new System.Drawing.Point(12, 18);
            this.RawRadio.Name = "RawRadio";
            this.RawRadio.Size = new System.Drawing.Size(360, 22);
            this.RawRadio.TabIndex = 0;
            this.RawRadio.TabStop = true;
            this.RawRadio.Text = "&Raw (no protocol)";
            this.RawRadio.UseVisualStyleBackColor = true;
            // 
            // XModemRadio
            // 
            this.XModemRadio.Location = new System.Drawing.Point(12, 42);
            this.XModemRadio.Name = "XModemRadio";
            this.XModemRadio.Size = new System.Drawing.Size(360, 22);
            this.XModemRadio.TabIndex = 1;
            this.XModemRadio.Text = "&XMODEM (128-byte blocks)";
            this.XModemRadio.UseVisualStyleBackColor = true;
            // 
            // XModem1KRadio
            // 
            this.XModem1KRadio.Location = new System.Drawing.Point(12, 66);
            this.XModem1KRadio.Name = "XModem1KRadio";
            this.XModem1KRadio.Size = new System.Drawing.Size(360, 22);
            this.XModem1KRadio.TabIndex = 2;
            this.XModem1KRadio.Text = "XMODEM-&1K (1024-byte blocks)";
            this.XModem1KRadio.UseVisualStyleBackColor = true;
            // 
            // DisableScreenCheckbox
            // 
            this.DisableScreenCheckbox.Location = new System.Drawing.Point(15, 144);
            this.DisableScreenCheckbox.Name = "DisableScreenCheckbox";
            this.DisableScreenCheckbox.Size = new System.Drawing.Size(382, 22);
            this.DisableScreenCheckbox.TabIndex = 4;
            this.DisableScreenCheckbox.Text = "&Disable screen updates during transfer";
            this.DisableScreenCheckbox.UseVisualStyleBackColor = true;
            // 
            // OKButton
            // 
            this.OKButton.Location = new System.Drawing.Point(241, 176);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 5;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // CancelButton1
            // 
            this.CancelButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton1.Location = new System.Drawing.Point(322, 176);
            this.CancelButton1.Name = "CancelButton1";
            this.CancelButton1.Size = new System.Drawing.Size(75, 23);
            this.CancelButton1.TabIndex = 6;
            this.CancelButton1.Text = "Cancel";
            this.CancelButton1.UseVisualStyleBackColor = true;
            // 
            // SendFileForm
            // 
            this.AcceptButton = this.OKButton;
            this.CancelButton = this.CancelButton1;
            this.ClientSize = new System.Drawing.Size(409, 211);
            this.Controls.Add(this.FileLabel);
            this.Controls.Add(this.FileNameTextBox);
            this.Controls.Add(this.BrowseButton);
            this.Controls.Add(this.ProtocolGroupBox);
            this.Controls.Add(this.DisableScreenCheckbox);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.CancelButton1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SendFileForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Send File";
            this.ProtocolGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label FileLabel;
        private System.Windows.Forms.TextBox FileNameTextBox;
        private System.Windows.Forms.Button BrowseButton;
        private System.Windows.Forms.GroupBox ProtocolGroupBox;
        /// <summary>
        /// Only the two XMODEM radios and the check box are public; Raw, the default, is the case
        /// where neither XMODEM radio is checked.
        /// </summary>
        private System.Windows.Forms.RadioButton RawRadio;
        public System.Windows.Forms.RadioButton XModemRadio;
        public System.Windows.Forms.RadioButton XModem1KRadio;
        public System.Windows.Forms.CheckBox DisableScreenCheckbox;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button CancelButton1;
    }
}
