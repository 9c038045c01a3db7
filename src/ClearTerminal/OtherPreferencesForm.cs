/*
 * Edits the terminal's line wrap, buffer size and minimum virtual size and the main form's
 * command-history limit in a modal dialog. The Load handler copies the current values into the
 * controls. OK parses every field, stopping at the first bad one, and then applies all the values
 * in a fixed order inside one try block. Only full success sets DialogResult and closes the
 * dialog. A parse or apply failure keeps it open for correction, and Cancel applies nothing.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace ClearTerminal
{
    /// <summary>
    /// Edits the view settings: line wrap, buffer lines, command-history size and the minimum
    /// virtual rows and columns. OK applies them to the terminal and the main form.
    /// </summary>
    public class OtherPreferencesForm : Form
    {
        private TerminalControl term;
        private MainForm main;

        public OtherPreferencesForm(TerminalControl term, MainForm main)
        {
            this.term = term;
            this.main = main;
            InitializeComponent();
        }

        /// <summary>
        /// This runs when the dialog is first shown, so the fields show the values current at that
        /// moment, not at construction.
        /// </summary>
        private void OtherPreferencesForm_Load(object sender, EventArgs e)
        {
            LineWrapCheckBox.Checked = term.LineWrap;
            BufferLinesTextBox.Text = term.MaxBufferLines.ToString(CultureInfo.InvariantCulture);
            HistorySizeTextBox.Text = main.maxCommandHistoryCount.ToString(CultureInfo.InvariantCulture);
            MinRowsTextBox.Text = term.MinDimensions.Height.ToString(CultureInfo.InvariantCulture);
            MinColsTextBox.Text = term.MinDimensions.Width.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses a whole number of zero or more from a text box; on failure tells the user which
        /// field is wrong, focuses it and returns false.
        /// </summary>
        private bool ParseField(TextBox box, string fieldName, out int value)
        {
            // Trim lets surrounding spaces pass, e.g. " 12 " gives 12; "-1" parses but fails the
            // value check, and "1.5" does not parse.
            if (int.TryParse(box.Text.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out value) && value >= 0)
            {
                return true;
            }
            MessageBox.Show(this, String.Format("'{0}' must be a whole number of zero or more.", fieldName),
                "Other Preferences", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            box.Focus();
            box.SelectAll();
            return false;
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            int bufferLines, historySize, minRows, minCols;
            // The || chain stops at the first invalid field, so only one warning shows; the
            // caption minus its colon names the field, e.g. "Buffer lines".
            if (!ParseField(BufferLinesTextBox, BufferLinesLabel.Text.TrimEnd(':'), out bufferLines)
                || !ParseField(HistorySizeTextBox, HistorySizeLabel.Text.TrimEnd(':'), out historySize)
                || !ParseField(MinRowsTextBox, MinRowsLabel.Text.TrimEnd(':'), out minRows)
                || !ParseField(MinColsTextBox, MinColsLabel.Text.TrimEnd(':'), out minCols))
            {
                return;
            }

            try
            {
                // The minimum rows come first: the buffer can't be smaller than the virtual rows
                // (the terminal raises a smaller buffer size to that).
                term.MinDimensions = new Size(minCols, minRows);
                // If a setter throws, the setters before it stay applied and the ones after it are
                // skipped.
                term.MaxBufferLines = bufferLines;
                term.LineWrap = LineWrapCheckBox.Checked;
                main.maxCommandHistoryCount = historySize;
                // Repaints the terminal so the new settings show at once.
                term.Invalidate();
            }
            catch (Exception ex)
            {
                // E.g. a buffer too large for memory, or too many rows for the font.
                Logger.sysLog.LogError("Unable to apply the preferences: " + ex.ToString());
                MessageBox.Show(this, "Unable to apply the preferences: " + ex.Message, "Other Preferences",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Returning without setting DialogResult keeps the dialog open.
                return;
            }

            // Setting DialogResult closes the modal dialog.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Adds one caption and number text box row.
        /// </summary>
        private void AddNumberRow(int y, Label label, string caption, TextBox box, string name)
        {
            // The label sits 3 pixels below its box; e.g. y = 44 puts the box at 44 and its label
            // at 47.
            label.Location = new Point(12, y + 3);
            label.Name = name + "Label";
            label.Size = new Size(220, 18);
            label.Text = caption;
            box.Location = new Point(240, y);
            box.Name = name + "TextBox";
            box.Size = new Size(100, 20);
            // The row's y doubles as its tab index, so the rows (44, 74, 104, 134) tab in
            // top-to-bottom order after the check box (0) and before OK (200) and Cancel (201).
            box.TabIndex = y;
            box.TextAlign = HorizontalAlignment.Right;
            Controls.Add(label);
            Controls.Add(box);
        }

        /// <summary>
        /// The labels and boxes are created before AddNumberRow uses them. AddNumberRow adds each
        /// row to Controls itself, so only the check box and the buttons are added here directly.
        /// </summary>
        private void InitializeComponent()
        {
            this.LineWrapCheckBox = new System.Windows.Forms.CheckBox();
            this.BufferLinesLabel = new System.Windows.Forms.Label();
            this.BufferLinesTextBox = new System.Windows.Forms.TextBox();
            this.HistorySizeLabel = new System.Windows.Forms.Label();
            this.HistorySizeTextBox = new System.Windows.Forms.TextBox();
            this.MinRowsLabel = new System.Windows.Forms.Label();
            this.MinRowsTextBox = new System.Windows.Forms.TextBox();
            this.MinColsLabel = new System.Windows.Forms.Label();
            this.MinColsTextBox = new System.Windows.Forms.TextBox();
            this.OKButton = new System.Windows.Forms.Button();
            this.CancelButton1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // LineWrapCheckBox
            // 
            this.LineWrapCheckBox.Location = new System.Drawing.Point(12, 12);
            this.LineWrapCheckBox.Name = "LineWrapCheckBox";
            this.LineWrapCheckBox.Size = new System.Drawing.Size(328, 22);
            this.LineWrapCheckBox.TabIndex = 0;
            this.LineWrapCheckBox.Text = "Wrap long lines";
            this.Controls.Add(this.LineWrapCheckBox);
            // 
            // Number rows
            // 
            AddNumberRow(44, this.BufferLinesLabel, "Buffer lines:", this.BufferLinesTextBox, "BufferLines");
            AddNumberRow(74, this.HistorySizeLabel, "Command history size:", this.HistorySizeTextBox, "HistorySize");
            AddNumberRow(104, this.MinRowsLabel, "Minimum virtual rows:", this.MinRowsTextBox, "MinRows");
            AddNumberRow(134, this.MinColsLabel, "Minimum virtual columns:", this.MinColsTextBox, "MinCols");
            // 
            // OKButton
            // 
            this.OKButton.Location = new System.Drawing.Point(158, 176);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(88, 24);
            this.OKButton.TabIndex = 200;
            this.OKButton.Text = "OK";
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // CancelButton1
            // 
            this.CancelButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton1.Location = new System.Drawing.Point(252, 176);
            this.CancelButton1.Name = "CancelButton1";
            this.CancelButton1.Size = new System.Drawing.Size(88, 24);
            this.CancelButton1.TabIndex = 201;
            this.CancelButton1.Text = "Cancel";
            // 
            // OtherPreferencesForm
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelButton1;
            this.ClientSize = new System.Drawing.Size(352, 212);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.CancelButton1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OtherPreferencesForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Other Preferences";
            this.Load += new System.EventHandler(this.OtherPreferencesForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox LineWrapCheckBox;
        private System.Windows.Forms.Label BufferLinesLabel;
        private System.Windows.Forms.TextBox BufferLinesTextBox;
        private System.Windows.Forms.Label HistorySizeLabel;
        private System.Windows.Forms.TextBox HistorySizeTextBox;
        private System.Windows.Forms.Label MinRowsLabel;
        private System.Windows.Forms.TextBox MinRowsTextBox;
        private System.Windows.Forms.Label MinColsLabel;
        private System.Windows.Forms.TextBox MinColsTextBox;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button CancelButton1;
    }
}
