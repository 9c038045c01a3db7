/*
 * Shows a 16-by-16 grid image of byte values in either an ASCII or a binary rendering, chosen by
 * the two radio buttons, and sends one byte to the main form when a cell is clicked. Mouse
 * movement maps the cursor to a value with posToByteVal. SelectNewByte then updates both labels
 * and invalidates the old and new enlarged areas, and OnPaint draws the whole grid followed by an
 * enlarged copy of the hovered cell. The hovered value is kept in selectedVal, where -1 means
 * nothing is hovered, and every drawing and label step reads it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ClearTerminal
{
    public partial class SendByteForm : Form
    {
        /// <summary>
        /// Keeps the main form so that clicks can hand bytes to its txBytes; InitializeComponent
        /// wires the mouse and radio button handlers.
        /// </summary>
        public SendByteForm(MainForm main)
        {
            myMainForm = main;

            InitializeComponent();
        }
        private struct DescStruct
        {
            public byte val;
            public string desc;
        };

        /// <summary>
        /// Pixel pitch of one cell in the grid image; posToByteVal, GetScaledRect and OnPaint all
        /// assume the image is laid out on this pitch.
        /// </summary>
        const int WIDTH = 30;
        const int HEIGHT = 22;
        MainForm myMainForm;
        /// <summary>
        /// Hovered byte value from 0 to 255, or -1 when the cursor is outside the grid or has left
        /// the form.
        /// </summary>
        int selectedVal = -1;
        /// <summary>
        /// Enlargement factor for the hovered cell; at 2, a 31 by 23 pixel cell is drawn at 62 by
        /// 46.
        /// </summary>
        double scale = 2;
        Color selectedColor = Color.FromArgb(128, Color.DeepSkyBlue);
        /// <summary>
        /// Top-left corner of the grid on the form; mouse coordinates are shifted by it before they
        /// are divided into rows and columns.
        /// </summary>
        Point imagePos = new Point(20, 80);
        Image SelectedImage = Properties.Resources.ASCII;
        /// <summary>
        /// Indexed by byte value for values 0 to 31 and gives the letter shown after "Ctrl-" in the
        /// value label, so byte 13 is shown as Ctrl-M.
        /// </summary>
        char[] ctrlCodes = new char[] { '@', 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 
                                          'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z', '[', '\\', ']', '^', '_' };
        /// <summary>
        /// Looked up by a linear search in SelectNewByte; values with no entry leave the
        /// description label empty.
        /// </summary>
        readonly DescStruct[] descriptions = new DescStruct[]
        {
            new DescStruct{ val = 0, desc = "NULL"},
            new DescStruct{ val = 1, desc = "Start of Heading"},
            new DescStruct{ val = 2, desc = "Start of Text"},
            new DescStruct{ val = 3, desc = "End of Text"},
            new DescStruct{ val = 4, desc = "End of Transmission"},
            new DescStruct{ val = 5, desc = "Enquiry"},
            new DescStruct{ val = 6, desc = "Acknowledge"},
            new DescStruct{ val = 7, desc = "Bell"},
            new DescStruct{ val = 8, desc = "Backspace"},
            new DescStruct{ val = 9, desc = "Horizontal Tab"},
            new DescStruct{ val = 10, desc = "Linefeed (NewLine)"},
            new DescStruct{ val = 11, desc = "Vertical Tab"},
            new DescStruct{ val = 12, desc = "Form Feed (NewPage)"},
            new DescStruct{ val = 13, desc = "Carriage Return"},
            new DescStruct{ val = 14, desc = "Shift Out"},
            new DescStruct{ val = 15, desc = "Shift In"},
            new DescStruct{ val = 16, desc = "Data Link Escape"},
            new DescStruct{ val = 17, desc = "Device Control 1"},
            new DescStruct{ val = 18, desc = "Device Control 2"},
            new DescStruct{ val = 19, desc = "Device Control 3"},
            new DescStruct{ val = 20, desc = "Device Control 4"},
            new DescStruct{ val = 21, desc = "Negative Acknowledge"},
            new DescStruct{ val = 22, desc = "Synchronous Idle"},
            new DescStruct{ val = 23, desc = "End of Transmission Block"},
            new DescStruct{ val = 24, desc = "Cancel"},
            new DescStruct{ val = 25, desc = "End of Medium"},
            new DescStruct{ val = 26, desc = "Substitute"},
            new DescStruct{ val = 27, desc = "Escape"},
            new DescStruct{ val = 28, desc = "File Separator"},
            new DescStruct{ val = 29, desc = "Group Separator"},
            new DescStruct{ val = 30, desc = "Record Separator"},
            new DescStruct{ val = 31, desc = "Unit Separator"},
            new DescStruct{ val = 32, desc = "Space"},
        };

        private void SendByteForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            Program.mainForm.UnregisterModelessForm(this);
        }
        /// <summary>
        /// Swaps the grid image and invalidates the whole form so that OnPaint redraws every cell
        /// in the new rendering.
        /// </summary>
        private void radioButtonBinary_CheckedChanged(object sender, EventArgs e)
        {
            SelectedImage = Properties.Resources.binary;
            Invalidate();
        }
        private void radioButtonASCII_CheckedChanged(object sender, EventArgs e)
        {
            SelectedImage = Properties.Resources.ASCII;
            Invalidate();
        }
        /// <summary>
        /// Returns -1 outside the grid, otherwise 16 times the row plus the column. For a mouse at
        /// (80, 125) the offsets are 60 and 45, which gives column 2, row 2 and value 34.
        /// </summary>
        int posToByteVal(int x, int y)
        {
            y -= imagePos.Y;
            x -= imagePos.X;
            // Checked before dividing because integer division truncates toward zero, so offsets
            // from -21 to -1 would otherwise fall into row or column 0.
            if (y < 0 || x < 0) return -1;
            int row = y / HEIGHT;
            int col = x / WIDTH;
            if (row > 15 || col > 15) return -1;
            return 16 * row + col;
        }
        /// <summary>
        /// Builds an enlarged cell rectangle centered on a value's cell, in form coordinates. For
        /// value 34 the center is (75, 55) and the size at scale 2 is 62 by 46, so the corner is
        /// (44, 32) in the image and (64, 112) on the form.
        /// </summary>
        Rectangle GetScaledRect(int val)
        {
            // Center of the selected char in the image.
            int selX = (val % 16) * WIDTH + 15;
            int selY = (val / 16) * HEIGHT + 11;

            // Now scale that rect around its center.
            int width = (int)(scale * 31);
            int height = (int)(scale * 23);
            int x = selX - width / 2;
            int y = selY - height / 2;

            // The same rectangle is used for drawing and for invalidation, so each repaint area
            // covers the enlarged cell.
            return new Rectangle(x + imagePos.X, y + imagePos.Y, width, height);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Render characters.
            Rectangle source;
            // Area in the image that has the selected char.
            source = new Rectangle((selectedVal % 16) * WIDTH, (selectedVal / 16) * HEIGHT, 31, 23);

            // Draw the ASCII/Bin characters.
            e.Graphics.DrawImage(SelectedImage, imagePos);

            // The grid has already been drawn, so the enlarged cell lands on top of it; the source
            // rectangle is only used when a value is hovered.
            if (selectedVal != -1)
            {
                // Draw the enlarged character in place.
                Rectangle scaledRect = GetScaledRect(selectedVal);
                // Stretches the 31 by 23 source cell into the scaled rectangle, which extends over
                // the neighboring cells.
                e.Graphics.DrawImage(SelectedImage, scaledRect, source, GraphicsUnit.Pixel);
            }
        }
        /// <summary>
        /// Updates the hover state, the repaint areas and both labels for a new value, or clears
        /// the labels when given -1.
        /// </summary>
        void SelectNewByte(int val)
        {
            bool found = false;

            // Tell OS to redraw area around old selected char.
            if (selectedVal != -1)
            {
                // Computed from the old value before selectedVal is overwritten; without it the
                // previous enlargement would stay on screen.
                Invalidate(GetScaledRect(selectedVal));
            }

            selectedVal = val;

            if (selectedVal == -1)
            {
                ValLabel.Text = "";
                DescLabel.Text = "";
                return;
            }

            Invalidate(GetScaledRect(val));

            // The octal part is built from three 3-bit groups, so value 34 gives "Hex 0x22, Dec:
            // 34, Oct: 042".
            ValLabel.Text = string.Format("Hex 0x{0:X2}, Dec: {1}, Oct: {2}{3}{4}", val, val, (val >> 6) & 7, (val >> 3) & 7, val & 7);

            if (val < ctrlCodes.Length)
            {
                ValLabel.Text += ", Ctrl-" + ctrlCodes[val];
            }

            for (int i = 0; i < descriptions.Length; i++)
            {
                if (val == descriptions[i].val)
                {
                    DescLabel.Text = descriptions[i].desc;
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                DescLabel.Text = "";
            }
        }
        /// <summary>
        /// Acts only when the hovered value changes, so moving within one cell causes no repaint
        /// and no label update.
        /// </summary>
        private void SendByteForm_MouseMove(object sender, MouseEventArgs e)
        {
            int hover = posToByteVal(e.X, e.Y);
            if (hover != selectedVal) SelectNewByte(hover);
        }
        /// <summary>
        /// Clears the selection so that no enlarged cell is left behind after the cursor leaves.
        /// </summary>
        private void SendByteForm_MouseLeave(object sender, EventArgs e)
        {
            SelectNewByte(-1);
        }
        /// <summary>
        /// A click outside the grid sends nothing; a click inside sends one byte, the value of the
        /// cell under the cursor, whatever the hover state is.
        /// </summary>
        private void SendByteForm_MouseDown(object sender, MouseEventArgs e)
        {
            int hover = posToByteVal(e.X, e.Y);
            if (hover != -1)
            {
                myMainForm.txBytes(new byte[]{ (byte)hover });
            }
        }
    }
}
