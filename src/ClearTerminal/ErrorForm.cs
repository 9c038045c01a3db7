/*
 * Shows an error in a resizable modal dialog and writes it to a log as the dialog is built. The
 * three shorter constructors chain down to the four-argument one: they supply a default summary
 * and a null log, and turn the exception into its Message and ToString() text, or empty strings
 * when it is null. SetIgnoreButtonText can rename the single button after construction.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ClearTerminal
{
    /// <summary>
    /// Modal error dialog: a summary, the error message and the details (the exception's full
    /// text). The error is logged when the form is built; its one button only closes it.
    /// </summary>
    public class ErrorForm : Form
    {
        private PictureBox ErrorIcon;
        private Label SummaryLabel;
        private Label ErrorMessageLabel;
        private TextBox DetailsTextBox;
        private Button IgnoreButton;

        public ErrorForm(Exception error)
            : this("An unexpected error has occurred.", error)
        {
        }

        public ErrorForm(string message, Exception error)
            : this(message, error, null)
        {
        }

        public ErrorForm(string message, Exception error, Logger log)
            : this(message, error == null ? "" : error.Message, error == null ? "" : error.ToString(), log)
        {
        }

        /// <param name="summary">What failed, in the user's terms.</param>
        /// <param name="errorMessage">The error message, usually the exception's Message.</param>
        /// <param name="details">Further text for the details box, usually the exception's ToString().</param>
        /// <param name="log">The log to write the error to; null writes to the system log.</param>
        public ErrorForm(string summary, string errorMessage, string details, Logger log)
        {
            InitializeComponent();
            SummaryLabel.Text = summary;
            ErrorMessageLabel.Text = errorMessage;
            DetailsTextBox.Text = details;

            (log ?? Logger.sysLog).LogError(summary + Environment.NewLine + errorMessage + Environment.NewLine + details);
        }

        /// <summary>
        /// Sets the text of the button that closes the dialog, widening it to fit.
        /// </summary>
        public void SetIgnoreButtonText(string text)
        {
            IgnoreButton.Text = text;
            // The width is the measured text width plus 20 pixels of padding, never under 75; e.g.
            // a 30-pixel text gives 75 and a 70-pixel text gives 90.
            int width = Math.Max(75, TextRenderer.MeasureText(text, IgnoreButton.Font).Width + 20);
            // Keeping Right fixed makes the button grow to the left, so it stays against the right
            // edge it is anchored to.
            IgnoreButton.SetBounds(IgnoreButton.Right - width, IgnoreButton.Top, width, IgnoreButton.Height);
        }

        private void InitializeComponent()
        {
            this.ErrorIcon = new PictureBox();
            this.SummaryLabel = new Label();
            this.ErrorMessageLabel = new Label();
            this.DetailsTextBox = new TextBox();
            this.IgnoreButton = new Button();
            this.SuspendLayout();
            // 
            // ErrorIcon
            // 
            this.ErrorIcon.Image = SystemIcons.Error.ToBitmap();
            this.ErrorIcon.Location = new Point(12, 12);
            this.ErrorIcon.Name = "ErrorIcon";
            this.ErrorIcon.Size = new Size(32, 32);
            this.ErrorIcon.SizeMode = PictureBoxSizeMode.CenterImage;
            this.ErrorIcon.TabStop = false;
            // 
            // SummaryLabel
            // 
            this.SummaryLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.SummaryLabel.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.SummaryLabel.Location = new Point(56, 12);
            this.SummaryLabel.Name = "SummaryLabel";
            this.SummaryLabel.Size = new Size(416, 36);
            this.SummaryLabel.TabIndex = 0;
            this.SummaryLabel.UseMnemonic = false;
            // 
            // ErrorMessageLabel
            // 
            this.ErrorMessageLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.ErrorMessageLabel.Location = new Point(56, 52);
            this.ErrorMessageLabel.Name = "ErrorMessageLabel";
            this.ErrorMessageLabel.Size = new Size(416, 40);
            this.ErrorMessageLabel.TabIndex = 1;
            this.ErrorMessageLabel.UseMnemonic = false;
            // 
            // DetailsTextBox
            // 
            this.DetailsTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.DetailsTextBox.BackColor = SystemColors.Window;
            this.DetailsTextBox.Location = new Point(12, 96);
            this.DetailsTextBox.Multiline = true;
            this.DetailsTextBox.Name = "DetailsTextBox";
            this.DetailsTextBox.ReadOnly = true;
            this.DetailsTextBox.ScrollBars = ScrollBars.Both;
            this.DetailsTextBox.Size = new Size(460, 150);
            this.DetailsTextBox.TabIndex = 2;
            this.DetailsTextBox.WordWrap = false;
            // 
            // IgnoreButton
            // 
            this.IgnoreButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.IgnoreButton.DialogResult = DialogResult.Ignore;
            this.IgnoreButton.Location = new Point(397, 256);
            this.IgnoreButton.Name = "IgnoreButton";
            this.IgnoreButton.Size = new Size(75, 23);
            this.IgnoreButton.TabIndex = 3;
            this.IgnoreButton.Text = "&Ignore";
            this.IgnoreButton.UseVisualStyleBackColor = true;
            // 
            // ErrorForm
            // 
            this.AcceptButton = this.IgnoreButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.IgnoreButton;
            this.ClientSize = new Size(484, 291);
            this.Controls.Add(this.ErrorIcon);
            this.Controls.Add(this.SummaryLabel);
            this.Controls.Add(this.ErrorMessageLabel);
            this.Controls.Add(this.DetailsTextBox);
            this.Controls.Add(this.IgnoreButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(360, 240);
            this.Name = "ErrorForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "ClearTerminal Error";
            this.ActiveControl = this.IgnoreButton;
            this.ResumeLayout(false);
        }
    }
}
