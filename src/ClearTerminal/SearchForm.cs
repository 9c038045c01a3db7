/*
 * Gathers the text to find, the case mode and the direction, and turns the control states into
 * TerminalControl.SearchInfo values through three properties. Find stays disabled until the box
 * holds text. Find and Cancel close the dialog through their DialogResult values alone, with no
 * click handlers. Because the instance is reused, selecting the text happens on every change of
 * visibility, not once at load.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ClearTerminal
{
    /// <summary>
    /// Edit → Find: the text to look for, whether case matters and the direction. The caller
    /// shows the same instance again after a miss, so the choices are kept between showings.
    /// </summary>
    public class SearchForm : Form
    {
        private Label SearchLabel;
        private TextBox SearchTextBox;
        private CheckBox MatchCaseCheckBox;
        private GroupBox DirectionGroupBox;
        private RadioButton ForwardRadio;
        private RadioButton BackwardRadio;
        private RadioButton FromBeginningRadio;
        private RadioButton FromEndRadio;
        private Button FindButton;
        private Button CancelButton1;

        public SearchForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The text to find. Setting it before ShowDialog fills the box.
        /// </summary>
        public string SearchStr
        {
            get { return SearchTextBox.Text; }
            // Assigning here raises TextChanged, so a non-empty preset also enables Find.
            set { SearchTextBox.Text = value; }
        }

        public TerminalControl.SearchInfo.SearchType SearchType
        {
            get
            {
                // An unticked box, the initial state, gives IgnoreCase.
                return MatchCaseCheckBox.Checked ? TerminalControl.SearchInfo.SearchType.CaseSensitive
                                                 : TerminalControl.SearchInfo.SearchType.IgnoreCase;
            }
        }

        public TerminalControl.SearchInfo.SearchDirection SearchDirection
        {
            get
            {
                // The four radios share one group box, so at most one is checked; Forward is
                // returned when none of the other three is, matching its initial Checked state.
                if (BackwardRadio.Checked)
                    return TerminalControl.SearchInfo.SearchDirection.Backward;
                if (FromBeginningRadio.Checked)
                    return TerminalControl.SearchInfo.SearchDirection.ForwardFromBeginning;
                if (FromEndRadio.Checked)
                    return TerminalControl.SearchInfo.SearchDirection.BackwardFromEnd;
                return TerminalControl.SearchInfo.SearchDirection.Forward;
            }
        }

        /// <summary>
        /// Each showing starts with the whole search text selected, ready to be typed over.
        /// </summary>
        private void SearchForm_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                SearchTextBox.Focus();
                SearchTextBox.SelectAll();
            }
        }

        private void SearchTextBox_TextChanged(object sender, EventArgs e)
        {
            // An empty string never matches, so Find waits for some text.
            FindButton.Enabled = SearchTextBox.Text.Length > 0;
        }

        /// <summary>
        /// Find carries DialogResult.OK, which is what closes the dialog when it is clicked.
        /// </summary>
        private void InitializeComponent()
        {
            this.SearchLabel = new Label();
            this.SearchTextBox = new TextBox();
            this.MatchCaseCheckBox = new CheckBox();
            this.DirectionGroupBox = new GroupBox();
            this.ForwardRadio = new RadioButton();
            this.BackwardRadio = new RadioButton();
            this.FromBeginningRadio = new RadioButton();
            this.FromEndRadio = new RadioButton();
            this.FindButton = new Button();
            this.CancelButton1 = new Button();
            this.DirectionGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // SearchLabel
            // 
            this.SearchLabel.AutoSize = true;
            this.SearchLabel.Location = new Point(12, 15);
            this.SearchLabel.Name = "SearchLabel";
            this.SearchLabel.TabIndex = 0;
            this.SearchLabel.Text = "Fi&nd what:";
            // 
            // SearchTextBox
            // 
            this.SearchTextBox.Location = new Point(80, 12);
            this.SearchTextBox.Name = "SearchTextBox";
            this.SearchTextBox.Size = new Size(224, 20);
            this.SearchTextBox.TabIndex = 1;
            this.SearchTextBox.TextChanged += new EventHandler(this.SearchTextBox_TextChanged);
            // 
            // MatchCaseCheckBox
            // 
            this.MatchCaseCheckBox.AutoSize = true;
            this.MatchCaseCheckBox.Location = new Point(15, 44);
            this.MatchCaseCheckBox.Name = "MatchCaseCheckBox";
            this.MatchCaseCheckBox.TabIndex = 2;
            this.MatchCaseCheckBox.Text = "Match &case";
            this.MatchCaseCheckBox.UseVisualStyleBackColor = true;
            // 
            // DirectionGroupBox
            // 
            this.DirectionGroupBox.Controls.Add(this.ForwardRadio);
            this.DirectionGroupBox.Controls.Add(this.BackwardRadio);
            this.DirectionGroupBox.Controls.Add(this.FromBeginningRadio);
            this.DirectionGroupBox.Controls.Add(this.FromEndRadio);
            this.DirectionGroupBox.Location = new Point(12, 70);
            this.DirectionGroupBox.Name = "DirectionGroupBox";
            this.DirectionGroupBox.Size = new Size(292, 72);
            this.DirectionGroupBox.TabIndex = 3;
            this.DirectionGroupBox.TabStop = false;
            this.DirectionGroupBox.Text = "Direction";
            // 
            // ForwardRadio
            // 
            this.ForwardRadio.AutoSize = true;
            this.ForwardRadio.Checked = true;
            this.ForwardRadio.Location = new Point(12, 20);
            this.ForwardRadio.Name = "ForwardRadio";
            this.ForwardRadio.TabIndex = 0;
            this.ForwardRadio.TabStop = true;
            this.ForwardRadio.Text = "&Forward";
            this.ForwardRadio.UseVisualStyleBackColor = true;
            // 
            // BackwardRadio
            // 
            this.BackwardRadio.AutoSize = true;
            this.BackwardRadio.Location = new Point(12, 44);
            this.BackwardRadio.Name = "BackwardRadio";
            this.BackwardRadio.TabIndex = 1;
            this.BackwardRadio.Text = "&Backward";
            this.BackwardRadio.UseVisualStyleBackColor = true;
            // 
            // FromBeginningRadio
            // 
            this.FromBeginningRadio.AutoSize = true;
            this.FromBeginningRadio.Location = new Point(140, 20);
            this.FromBeginningRadio.Name = "FromBeginningRadio";
            this.FromBeginningRadio.TabIndex = 2;
            this.FromBeginningRadio.Text = "From the be&ginning";
            this.FromBeginningRadio.UseVisualStyleBackColor = true;
            // 
            // FromEndRadio
            // 
            this.FromEndRadio.AutoSize = true;
            this.FromEndRadio.Location = new Point(140, 44);
            this.FromEndRadio.Name = "FromEndRadio";
            this.FromEndRadio.TabIndex = 3;
            this.FromEndRadio.Text = "From the &end";
            this.FromEndRadio.UseVisualStyleBackColor = true;
            // 
            // FindButton
            // 
            this.FindButton.DialogResult = DialogResult.OK;
            this.FindButton.Enabled = false;
            this.FindButton.Location = new Point(148, 154);
            this.FindButton.Name = "FindButton";
            this.FindButton.Size = new Size(75, 23);
            this.FindButton.TabIndex = 4;
            this.FindButton.Text = "Find";
            this.FindButton.UseVisualStyleBackColor = true;
            // 
            // CancelButton1
            // 
            this.CancelButton1.DialogResult = DialogResult.Cancel;
            this.CancelButton1.Location = new Point(229, 154);
            this.CancelButton1.Name = "CancelButton1";
            this.CancelButton1.Size = new Size(75, 23);
            this.CancelButton1.TabIndex = 5;
            this.CancelButton1.Text = "Cancel";
            this.CancelButton1.UseVisualStyleBackColor = true;
            // 
            // SearchForm
            // 
            this.AcceptButton = this.FindButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.CancelButton1;
            this.ClientSize = new Size(316, 189);
            this.Controls.Add(this.SearchLabel);
            this.Controls.Add(this.SearchTextBox);
            this.Controls.Add(this.MatchCaseCheckBox);
            this.Controls.Add(this.DirectionGroupBox);
            this.Controls.Add(this.FindButton);
            this.Controls.Add(this.CancelButton1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SearchForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Find";
            this.VisibleChanged += new EventHandler(this.SearchForm_VisibleChanged);
            this.DirectionGroupBox.ResumeLayout(false);
            this.DirectionGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
