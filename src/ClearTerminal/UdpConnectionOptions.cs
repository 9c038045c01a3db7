/*
 * Modal dialog that edits a UDP connection's remote destination, flush triggers and debug flag.
 * The caller fills the public fields before showing it, and the Load handler copies them into the
 * controls. Where the packet length is not positive it shows a 512-byte default, and where the
 * timer is off (negative flushTime) it shows 1000 ms. OK_Click checks each entry and stops with an
 * error box at the first bad one. It then applies the destination to the connection, and only
 * after that succeeds does it store the debug flag and close with DialogResult.OK, so the caller
 * reads the fields afterwards.
 */
using System; using System.Drawing; using System.Windows.Forms;namespace ClearTerminal {
public class UdpConnectionOptions : Form {
public UdpConnectionOptions(UDPConnection myConn) {this.myConn = myConn;InitializeComponent();}
public int remotePort;
public int flushTime, flushLen;
public string remoteHostName;
public bool debug;
private UDPConnection myConn;
private void UDPConnectionOptions_Load(object sender, EventArgs e) {
UdpRemotePort.Text = remotePort.ToString();
UdpRemoteServer.Text = remoteHostName.ToString();
UdpDebugCheckBox.Checked = debug;

if (flushLen > 0) UdpPacketSizeText.Text = flushLen.ToString();
else UdpPacketSizeText.Text = "512";
if (flushTime >= 0) {
UdpEnableTimer.Checked = true;
UdpTimerText.Text = flushTime.ToString();
} else {
UdpEnableTimer.Checked = false;
UdpTimerText.Text = "1000";
}
// Called directly so the enabled state of the timer labels and text box matches the checkbox set
// above; the handler ignores its arguments.
UdpEnableTimer_CheckedChanged(null, null);
}
private void OK_Click(object sender, EventArgs e) {
remoteHostName = UdpRemoteServer.Text.Trim();
// An empty host name skips port parsing entirely, so remotePort keeps whatever value it held
// before.
if (remoteHostName.Length > 0) {
try {remotePort = Int32.Parse(UdpRemotePort.Text);if (remotePort <= 0 || remotePort > 65535) throw new Exception();}
catch {MessageBox.Show("Invalid remote port specified.", "Invalid Remote Port", MessageBoxButtons.OK, MessageBoxIcon.Error);return;}
}
if (UdpEnableTimer.Checked) {
try {flushTime = Int32.Parse(UdpTimerText.Text);if (flushTime < 0) throw new Exception();}
catch {MessageBox.Show("Invalid flush time. The time must be greater than zero.", "Invalid Flush Time", MessageBoxButtons.OK, MessageBoxIcon.Error);return;}
} else {
// -1 marks time-based triggering as off, matching the negative test in the Load handler.
flushTime = -1;
}
// The length must lie in 1..UDPConnection.MAX_PACKET_LEN; for example, 0 or any value above the
// limit is rejected.
try {flushLen = Int32.Parse(UdpPacketSizeText.Text);if (flushLen <= 0 || flushLen > UDPConnection.MAX_PACKET_LEN) throw new Exception();}
catch {MessageBox.Show("Invalid packet flush length. The length must be greater than zero and less than or equal to " + UDPConnection.MAX_PACKET_LEN, "Invalid Packet Flush Length", MessageBoxButtons.OK, MessageBoxIcon.Error);return;}
try {
myConn.SetNewTxDestination(remotePort, remoteHostName);
} catch (Exception ex) {
MessageBox.Show("Unable to modify the connection: " + ex.Message, "Modifications Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
return;
}
debug = UdpDebugCheckBox.Checked;
DialogResult = DialogResult.OK;
Close();
}
private void UdpEnableTimer_CheckedChanged(object sender, EventArgs e) {
UdpPacketTimeLabel1.Enabled = UdpEnableTimer.Checked;
UdpPacketTimeLabel2.Enabled = UdpEnableTimer.Checked;
UdpTimerText.Enabled = UdpEnableTimer.Checked;
}
protected override void Dispose(bool disposing) {if (disposing && components != null) components.Dispose();base.Dispose(disposing);}
private System.ComponentModel.IContainer components;
private void InitializeComponent() {
System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UdpConnectionOptions));
groupBox5 = new GroupBox();
UdpRemoteServer = new TextBox();
label18 = new Label();
label17 = new Label();
UdpRemotePort = new TextBox();
Cancel = new Button();
OK = new Button();
groupBox7 = new GroupBox();
UdpDebugCheckBox = new CheckBox();
groupBox6 = new GroupBox();
UdpPacketLengthLabel1 = new Label();
UdpPacketSizeText = new TextBox();
UdpPacketTimeLabel2 = new Label();
UdpPacketTimeLabel1 = new Label();
UdpEnableTimer = new CheckBox();
UdpTimerText = new TextBox();
label21 = new Label();
groupBox5.SuspendLayout();
groupBox7.SuspendLayout();
groupBox6.SuspendLayout();
SuspendLayout();
// 
// groupBox5
// 
groupBox5.Controls.Add(label21);
groupBox5.Controls.Add(groupBox7);
groupBox5.Controls.Add(groupBox6);
groupBox5.Controls.Add(UdpRemoteServer);
groupBox5.Controls.Add(label18);
groupBox5.Controls.Add(label17);
groupBox5.Controls.Add(UdpRemotePort);
groupBox5.Controls.Add(Cancel);
groupBox5.Controls.Add(OK);
groupBox5.Location = new Point(12, 12);
groupBox5.Name = "groupBox5";
groupBox5.Size = new Size(435, 323);
groupBox5.TabIndex = 0;
groupBox5.TabStop = false;
// 
// UdpRemoteServer
// 
UdpRemoteServer.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
UdpRemoteServer.Location = new Point(117, 32);
UdpRemoteServer.Name = "UdpRemoteServer";
UdpRemoteServer.Size = new Size(214, 20);
UdpRemoteServer.TabIndex = 18;
UdpRemoteServer.Text = "localhost";
// 
// label18
// 
label18.AutoSize = true;
label18.Location = new Point(114, 16);
label18.Name = "label18";
label18.Size = new Size(162, 13);
label18.TabIndex = 19;
label18.Text = "Remote Host Name (Name or IP)";
// 
// label17
// 
label17.AutoSize = true;
label17.Location = new Point(22, 16);
label17.Name = "label17";
label17.Size = new Size(66, 13);
label17.TabIndex = 17;
label17.Text = "Remote Port";
// 
// UdpRemotePort
// 
UdpRemotePort.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
UdpRemotePort.Location = new Point(25, 32);
UdpRemotePort.Name = "UdpRemotePort";
UdpRemotePort.Size = new Size(69, 20);
UdpRemotePort.TabIndex = 16;
UdpRemotePort.Text = "1710";
// 
// Cancel
// 
Cancel.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
Cancel.DialogResult = DialogResult.Cancel;
Cancel.Location = new Point(237, 266);
Cancel.Name = "Cancel";
Cancel.Size = new Size(181, 39);
Cancel.TabIndex = 3;
Cancel.Text = "&Cancel";
Cancel.UseVisualStyleBackColor = true;
// 
// OK
// 
OK.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
OK.Location = new Point(19, 266);
OK.Name = "OK";
OK.Size = new Size(181, 39);
OK.TabIndex = 2;
OK.Text = "&Apply Changes to UDP Connection";
OK.UseVisualStyleBackColor = true;
OK.Click += new EventHandler(OK_Click);
// 
// groupBox7
// 
groupBox7.Controls.Add(UdpDebugCheckBox);
groupBox7.Location = new Point(19, 202);
groupBox7.Name = "groupBox7";
groupBox7.Size = new Size(399, 47);
groupBox7.TabIndex = 21;
groupBox7.TabStop = false;
groupBox7.Text = "Other Options";
// 
// UdpDebugCheckBox
// 
UdpDebugCheckBox.AutoSize = true;
UdpDebugCheckBox.Location = new Point(9, 19);
UdpDebugCheckBox.Name = "UdpDebugCheckBox";
UdpDebugCheckBox.Size = new Size(289, 17);
UdpDebugCheckBox.TabIndex = 2;
UdpDebugCheckBox.Text = "Show debug information for each incoming UDP packet";
UdpDebugCheckBox.UseVisualStyleBackColor = true;
// 
// groupBox6
// 
groupBox6.Controls.Add(UdpPacketLengthLabel1);
groupBox6.Controls.Add(UdpPacketSizeText);
groupBox6.Controls.Add(UdpPacketTimeLabel2);
groupBox6.Controls.Add(UdpPacketTimeLabel1);
groupBox6.Controls.Add(UdpEnableTimer);
groupBox6.Controls.Add(UdpTimerText);
groupBox6.Location = new Point(19, 88);
groupBox6.Name = "groupBox6";
groupBox6.Size = new Size(399, 104);
groupBox6.TabIndex = 20;
groupBox6.TabStop = false;
groupBox6.Text = "UDP Packet Send Triggering";
// 
// UdpPacketLengthLabel1
// 
UdpPacketLengthLabel1.AutoSize = true;
UdpPacketLengthLabel1.Location = new Point(6, 25);
UdpPacketLengthLabel1.Name = "UdpPacketLengthLabel1";
UdpPacketLengthLabel1.Size = new Size(224, 13);
UdpPacketLengthLabel1.TabIndex = 6;
UdpPacketLengthLabel1.Text = "Send packet after reaching this length (bytes):";
// 
// UdpPacketSizeText
// 
UdpPacketSizeText.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
UdpPacketSizeText.Location = new Point(234, 22);
UdpPacketSizeText.Name = "UdpPacketSizeText";
UdpPacketSizeText.Size = new Size(69, 20);
UdpPacketSizeText.TabIndex = 5;
UdpPacketSizeText.Text = "512";
// 
// UdpPacketTimeLabel2
// 
UdpPacketTimeLabel2.AutoSize = true;
UdpPacketTimeLabel2.Location = new Point(329, 76);
UdpPacketTimeLabel2.Name = "UdpPacketTimeLabel2";
UdpPacketTimeLabel2.Size = new Size(20, 13);
UdpPacketTimeLabel2.TabIndex = 10;
UdpPacketTimeLabel2.Text = "ms";
// 
// UdpPacketTimeLabel1
// 
UdpPacketTimeLabel1.AutoSize = true;
UdpPacketTimeLabel1.Location = new Point(6, 76);
UdpPacketTimeLabel1.Name = "UdpPacketTimeLabel1";
UdpPacketTimeLabel1.Size = new Size(247, 13);
UdpPacketTimeLabel1.TabIndex = 6;
UdpPacketTimeLabel1.Text = "Send the UDP packet X ms after the last keypress:";
// 
// UdpEnableTimer
// 
UdpEnableTimer.AutoSize = true;
UdpEnableTimer.Checked = true;
UdpEnableTimer.CheckState = CheckState.Checked;
UdpEnableTimer.Location = new Point(9, 57);
UdpEnableTimer.Name = "UdpEnableTimer";
UdpEnableTimer.Size = new Size(221, 17);
UdpEnableTimer.TabIndex = 8;
UdpEnableTimer.Text = "Enable time-based UDP packet triggering";
UdpEnableTimer.UseVisualStyleBackColor = true;
UdpEnableTimer.CheckedChanged += new EventHandler(UdpEnableTimer_CheckedChanged);
// 
// UdpTimerText
// 
UdpTimerText.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
UdpTimerText.Location = new Point(254, 73);
UdpTimerText.Name = "UdpTimerText";
UdpTimerText.Size = new Size(69, 20);
UdpTimerText.TabIndex = 5;
UdpTimerText.Text = "1000";
// 
// label21
// 
label21.AutoSize = true;
label21.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Italic, GraphicsUnit.Point, ((byte)(0)));
label21.Location = new Point(16, 55);
label21.Name = "label21";
label21.Size = new Size(315, 13);
label21.TabIndex = 23;
label21.Text = "* Leave the host name empty to create a receive-only connection";
// 
// UdpConnectionOptions
// 
AcceptButton = OK;
AutoScaleDimensions = new SizeF(6F, 13F);
AutoScaleMode = AutoScaleMode.Font;
CancelButton = Cancel;
ClientSize = new Size(460, 347);
Controls.Add(groupBox5);
FormBorderStyle = FormBorderStyle.FixedDialog;
Icon = ((Icon)(resources.GetObject("$this.Icon")));
MaximizeBox = false;
MinimizeBox = false;
Name = "UdpConnectionOptions";
StartPosition = FormStartPosition.CenterParent;
Text = "UDP Connection Options";
Load += new EventHandler(UDPConnectionOptions_Load);
groupBox5.ResumeLayout(false);
groupBox5.PerformLayout();
groupBox7.ResumeLayout(false);
groupBox7.PerformLayout();
groupBox6.ResumeLayout(false);
groupBox6.PerformLayout();
ResumeLayout(false);

}
private GroupBox groupBox5;
private Button OK;
private Button Cancel;
private Label label21;
private GroupBox groupBox7;
private CheckBox UdpDebugCheckBox;
private GroupBox groupBox6;
private Label UdpPacketLengthLabel1;
private TextBox UdpPacketSizeText;
private Label UdpPacketTimeLabel2;
private Label UdpPacketTimeLabel1;
private CheckBox UdpEnableTimer;
private TextBox UdpTimerText;
private TextBox UdpRemoteServer;
private Label label18;
private Label label17;
private TextBox UdpRemotePort;
}
}
