/*
 * Collects a file name and a bitmask of settings groups for saving settings. On OK, each ticked
 * check box adds its SAVEMASK_* bit to the mask; all five start ticked. The click handler then
 * refuses an empty name or an empty mask, showing a warning and keeping the dialog open. Only when
 * both checks pass are filename and saveMask written and DialogResult set, so the caller should
 * read them only after an OK result. Browse just fills the text box through a save dialog that
 * appends .cts when no extension is given.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ClearTerminal
{
    /// <summary>
    /// Asks which groups of settings to save and the settings file (.cts) to save them to.
    /// </summary>
    public class SaveSettingsForm : Form
    {
        // The groups are the Settings.SAVE_* bits; "view settings" is SAVE_OTHERS.
        public const uint SAVEMASK_COMMAND_HISTORY = Settings.SAVE_HISTORY;
        public const uint SAVEMASK_CONNECTION_SETTINGS = Settings.SAVE_CONNECTION;
        public const uint SAVEMASK_FONTS = Settings.SAVE_FONT;
        public const uint SAVEMASK_COLORS = Settings.SAVE_COLORS;
        public const uint SAVEMASK_VIEW_SETTINGS = Settings.SAVE_OTHERS;

        /// <summary>
        /// The chosen file, set when the dialog closes with OK.
        /// </summary>
        public string filename;

        /// <summary>
        /// The chosen SAVEMASK_* groups, set when the dialog closes with OK.
        /// </summary>
        public uint saveMask;

        public SaveSettingsForm()
        {
            InitializeComponent();
        }

        private void BrowseButton_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog f = new SaveFileDialog())
            {
                f.AddExtension = true;
                f.DefaultExt = "cts";
                f.Filter = "ClearTerminal Settings|*.cts|All files|*.*";
                f.Title = "Save Settings to...";
                // Whitespace-only text counts as blank, so the save dialog then opens with no
                // preset name.
                if (FileNameTextBox.Text.Trim().Length > 0)
                {
                    f.FileName = FileNameTextBox.Text.Trim();
                }
                // A cancelled save dialog leaves the typed name as it was.
                if (f.ShowDialog(this) == DialogResult.OK)
                {
                    FileNameTextBox.Text = f.FileName;
                }
            }
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // For example, with only History and Fonts ticked the mask becomes SAVE_HISTORY |
            // SAVE_FONT; with nothing ticked it stays 0 and is refused below.
            uint mask = 0;
            if (HistoryCheckBox.Checked) mask |= SAVEMASK_COMMAND_HISTORY;
            if (ConnectionCheckBox.Checked) mask |= SAVEMASK_CONNECTION_SETTINGS;
            if (FontsCheckBox.Checked) mask |= SAVEMASK_FONTS;
            if (ColorsCheckBox.Checked) mask |= SAVEMASK_COLORS;
            if (ViewCheckBox.Checked) mask |= SAVEMASK_VIEW_SETTINGS;

            string name = FileNameTextBox.Text.Trim();
            // The name is checked first, so when both the name and the mask are empty only the
            // file-name warning appears, and focus moves to the box that needs filling.
            if (name.Length == 0)
            {
                MessageBox.Show(this, "Please enter the name of the file to save the settings to.", "Save Settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                FileNameTextBox.Focus();
                return;
            }
            if (mask == 0)
            {
                MessageBox.Show(this, "Please choose at least one group of settings to save.", "Save Settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // A rejected OK returns before this point, so earlier values of these fields stay in
            // place.
            filename = name;
            saveMask = mask;
            // Setting DialogResult closes the modal dialog.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// OK has no DialogResult of its own, so Enter (AcceptButton) and clicks both go through
        /// OKButton_Click's checks; Cancel and Escape close the dialog directly through
        /// CancelButton1's DialogResult.
        /// </summary>
        private void InitializeComponent()
        {
            this.SettingsGroupBox = new System.Windows.Forms.GroupBox();
            this.HistoryCheckBox = new System.Windows.Forms.CheckBox();
            this.ConnectionCheckBox = new System.Windows.Forms.CheckBox();
            this.FontsCheckBox = new System.Windows.Forms.CheckBox();
            this.ColorsCheckBox = new System.Windows.Forms.CheckBox();
            this.ViewCheckBox = new System.Windows.Forms.CheckBox();
            this.FileNameLabel = new System.Windows.Forms.Label();
            this.FileNameTextBox = new System.Windows.Forms.TextBox();
            this.BrowseButton = new System.Windows.Forms.Button();
            this.OKButton = new System.Windows.Forms.Button();
            this.CancelButton1 = new System.Windows.Forms.Button();
            this.SettingsGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // SettingsGroupBox
            // 
            this.SettingsGroupBox.Controls.Add(this.HistoryCheckBox);
            this.SettingsGroupBox.Controls.Add(this.ConnectionCheckBox);
            this.SettingsGroupBox.Controls.Add(this.FontsCheckBox);
            this.SettingsGroupBox.Controls.Add(this.ColorsCheckBox);
            this.SettingsGroupBox.Controls.Add(this.ViewCheckBox);
            this.SettingsGroupBox.Location = new System.Drawing.Point(12, 12);
            this.SettingsGroupBox.Name = "SettingsGroupBox";
            this.SettingsGroupBox.Size = new System.Drawing.Size(360, 145);
            this.SettingsGroupBox.TabIndex = 0;
            this.SettingsGroupBox.TabStop = false;
            this.SettingsGroupBox.Text = "Settings to save";
            // 
            // HistoryCheckBox
            // 
            this.HistoryCheckBox.Checked = true;
            this.HistoryCheckBox.Location = new System.Drawing.Point(15, 20);
            this.HistoryCheckBox.Name = "HistoryCheckBox";
            this.HistoryCheckBox.Size = new System.Drawing.Size(330, 22);
            this.HistoryCheckBox.TabIndex = 0;
            this.HistoryCheckBox.Text = "Command history";
            // 
            // ConnectionCheckBox
            // 
            this.ConnectionCheckBox.Checked = true;
            this.ConnectionCheckBox.Location = new System.Drawing.Point(15, 44);
            this.ConnectionCheckBox.Name = "ConnectionCheckBox";
            this.ConnectionCheckBox.Size = new System.Drawing.Size(330, 22);
            this.ConnectionCheckBox.TabIndex = 1;
            this.ConnectionCheckBox.Text = "Connection settings";
            // 
            // FontsCheckBox
            // 
            this.FontsCheckBox.Checked = true;
            this.FontsCheckBox.Location = new System.Drawing.Point(15, 68);
            this.FontsCheckBox.Name = "FontsCheckBox";
            this.FontsCheckBox.Size = new System.Drawing.Size(330, 22);
            this.FontsCheckBox.TabIndex = 2;
            this.FontsCheckBox.Text = "Fonts";
            // 
            // ColorsCheckBox
            // 
            this.ColorsCheckBox.Checked = true;
            this.ColorsCheckBox.Location = new System.Drawing.Point(15, 92);
            this.ColorsCheckBox.Name = "ColorsCheckBox";
            this.ColorsCheckBox.Size = new System.Drawing.Size(330, 22);
            this.ColorsCheckBox.TabIndex = 3;
            this.ColorsCheckBox.Text = "Colors";
            // 
            // ViewCheckBox
            // 
            this.ViewCheckBox.Checked = true;
            this.ViewCheckBox.Location = new System.Drawing.Point(15, 116);
            this.ViewCheckBox.Name = "ViewCheckBox";
            this.ViewCheckBox.Size = new System.Drawing.Size(330, 22);
            this.ViewCheckBox.TabIndex = 4;
            this.ViewCheckBox.Text = "View settings (display, line wrap, buffer, history size)";
            // 
            // FileNameLabel
            // 
            this.FileNameLabel.AutoSize = true;
            this.FileNameLabel.Location = new System.Drawing.Point(12, 170);
            this.FileNameLabel.Name = "FileNameLabel";
            this.FileNameLabel.TabIndex = 1;
            this.FileNameLabel.Text = "Save to file:";
            // 
            // FileNameTextBox
            // 
            this.FileNameTextBox.Location = new System.Drawing.Point(12, 188);
            this.FileNameTextBox.Name = "FileNameTextBox";
            this.FileNameTextBox.Size = new System.Drawing.Size(270, 20);
            this.FileNameTextBox.TabIndex = 2;
            // 
            // BrowseButton
            // 
            this.BrowseButton.Location = new System.Drawing.Point(292, 186);
            this.BrowseButton.Name = "BrowseButton";
            this.BrowseButton.Size = new System.Drawing.Size(80, 24);
            this.BrowseButton.TabIndex = 3;
            this.BrowseButton.Text = "Browse...";
            this.BrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // OKButton
            // 
            this.OKButton.Location = new System.Drawing.Point(206, 224);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(80, 24);
            this.OKButton.TabIndex = 4;
            this.OKButton.Text = "OK";
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // CancelButton1
            // 
            this.CancelButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton1.Location = new System.Drawing.Point(292, 224);
            this.CancelButton1.Name = "CancelButton1";
            this.CancelButton1.Size = new System.Drawing.Size(80, 24);
            this.CancelButton1.TabIndex = 5;
            this.CancelButton1.Text = "Cancel";
            // 
            // SaveSettingsForm
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelButton1;
            this.ClientSize = new System.Drawing.Size(384, 260);
            this.Controls.Add(this.SettingsGroupBox);
            this.Controls.Add(this.FileNameLabel);
            this.Controls.Add(this.FileNameTextBox);
            this.Controls.Add(this.BrowseButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.CancelButton1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SaveSettingsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Save Settings";
            this.SettingsGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.GroupBox SettingsGroupBox;
        private System.Windows.Forms.CheckBox HistoryCheckBox;
        private System.Windows.Forms.CheckBox ConnectionCheckBox;
        private System.Windows.Forms.CheckBox FontsCheckBox;
        private System.Windows.Forms.CheckBox ColorsCheckBox;
        private System.Windows.Forms.CheckBox ViewCheckBox;
        private System.Windows.Forms.Label FileNameLabel;
        private System.Windows.Forms.TextBox FileNameTextBox;
        private System.Windows.Forms.Button BrowseButton;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button CancelButton1;
    }
}
