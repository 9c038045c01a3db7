using System;
using System.Drawing;
using System.Windows.Forms;

namespace ClearTerminal
{
    /// <summary>
    /// Lets the user pick the terminal font and its five colours. The caller fills the public
    /// fields before ShowDialog and reads them back after OK.
    /// </summary>
    public class TerminalStyleForm : Form
    {
        public Font terminalFont;
        public Color fgColor = MainForm.DEFAULT_FG_COLOR;
        public Color bgColor = MainForm.DEFAULT_BG_COLOR;
        public Color commandColor = MainForm.DEFAULT_COMMAND_COLOR;
        public Color selectionFGColor = MainForm.DEFAULT_SELECTION_FG_COLOR;
        public Color selectionBGColor = MainForm.DEFAULT_SELECTION_BG_COLOR;

        public TerminalStyleForm()
        {
            InitializeComponent();
            // Falls back to a 10pt generic monospace font when MainForm.DEFAULT_FONT is null.
            terminalFont = MainForm.DEFAULT_FONT ?? new Font(FontFamily.GenericMonospace, 10F);
        }

        /// <summary>
        /// Shows the current font and colours in the labels, swatches and preview.
        /// </summary>
        private void RefreshPreview()
        {
            // The style appears only when it is not Regular, e.g. "Name, 10pt" or "Name, 10pt,
            // Bold".
            FontNameLabel.Text = String.Format("{0}, {1}pt{2}", terminalFont.Name, terminalFont.SizeInPoints,
                terminalFont.Style == FontStyle.Regular ? "" : ", " + terminalFont.Style.ToString());
            FGColorPanel.BackColor = fgColor;
            BGColorPanel.BackColor = bgColor;
            CommandColorPanel.BackColor = commandColor;
            SelectionFGColorPanel.BackColor = selectionFGColor;
            SelectionBGColorPanel.BackColor = selectionBGColor;
            PreviewPanel.BackColor = bgColor;
            // The preview is painted from the fields, so it must be invalidated to redraw with new
            // values.
            PreviewPanel.Invalidate();
        }

        private void TerminalStyleForm_Load(object sender, EventArgs e)
        {
            // Runs on Load, not in the constructor, so the preview shows the values the caller set
            // after construction.
            RefreshPreview();
        }

        private void PreviewPanel_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(bgColor);
            // Lines are stacked one font height apart; a Height of 15 puts them at y = 4, 19 and
            // 34.
            int lineHeight = terminalFont.Height;
            // MeasureText below is given the same flags, so the selection fill matches the drawn
            // text. NoPrefix draws '&' literally instead of as a mnemonic.
            TextFormatFlags flags = TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix;

            TextRenderer.DrawText(g, "Received data: OK", terminalFont, new Point(4, 4), fgColor, flags);
            TextRenderer.DrawText(g, "AT+COMMAND", terminalFont, new Point(4, 4 + lineHeight), commandColor, flags);
            // The selected text sits on its own background, as in the terminal.
            string selected = "Selected text";
            // The unbounded proposed size keeps the text on one line, so the fill is one line
            // high.
            Size size = TextRenderer.MeasureText(g, selected, terminalFont, new Size(int.MaxValue, int.MaxValue), flags);
            using (SolidBrush brush = new SolidBrush(selectionBGColor))
            {
                // The background is filled before the selected text is drawn over it; in the other
                // order the fill would hide the text.
                g.FillRectangle(brush, 4, 4 + 2 * lineHeight, size.Width, size.Height);
            }
            TextRenderer.DrawText(g, selected, terminalFont, new Point(4, 4 + 2 * lineHeight), selectionFGColor, flags);
        }

