/*
 * Asks a question in a fixed modal dialog and sets the public Result flag when Yes is clicked; the
 * caller reads it after ShowDialog returns.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ClearTerminal
{
    /// <summary>
    /// Modal Yes/No question. Result is true only when the user answers Yes; No, Escape and
    /// closing the window all leave it false.
    /// </summary>
    public class ConfirmationForm : Form
    {
        public bool Result;

        private PictureBox QuestionIcon;
        private Label QuestionLabel;
        private Button YesButton;
        private Button NoButton;

        public ConfirmationForm(string question)
        {
            InitializeComponent();
            // The label has UseMnemonic off, so an ampersand in the question shows as typed.
            QuestionLabel.Text = question;
        }

        private void YesButton_Click(object sender, EventArgs e)
        {
            Result = true;
        }

        private void InitializeComponent()
        {
            this.QuestionIcon = new PictureBox();
            this.QuestionLabel = new Label();
            this.YesButton = new Button();
            this.NoButton = new Button();
            this.SuspendLayout();
            // 
            // QuestionIcon
            // 
            this.QuestionIcon.Image = SystemIcons.Question.ToBitmap();
            this.QuestionIcon.Location = new Point(12, 12);
            this.QuestionIcon.Name = "QuestionIcon";
            this.QuestionIcon.Size = new Size(32, 32);
            this.QuestionIcon.SizeMode = PictureBoxSizeMode.CenterImage;
            this.QuestionIcon.TabStop = false;
            // 
            // QuestionLabel
            // 
            this.QuestionLabel.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.QuestionLabel.Location = new Point(56, 12);
            this.QuestionLabel.Name = "QuestionLabel";
            this.QuestionLabel.Size = new Size(276, 48);
            this.QuestionLabel.TabIndex = 2;
            this.QuestionLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.QuestionLabel.UseMnemonic = false;
            // 
            // YesButton
            // 
            this.YesButton.DialogResult = DialogResult.Yes;
            this.YesButton.Location = new Point(176, 72);
            this.YesButton.Name = "YesButton";
            this.YesButton.Size = new Size(75, 23);
            this.YesButton.TabIndex = 0;
            this.YesButton.Text = "&Yes";
            this.YesButton.UseVisualStyleBackColor = true;
            this.YesButton.Click += new EventHandler(this.YesButton_Click);
            // 
            // NoButton
            // 
            this.NoButton.DialogResult = DialogResult.No;
            this.NoButton.Location = new Point(257, 72);
            this.NoButton.Name = "NoButton";
            this.NoButton.Size = new Size(75, 23);
            this.NoButton.TabIndex = 1;
            this.NoButton.Text = "&No";
            this.NoButton.UseVisualStyleBackColor = true;
            // 
            // ConfirmationForm
            // 
            this.AcceptButton = this.YesButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.NoButton;
            this.ClientSize = new Size(344, 107);
            this.Controls.Add(this.QuestionIcon);
            this.Controls.Add(this.QuestionLabel);
            this.Controls.Add(this.YesButton);
            this.Controls.Add(this.NoButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfirmationForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "ClearTerminal";
            this.ResumeLayout(false);
        }
    }
}
