namespace ClearTerminal
{
    partial class SendByteForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SendByteForm));
            this.radioButtonBinary = new System.Windows.Forms.RadioButton();
            this.radioButtonASCII = new System.Windows.Forms.RadioButton();
            this.ValLabel = new System.Windows.Forms.Label();
            this.DescLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // radioButtonBinary
            // 
            this.radioButtonBinary.AutoSize = true;
            this.radioButtonBinary.Location = new System.Drawing.Point(395, 45);
            this.radioButtonBinary.Name = "radioButtonBinary";
            this.radioButtonBinary.Size = new System.Drawing.Size(54, 17);
            this.radioButtonBinary.TabIndex = 1;
            this.radioButtonBinary.Text = "Binary";
            this.radioButtonBinary.UseVisualStyleBackColor = true;
            this.radioButtonBinary.CheckedChanged += new System.EventHandler(this.radioButtonBinary_CheckedChanged);
            // 
            // radioButtonASCII
            // 
            this.radioButtonASCII.AutoSize = true;
            this.radioButtonASCII.Checked = true;
            this.radioButtonASCII.Location = new System.Drawing.Point(455, 45);
            this.radioButtonASCII.Name = "radioButtonASCII";
            this.radioButtonASCII.Size = new System.Drawing.Size(52, 17);
            this.radioButtonASCII.TabIndex = 2;
            this.radioButtonASCII.TabStop = true;
            this.radioButtonASCII.Text = "ASCII";
            this.radioButtonASCII.UseVisualStyleBackColor = true;
            this.radioButtonASCII.CheckedChanged += new System.EventHandler(this.radioButtonASCII_CheckedChanged);
            // 
            // ValLabel
            // 
            this.ValLabel.AutoEllipsis = true;
            this.ValLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ValLabel.Location = new System.Drawing.Point(12, 2);
            this.ValLabel.Name = "ValLabel";
            this.ValLabel.Size = new System.Drawing.Size(495, 35);
            this.ValLabel.TabIndex = 3;
            // 
            // DescLabel
            // 
            this.DescLabel.AutoEllipsis = true;
            this.DescLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DescLabel.Location = new System.Drawing.Point(13, 37);
            this.DescLabel.Name = "DescLabel";
            this.DescLabel.Size = new System.Drawing.Size(376, 26);
            this.DescLabel.TabIndex = 4;
            // 
            // SendByteForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(519, 456);
            this.Controls.Add(this.DescLabel);
            this.Controls.Add(this.ValLabel);
            this.Controls.Add(this.radioButtonASCII);
            this.Controls.Add(this.radioButtonBinary);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "SendByteForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Send ASCII/Binary Bytes";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SendByteForm_FormClosed);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SendByteForm_MouseDown);
            this.MouseLeave += new System.EventHandler(this.SendByteForm_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.SendByteForm_MouseMove);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.RadioButton radioButtonBinary;
        private System.Windows.Forms.RadioButton radioButtonASCII;
        private System.Windows.Forms.Label ValLabel;
        private System.Windows.Forms.Label DescLabel;
    }
}
