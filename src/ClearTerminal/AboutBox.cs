/*
 * Shows a fixed-size About dialog with the product name, the version from BuildInfo's tag and
 * BuildInfo's build, commit, configuration, builder and OS facts joined one per line into a
 * read-only text box. OK is both the accept and the cancel button, so Enter and Escape both close
 * it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ClearTerminal
{
    /// <summary>
    /// Help → About: the product, its version and the build facts of BuildInfo.
    /// </summary>
    public class AboutBox : Form
    {
        private Label ProductLabel;
        private Label VersionLabel;
        private TextBox BuildInfoTextBox;
        private Button OKButton;

        public AboutBox()
        {
            // This must run first: the labels and text box are null until InitializeComponent
            // creates them.
            InitializeComponent();
            VersionLabel.Text = "Version " + BuildInfo.tag_name;
            BuildInfoTextBox.Text = string.Join(Environment.NewLine, new string[]
            {
                "Built: " + BuildInfo.build_date + " at " + BuildInfo.build_time,
                "Commit: " + BuildInfo.commit_SHA1,
                "Commit date: " + BuildInfo.commit_date,
                "Configuration: " + BuildInfo.configuration + " (" + BuildInfo.platform + ")",
                "Built by: " + BuildInfo.user_name + " on " + BuildInfo.machine_name,
                "Build OS: " + BuildInfo.OS_version
            });
        }

        private void InitializeComponent()
        {
            this.ProductLabel = new Label();
            this.VersionLabel = new Label();
            this.BuildInfoTextBox = new TextBox();
            this.OKButton = new Button();
            this.SuspendLayout();
            // 
            // ProductLabel
            // 
            this.ProductLabel.AutoSize = true;
            this.ProductLabel.Font = new Font("Microsoft Sans Serif", 15.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.ProductLabel.Location = new Point(12, 12);
            this.ProductLabel.Name = "ProductLabel";
            this.ProductLabel.TabIndex = 2;
            this.ProductLabel.Text = "ClearTerminal";
            // 
            // VersionLabel
            // 
            this.VersionLabel.AutoSize = true;
            this.VersionLabel.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.VersionLabel.Location = new Point(14, 44);
            this.VersionLabel.Name = "VersionLabel";
            this.VersionLabel.TabIndex = 3;
            // 
            // BuildInfoTextBox
            // 
            this.BuildInfoTextBox.BackColor = SystemColors.Window;
            this.BuildInfoTextBox.Location = new Point(12, 72);
            this.BuildInfoTextBox.Multiline = true;
            this.BuildInfoTextBox.Name = "BuildInfoTextBox";
            this.BuildInfoTextBox.ReadOnly = true;
            this.BuildInfoTextBox.Size = new Size(420, 96);
            this.BuildInfoTextBox.TabIndex = 1;
            this.BuildInfoTextBox.TabStop = false;
            this.BuildInfoTextBox.WordWrap = false;
            // 
            // OKButton
            // 
            this.OKButton.DialogResult = DialogResult.OK;
            this.OKButton.Location = new Point(357, 180);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new Size(75, 23);
            this.OKButton.TabIndex = 0;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            // 
            // AboutBox
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.OKButton;
            this.ClientSize = new Size(444, 215);
            this.Controls.Add(this.ProductLabel);
            this.Controls.Add(this.VersionLabel);
            this.Controls.Add(this.BuildInfoTextBox);
            this.Controls.Add(this.OKButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "About ClearTerminal";
            this.ActiveControl = this.OKButton;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
