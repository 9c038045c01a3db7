/*
 * Dialog form that edits the serial settings of a PelnotixSerialConnection's port and its break
 * length. When the form loads, it reads the current port values and selects the matching combo box
 * entries. Apply Changes does the reverse: it parses the selections into the port's enum types,
 * writes them onto connection.port and connection.breakLength, and closes with DialogResult.OK.
 * Cancel is the form's CancelButton and writes nothing. The order of the combo box items must
 * match the index mappings in both handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ClearTerminal
{
    internal class SerialConnectionOptions : Form
    {
        /// <summary>
        /// Shared with the caller: Load reads its settings and OK_Click writes them back, and the
        /// form never disposes it.
        /// </summary>
        private PelnotixSerialConnection connection;
        private IContainer components;
        private Label label6;
        private ComboBox FlowControlComboBox;
        private Label label5;
        private ComboBox ParityComboBox;
        private Label label4;
        private ComboBox StopBitsComboBox;
        private Label label3;
        private ComboBox DataBitsComboBox;
        private Label label2;
        private ComboBox BaudComboBox;
        private Label label1;
        private Button OK;
        private Button Cancel;
        private ComboBox BreakLength;

        public SerialConnectionOptions(PelnotixSerialConnection connection)
        {
            // Stored before InitializeComponent so that it is already set when the Load handler
            // runs, which happens later when the form is shown.
            this.connection = connection;

            InitializeComponent();
        }

        private void OK_Click(object sender, EventArgs e)
        {
            // Two layers of error handling: a bad break length or a rejected port setting shows a
            // message and keeps the dialog open, while anything else falls through to the outer
            // catch and its ErrorForm.
            try
            {
                int breakLength;
                try
                {
                    breakLength = int.Parse(BreakLength.Text);
                    // A zero or negative value is thrown into the same catch as a parse failure,
                    // so "0" and "abc" both show "Invalid break length".
                    if (breakLength <= 0) throw new Exception();
                }
                catch
                {
                    MessageBox.Show("Invalid break length");
                    return;
                }

                // Baud and data bits are cast from the displayed number, so the item "9600"
                // becomes enum value 9600. Stop bits and parity are cast from SelectedIndex, so
                // their item order must follow the enums' numeric order.
                JaltaRia.SerialPort.SerialBaudRate baud = (JaltaRia.SerialPort.SerialBaudRate)int.Parse(BaudComboBox.Text);
                JaltaRia.SerialPort.SerialDataWidth dataBits = (JaltaRia.SerialPort.SerialDataWidth)int.Parse(DataBitsComboBox.Text);
                JaltaRia.SerialPort.SerialStopBits stopBits = (JaltaRia.SerialPort.SerialStopBits)StopBitsComboBox.SelectedIndex;
                JaltaRia.SerialPort.SerialParityBits parity = (JaltaRia.SerialPort.SerialParityBits)ParityComboBox.SelectedIndex;

                JaltaRia.SerialPort.SerialSoftwareFlowControl softwareFlowControl = JaltaRia.SerialPort.SerialSoftwareFlowControl.sfNone;
                JaltaRia.SerialPort.SerialHardwareFlowControl hardwareFlowControl = JaltaRia.SerialPort.SerialHardwareFlowControl.hfNone;
                // Index 0 leaves both kinds of flow control at none, and index 3 enables both.
                switch (FlowControlComboBox.SelectedIndex)
                {
                    case 1: softwareFlowControl = JaltaRia.SerialPort.SerialSoftwareFlowControl.sfXONXOFF; break;
                    case 2: hardwareFlowControl = JaltaRia.SerialPort.SerialHardwareFlowControl.hfRTSCTS; break;
                    case 3:
                        softwareFlowControl = JaltaRia.SerialPort.SerialSoftwareFlowControl.sfXONXOFF;
                        hardwareFlowControl = JaltaRia.SerialPort.SerialHardwareFlowControl.hfRTSCTS;
                        break;
                }

                try
                {
                    // Assignments that succeed before a failing one are kept, because nothing here
                    // restores the earlier values.
                    connection.port.BaudRate = baud;
                    connection.port.DataWidth = dataBits;
                    connection.port.StopBits = stopBits;
                    connection.port.ParityBits = parity;
                    connection.port.SoftwareFlowControl = softwareFlowControl;
                    connection.port.HardwareFlowControl = hardwareFlowControl;
                    // Set only after every port property has been accepted.
                    connection.breakLength = breakLength;
                    DialogResult = DialogResult.OK;
                    Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Unable to Apply Settings", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
            catch (Exception ex)
            {
                // Reached, for example, when a combo box has no selection, its Text is empty and
                // int.Parse throws. The ignore button of ErrorForm is relabelled OK.
                using (ErrorForm form = new ErrorForm(ex))
                {
                    form.SetIgnoreButtonText("OK");
                    form.ShowDialog(this);
                }
            }
        }

        private void SerialConnectionOptions_Load(object sender, EventArgs e)
        {
            // BreakLength is an editable combo box, so any typed integer is accepted and not only
            // the listed values.
            BreakLength.Text = connection.breakLength.ToString();

            int baud = (int)connection.port.BaudRate;
            // A rate that is not listed leaves the selection unchanged. For example, 9600 maps to
            // index 7, whose item is "9600".
            switch (baud)
            {
                case 110: BaudComboBox.SelectedIndex = 0; break;
                case 300: BaudComboBox.SelectedIndex = 1; break;
                case 600: BaudComboBox.SelectedIndex = 2; break;
                case 1200: BaudComboBox.SelectedIndex = 3; break;
                case 1800: BaudComboBox.SelectedIndex = 4; break;
                case 2400: BaudComboBox.SelectedIndex = 5; break;
                case 4800: BaudComboBox.SelectedIndex = 6; break;
                case 9600: BaudComboBox.SelectedIndex = 7; break;
                case 14400: BaudComboBox.SelectedIndex = 8; break;
                case 19200: BaudComboBox.SelectedIndex = 9; break;
                case 38400: BaudComboBox.SelectedIndex = 10; break;
                case 57600: BaudComboBox.SelectedIndex = 11; break;
                case 115200: BaudComboBox.SelectedIndex = 12; break;
                case 128000: BaudComboBox.SelectedIndex = 13; break;
                case 230400: BaudComboBox.SelectedIndex = 14; break;
                case 256000: BaudComboBox.SelectedIndex = 15; break;
                case 460800: BaudComboBox.SelectedIndex = 16; break;
                case 921600: BaudComboBox.SelectedIndex = 17; break;
            }
            
            switch ((int)connection.port.DataWidth)
            {
                case 5: DataBitsComboBox.SelectedIndex = 0; break;
                case 6: DataBitsComboBox.SelectedIndex = 1; break;
                case 7: DataBitsComboBox.SelectedIndex = 2; break;
                case 8: DataBitsComboBox.SelectedIndex = 3; break;
            }
            
            // Uses the enum value directly as the index, which is the inverse of the cast in
            // OK_Click.
            StopBitsComboBox.SelectedIndex = (int)connection.port.StopBits;
            ParityComboBox.SelectedIndex = (int)connection.port.ParityBits;
   
            // Decodes the two flow control flags into the four entries, which is the inverse of
            // the switch in OK_Click.
            if (connection.port.SoftwareFlowControl == JaltaRia.SerialPort.SerialSoftwareFlowControl.sfXONXOFF)
            {
                if (connection.port.HardwareFlowControl == JaltaRia.SerialPort.SerialHardwareFlowControl.hfRTSCTS)
                    FlowControlComboBox.SelectedIndex = 3;
                else
                    FlowControlComboBox.SelectedIndex = 1;
            }
            else
            {
                if (connection.port.HardwareFlowControl == JaltaRia.SerialPort.SerialHardwareFlowControl.hfRTSCTS)
                    FlowControlComboBox.SelectedIndex = 2;
                else
                    FlowControlComboBox.SelectedIndex = 0;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout for the dialog. The Items lists here define the indexes that both handlers depend
        /// on.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SerialConnectionOptions));
            label6 = new Label();
            FlowControlComboBox = new ComboBox();
            label5 = new Label();
            ParityComboBox = new ComboBox();
            label4 = new Label();
            StopBitsComboBox = new ComboBox();
            label3 = new Label();
            DataBitsComboBox = new ComboBox();
            label2 = new Label();
            BaudComboBox = new ComboBox();
            label1 = new Label();
            OK = new Button();
            Cancel = new Button();
            BreakLength = new ComboBox();
            SuspendLayout();

            label6.AutoSize = true;
            label6.Location = new Point(237, 42);
            label6.Name = "label6";
            label6.Size = new Size(67, 13);
            label6.TabIndex = 22;
            label6.Text = "Flow control:";

            FlowControlComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            FlowControlComboBox.FormattingEnabled = true;
            FlowControlComboBox.Items.AddRange(new object[] {
                "None",
                "Xon/Xoff",
                "RTS/CTS",
                "RTS/CTS + Xon/Xoff"});
            FlowControlComboBox.Location = new Point(307, 39);
            FlowControlComboBox.Name = "FlowControlComboBox";
            FlowControlComboBox.Size = new Size(130, 21);
            FlowControlComboBox.TabIndex = 18;

            label5.AutoSize = true;
            label5.Location = new Point(268, 15);
            label5.Name = "label5";
            label5.Size = new Size(36, 13);
            label5.TabIndex = 21;
            label5.Text = "Parity:";

            ParityComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            ParityComboBox.FormattingEnabled = true;
            ParityComboBox.Items.AddRange(new object[] {
                "None",
                "Odd",
                "Even",
                "Mark",
                "Space"});
            ParityComboBox.Location = new Point(307, 12);
            ParityComboBox.Name = "ParityComboBox";
            ParityComboBox.Size = new Size(130, 21);
            ParityComboBox.TabIndex = 16;

            label4.AutoSize = true;
            label4.Location = new Point(18, 69);
            label4.Name = "label4";
            label4.Size = new Size(51, 13);
            label4.TabIndex = 20;
            label4.Text = "Stop bits:";

            StopBitsComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            StopBitsComboBox.FormattingEnabled = true;
            StopBitsComboBox.Items.AddRange(new object[] {
                "1",
                "1.5",
                "2"});
            StopBitsComboBox.Location = new Point(72, 66);
            StopBitsComboBox.Name = "StopBitsComboBox";
            StopBitsComboBox.Size = new Size(130, 21);
            StopBitsComboBox.TabIndex = 15;

            label3.AutoSize = true;
            label3.Location = new Point(17, 42);
            label3.Name = "label3";
            label3.Size = new Size(52, 13);
            label3.TabIndex = 19;
            label3.Text = "Data bits:";

            DataBitsComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            DataBitsComboBox.FormattingEnabled = true;
            DataBitsComboBox.Items.AddRange(new object[] {
                "5",
                "6",
                "7",
                "8"});
            DataBitsComboBox.Location = new Point(72, 39);
            DataBitsComboBox.Name = "DataBitsComboBox";
            DataBitsComboBox.Size = new Size(130, 21);
            DataBitsComboBox.TabIndex = 14;

            label2.AutoSize = true;
            label2.Location = new Point(13, 15);
            label2.Name = "label2";
            label2.Size = new Size(56, 13);
            label2.TabIndex = 17;
            label2.Text = "Baud rate:";

            BaudComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            BaudComboBox.FormattingEnabled = true;
            BaudComboBox.Items.AddRange(new object[] {
                "110",
                "300",
                "600",
                "1200",
                "1800",
                "2400",
                "4800",
                "9600",
                "14400",
                "19200",
                "38400",
                "57600",
                "115200",
                "128000",
                "230400",
                "256000",
                "460800",
                "921600"});
            BaudComboBox.Location = new Point(72, 12);
            BaudComboBox.Name = "BaudComboBox";
            BaudComboBox.Size = new Size(130, 21);
            BaudComboBox.TabIndex = 13;

            label1.AutoSize = true;
            label1.Location = new Point(211, 69);
            label1.Name = "label1";
            label1.Size = new Size(92, 13);
            label1.TabIndex = 23;
            label1.Text = "Break length (ms):";

            OK.Location = new Point(21, 110);
            OK.Name = "OK";
            OK.Size = new Size(181, 46);
            OK.TabIndex = 25;
            OK.Text = "&Apply Changes";
            OK.UseVisualStyleBackColor = true;
            OK.Click += new EventHandler(OK_Click);

            Cancel.DialogResult = DialogResult.Cancel;
            Cancel.Location = new Point(256, 110);
            Cancel.Name = "Cancel";
            Cancel.Size = new Size(181, 46);
            Cancel.TabIndex = 26;
            Cancel.Text = "&Cancel";
            Cancel.UseVisualStyleBackColor = true;

            BreakLength.FormattingEnabled = true;
            BreakLength.Items.AddRange(new object[] {
                "10",
                "25",
                "50",
                "100",
                "250",
                "1000",
                "2500",
                "5000"});
            BreakLength.Location = new Point(307, 66);
            BreakLength.Name = "BreakLength";
            BreakLength.Size = new Size(130, 21);
            BreakLength.TabIndex = 28;
            BreakLength.Text = "100";

            AcceptButton = OK;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = Cancel;
            ClientSize = new Size(452, 180);
            Controls.Add(BreakLength);
            Controls.Add(Cancel);
            Controls.Add(OK);
            Controls.Add(label1);
            Controls.Add(label6);
            Controls.Add(FlowControlComboBox);
            Controls.Add(label5);
            Controls.Add(ParityComboBox);
            Controls.Add(label4);
            Controls.Add(StopBitsComboBox);
            Controls.Add(label3);
            Controls.Add(DataBitsComboBox);
            Controls.Add(label2);
            Controls.Add(BaudComboBox);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SerialConnectionOptions";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Serial Port Options";
            Load += new EventHandler(SerialConnectionOptions_Load);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
