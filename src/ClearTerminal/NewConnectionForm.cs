/*
 * Lets the user pick a serial port and its line settings, then opens a PelnotixSerialConnection
 * with them. The constructor fills the port list from the system's port names and selects the
 * defaults. OK turns the selections into SerialPort enum values and tries to connect. Only on
 * success does it store the connection and set DialogResult, which closes the dialog; a failed
 * connect shows an ErrorForm and leaves the dialog open. NewList and NewLabel build the fixed
 * drop-down lists and their captions.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using JaltaRia;

namespace ClearTerminal
{
    /// <summary>
    /// Connection → New Connection: picks a serial port and its settings and opens it. On OK the
    /// opened connection is in <see cref="connection"/>; it stays null on Cancel.
    /// </summary>
    public class NewConnectionForm : Form
    {
        /// <summary>The connection opened by OK, or null.</summary>
        public BaseConnection connection;

        private Label PortLabel;
        private ComboBox PortComboBox;
        private Label BaudLabel;
        private ComboBox BaudComboBox;
        private Label DataBitsLabel;
        private ComboBox DataBitsComboBox;
        private Label StopBitsLabel;
        private ComboBox StopBitsComboBox;
        private Label ParityLabel;
        private ComboBox ParityComboBox;
        private Label FlowControlLabel;
        private ComboBox FlowControlComboBox;
        private Button OKButton;
        private Button CancelButton1;

        public NewConnectionForm()
        {
            InitializeComponent();

            // The port box is editable, so a device not listed (e.g. a pty link) can be typed.
            PortComboBox.Items.AddRange(System.IO.Ports.SerialPort.GetPortNames());
            // With no ports listed the box stays empty and a name must be typed; setting index 0
            // on an empty list would throw.
            if (PortComboBox.Items.Count > 0)
                PortComboBox.SelectedIndex = 0;
            // SelectedItem matches against the item strings added in InitializeComponent, so these
            // values must be spelled exactly as listed there.
            BaudComboBox.SelectedItem = "115200";
            DataBitsComboBox.SelectedItem = "8";
            ParityComboBox.SelectedIndex = 0;
            StopBitsComboBox.SelectedIndex = 0;
            FlowControlComboBox.SelectedIndex = 0;
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // Baud and data bits are the displayed numbers; the other lists go by position, in
            // the order of the enums (as in SerialConnectionOptions).
            SerialPort.SerialSoftwareFlowControl sw = SerialPort.SerialSoftwareFlowControl.sfNone;
            SerialPort.SerialHardwareFlowControl hw = SerialPort.SerialHardwareFlowControl.hfNone;
            // The flow-control index works as two bits: 0 none, 1 XON/XOFF, 2 RTS/CTS, 3 both;
            // e.g. index 3 passes this test and the one below, so both sw and hw are set.
            if (FlowControlComboBox.SelectedIndex == 1 || FlowControlComboBox.SelectedIndex == 3)
                sw = SerialPort.SerialSoftwareFlowControl.sfXONXOFF;
            if (FlowControlComboBox.SelectedIndex >= 2)
                hw = SerialPort.SerialHardwareFlowControl.hfRTSCTS;

            PelnotixSerialConnection newConnection = new PelnotixSerialConnection(
                PortComboBox.Text.Trim(),
                (SerialPort.SerialBaudRate)int.Parse(BaudComboBox.Text),
                (SerialPort.SerialDataWidth)int.Parse(DataBitsComboBox.Text),
                (SerialPort.SerialStopBits)StopBitsComboBox.SelectedIndex,
                (SerialPort.SerialParityBits)ParityComboBox.SelectedIndex,
                hw,
                sw);
            try
            {
                newConnection.Connect();
            }
            catch (Exception ex)
            {
                // The dialog stays open so the settings can be fixed or the dialog cancelled.
                using (ErrorForm form = new ErrorForm("Unable to open the connection.", ex))
                {
                    form.SetIgnoreButtonText("Ok");
                    form.ShowDialog(this);
                }
                // Mono does not give the keyboard back to this dialog when the error closes.
                PortComboBox.Focus();
                return;
            }

            connection = newConnection;
            // The OK button has no DialogResult of its own, which is what lets the failure path
            // above return without closing the dialog.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Builds a 130-pixel drop-down list that accepts only its own items, so once one is
        /// selected, Text and SelectedIndex always name one of them.
        /// </summary>
        private static ComboBox NewList(string name, Point location, int tabIndex, params object[] items)
        {
            ComboBox box = new ComboBox();
            box.DropDownStyle = ComboBoxStyle.DropDownList;
            box.FormattingEnabled = true;
            box.Items.AddRange(items);
            box.Location = location;
            box.Name = name;
            box.Size = new Size(130, 21);
            box.TabIndex = tabIndex;
            return box;
        }

        private static Label NewLabel(string name, string text, Point location)
        {
            Label label = new Label();
            label.AutoSize = true;
            label.Location = location;
            label.Name = name;
            label.Text = text;
            return label;
        }

        /// <summary>
        /// PortComboBox alone keeps the default editable style, unlike the lists made by NewList,
        /// so a port name can be typed.
        /// </summary>
        private void InitializeComponent()
        {
            PortLabel = NewLabel("PortLabel", "Port:", new Point(12, 15));
            PortComboBox = new ComboBox();
            BaudLabel = NewLabel("BaudLabel", "Baud rate:", new Point(12, 42));
            BaudComboBox = NewList("BaudComboBox", new Point(80, 39), 1,
                "110", "300", "600", "1200", "1800", "2400", "4800", "9600", "14400", "19200",
                "38400", "57600", "115200", "128000", "230400", "256000", "460800", "921600");
            DataBitsLabel = NewLabel("DataBitsLabel", "Data bits:", new Point(12, 69));
            DataBitsComboBox = NewList("DataBitsComboBox", new Point(80, 66), 2, "5", "6", "7", "8");
            StopBitsLabel = NewLabel("StopBitsLabel", "Stop bits:", new Point(12, 96));
            StopBitsComboBox = NewList("StopBitsComboBox", new Point(80, 93), 3, "1", "1.5", "2");
            ParityLabel = NewLabel("ParityLabel", "Parity:", new Point(230, 42));
            ParityComboBox = NewList("ParityComboBox", new Point(310, 39), 4, "None", "Odd", "Even", "Mark", "Space");
            FlowControlLabel = NewLabel("FlowControlLabel", "Flow control:", new Point(230, 69));
            FlowControlComboBox = NewList("FlowControlComboBox", new Point(310, 66), 5,
                "None", "Xon/Xoff", "RTS/CTS", "RTS/CTS + Xon/Xoff");
            OKButton = new Button();
            CancelButton1 = new Button();
            SuspendLayout();

            PortComboBox.FormattingEnabled = true;
            PortComboBox.Location = new Point(80, 12);
            PortComboBox.Name = "PortComboBox";
            PortComboBox.Size = new Size(360, 21);
            PortComboBox.TabIndex = 0;

            OKButton.Location = new Point(230, 130);
            OKButton.Name = "OKButton";
            OKButton.Size = new Size(100, 28);
            OKButton.TabIndex = 6;
            OKButton.Text = "&OK";
            OKButton.UseVisualStyleBackColor = true;
            OKButton.Click += new EventHandler(OKButton_Click);

            CancelButton1.DialogResult = DialogResult.Cancel;
            CancelButton1.Location = new Point(340, 130);
            CancelButton1.Name = "CancelButton1";
            CancelButton1.Size = new Size(100, 28);
            CancelButton1.TabIndex = 7;
            CancelButton1.Text = "&Cancel";
            CancelButton1.UseVisualStyleBackColor = true;

            AcceptButton = OKButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = CancelButton1;
            ClientSize = new Size(452, 170);
            Controls.AddRange(new Control[] {
                PortLabel, PortComboBox, BaudLabel, BaudComboBox, DataBitsLabel, DataBitsComboBox,
                StopBitsLabel, StopBitsComboBox, ParityLabel, ParityComboBox, FlowControlLabel,
                FlowControlComboBox, OKButton, CancelButton1 });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "NewConnectionForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "New Connection";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