        private void FontButton_Click(object sender, EventArgs e)
        {
            using (FontDialog f = new FontDialog())
            {
                // The terminal only accepts fixed-pitch fonts. Mono's filter drops some of them
                // (e.g. DejaVu Sans Mono), so there the full list is shown.
                f.FixedPitchOnly = (Type.GetType("Mono.Runtime") == null);
                f.Font = terminalFont;
                try
                {
                    if (f.ShowDialog(this) != DialogResult.OK)
                    {
                        // Cancel leaves terminalFont unchanged.
                        return;
                    }
                }
                catch (ArgumentException ex)
                {
                    // Windows refuses fonts that are not TrueType.
                    MessageBox.Show(this, ex.Message, "Font", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                terminalFont = f.Font;
            }
            RefreshPreview();
        }

        /// <summary>
        /// Opens a colour dialog on the given colour; returns the chosen one, or the same on Cancel.
        /// </summary>
        private Color PickColor(Color current)
        {
            using (ColorDialog f = new ColorDialog())
            {
                f.Color = current;
                f.FullOpen = true;
                if (f.ShowDialog(this) == DialogResult.OK)
                {
                    current = f.Color;
                }
            }
            return current;
        }

        private void FGColorButton_Click(object sender, EventArgs e)
        {
            fgColor = PickColor(fgColor);
            RefreshPreview();
        }

        private void BGColorButton_Click(object sender, EventArgs e)
        {
            bgColor = PickColor(bgColor);
            RefreshPreview();
        }

        private void CommandColorButton_Click(object sender, EventArgs e)
        {
            commandColor = PickColor(commandColor);
            RefreshPreview();
        }

        private void SelectionFGColorButton_Click(object sender, EventArgs e)
        {
            selectionFGColor = PickColor(selectionFGColor);
            RefreshPreview();
        }

        private void SelectionBGColorButton_Click(object sender, EventArgs e)
        {
            selectionBGColor = PickColor(selectionBGColor);
            RefreshPreview();
        }

        /// <summary>
        /// Adds one row: a caption, a colour swatch and a button that changes the colour.
        /// </summary>
        private void AddColorRow(int y, string caption, string name, Panel swatch, Button button, EventHandler click)
        {
            Label label = new Label();
            // The offsets centre each row on the 24px button: label y+4 to y+22, swatch y+2 to
            // y+22.
            label.Location = new Point(12, y + 4);
            label.Name = name + "Label";
            label.Size = new Size(190, 18);
            label.Text = caption;
            swatch.BorderStyle = BorderStyle.FixedSingle;
            swatch.Location = new Point(210, y + 2);
            swatch.Name = name + "Panel";
            swatch.Size = new Size(90, 20);
            button.Location = new Point(310, y);
            button.Name = name + "Button";
            button.Size = new Size(98, 24);
            // TabIndex follows y (48 to 168), so tab order runs down the rows, after FontButton
            // (0) and before OK (300).
            button.TabIndex = y;
            button.Text = "Change...";
            button.Click += click;
            Controls.Add(label);
            Controls.Add(swatch);
            Controls.Add(button);
        }

        private void InitializeComponent()
        {
            this.FontCaptionLabel = new System.Windows.Forms.Label();
            this.FontNameLabel = new System.Windows.Forms.Label();
            this.FontButton = new System.Windows.Forms.Button();
            this.FGColorPanel = new System.Windows.Forms.Panel();
            this.FGColorButton = new System.Windows.Forms.Button();
            this.BGColorPanel = new System.Windows.Forms.Panel();
            this.BGColorButton = new System.Windows.Forms.Button();
            this.CommandColorPanel = new System.Windows.Forms.Panel();
            this.CommandColorButton = new System.Windows.Forms.Button();
            this.SelectionFGColorPanel = new System.Windows.Forms.Panel();
            this.SelectionFGColorButton = new System.Windows.Forms.Button();
            this.SelectionBGColorPanel = new System.Windows.Forms.Panel();
            this.SelectionBGColorButton = new System.Windows.Forms.Button();
            this.PreviewLabel = new System.Windows.Forms.Label();
            this.PreviewPanel = new System.Windows.Forms.Panel();
            this.OKButton = new System.Windows.Forms.Button();
            this.CancelButton1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // FontCaptionLabel
            // 
            this.FontCaptionLabel.Location = new System.Drawing.Point(12, 16);
            this.FontCaptionLabel.Name = "FontCaptionLabel";
            this.FontCaptionLabel.Size = new System.Drawing.Size(50, 18);
            this.FontCaptionLabel.Text = "Font:";
            // 
            // FontNameLabel
            // 
            this.FontNameLabel.AutoEllipsis = true;
            this.FontNameLabel.Location = new System.Drawing.Point(62, 16);
            this.FontNameLabel.Name = "FontNameLabel";
            this.FontNameLabel.Size = new System.Drawing.Size(240, 18);
            // 
            // FontButton
            // 
            this.FontButton.Location = new System.Drawing.Point(310, 12);
            this.FontButton.Name = "FontButton";
            this.FontButton.Size = new System.Drawing.Size(98, 24);
            this.FontButton.TabIndex = 0;
            this.FontButton.Text = "Font...";
            this.FontButton.Click += new System.EventHandler(this.FontButton_Click);
            this.Controls.Add(this.FontCaptionLabel);
            this.Controls.Add(this.FontNameLabel);
            this.Controls.Add(this.FontButton);
            // 
            // Colour rows
            // 
            AddColorRow(48, "Text color:", "FGColor", this.FGColorPanel, this.FGColorButton, this.FGColorButton_Click);
            AddColorRow(78, "Background color:", "BGColor", this.BGColorPanel, this.BGColorButton, this.BGColorButton_Click);
            AddColorRow(108, "Command color:", "CommandColor", this.CommandColorPanel, this.CommandColorButton, this.CommandColorButton_Click);
            AddColorRow(138, "Selected text color:", "SelectionFGColor", this.SelectionFGColorPanel, this.SelectionFGColorButton, this.SelectionFGColorButton_Click);
            AddColorRow(168, "Selection background color:", "SelectionBGColor", this.SelectionBGColorPanel, this.SelectionBGColorButton, this.SelectionBGColorButton_Click);
            // 
            // PreviewLabel
            // 
            this.PreviewLabel.Location = new System.Drawing.Point(12, 204);
            this.PreviewLabel.Name = "PreviewLabel";
            this.PreviewLabel.Size = new System.Drawing.Size(100, 18);
            this.PreviewLabel.Text = "Preview:";
            // 
            // PreviewPanel
            // 
            this.PreviewPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PreviewPanel.Location = new System.Drawing.Point(12, 224);
            this.PreviewPanel.Name = "PreviewPanel";
            this.PreviewPanel.Size = new System.Drawing.Size(396, 90);
            this.PreviewPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.PreviewPanel_Paint);
            // 
            // OKButton
            // 
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Location = new System.Drawing.Point(226, 326);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(88, 24);
            this.OKButton.TabIndex = 300;
            this.OKButton.Text = "OK";
            // 
            // CancelButton1
            // 
            this.CancelButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton1.Location = new System.Drawing.Point(320, 326);
            this.CancelButton1.Name = "CancelButton1";
            this.CancelButton1.Size = new System.Drawing.Size(88, 24);
            this.CancelButton1.TabIndex = 301;
            this.CancelButton1.Text = "Cancel";
            // 
            // TerminalStyleForm
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelButton1;
            this.ClientSize = new System.Drawing.Size(420, 362);
            this.Controls.Add(this.PreviewLabel);
            this.Controls.Add(this.PreviewPanel);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.CancelButton1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TerminalStyleForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Colors and Fonts";
            this.Load += new System.EventHandler(this.TerminalStyleForm_Load);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label FontCaptionLabel;
        private System.Windows.Forms.Label FontNameLabel;
        private System.Windows.Forms.Button FontButton;
        private System.Windows.Forms.Panel FGColorPanel;
        private System.Windows.Forms.Button FGColorButton;
        private System.Windows.Forms.Panel BGColorPanel;
        private System.Windows.Forms.Button BGColorButton;
        private System.Windows.Forms.Panel CommandColorPanel;
        private System.Windows.Forms.Button CommandColorButton;
        private System.Windows.Forms.Panel SelectionFGColorPanel;
        private System.Windows.Forms.Button SelectionFGColorButton;
        private System.Windows.Forms.Panel SelectionBGColorPanel;
        private System.Windows.Forms.Button SelectionBGColorButton;
        private System.Windows.Forms.Label PreviewLabel;
        private System.Windows.Forms.Panel PreviewPanel;
        private System.Windows.Forms.Button OKButton;
        /// <summary>
        /// Named CancelButton1 because Form already has a CancelButton property, which
        /// InitializeComponent points at this button.
        /// </summary>
        private System.Windows.Forms.Button CancelButton1;
    }
}
