/*
 * Shows how full a UDP connection's transmit buffer is and offers a button to send it at once;
 * UpdateTxBuff may be called from any thread, since off the UI thread it re-posts itself there
 * with BeginInvoke.
 */
using System.Windows.Forms;using System;namespace ClearTerminal {
public class UDPControlPanel : UserControl {

public UDPControlPanel(UDPConnection con) {connection = con;InitializeComponent();}
private UDPConnection connection;
public void UpdateTxBuff() {
if (this.InvokeRequired) {
this.BeginInvoke(new MethodInvoker(UpdateTxBuff));
} else {
TXBuffLabel.Text = String.Format("{0}/{1} bytes", connection.localTxBuffLen, connection.maxPacketLen);
}
}
private void SendNow_Click(object sender, EventArgs e) {connection.TxDataBuffer(true);UpdateTxBuff();}
/// <summary>
/// Setting true hides both the buffer label and the send button; the property has no getter.
/// </summary>
public bool ReadOnly {set {
TXBuffLabel.Visible = !value;
SendNow.Visible = !value;
}}
protected override void Dispose(bool disposing) {if (disposing && components != null) components.Dispose();base.Dispose(disposing);}
private System.ComponentModel.IContainer components;
private void InitializeComponent() {
this.components = new System.ComponentModel.Container();
this.SendNow = new System.Windows.Forms.Button();
this.ToolTip = new System.Windows.Forms.ToolTip(this.components);
this.TXBuffLabel = new System.Windows.Forms.Label();
this.SuspendLayout();
// 
// SendNow
// 
this.SendNow.Location = new System.Drawing.Point(163, 1);
this.SendNow.Name = "SendNow";
this.SendNow.Size = new System.Drawing.Size(79, 21);
this.SendNow.TabIndex = 0;
this.SendNow.Text = "Send Packet";
this.ToolTip.SetToolTip(this.SendNow, "Send the contents of the TX buffer as a UDP datagram");
this.SendNow.UseVisualStyleBackColor = true;
this.SendNow.Click += new System.EventHandler(this.SendNow_Click);
// 
// TXBuffLabel
// 
this.TXBuffLabel.AutoEllipsis = true;
this.TXBuffLabel.Location = new System.Drawing.Point(3, 0);
this.TXBuffLabel.Name = "TXBuffLabel";
this.TXBuffLabel.Size = new System.Drawing.Size(154, 22);
this.TXBuffLabel.TabIndex = 1;
this.TXBuffLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
// 
// UDPControlPanel
// 
this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
this.Controls.Add(this.TXBuffLabel);
this.Controls.Add(this.SendNow);
this.Name = "UDPControlPanel";
this.Size = new System.Drawing.Size(245, 23);
this.ResumeLayout(false);

}
private System.Windows.Forms.Button SendNow;
private System.Windows.Forms.ToolTip ToolTip;
private System.Windows.Forms.Label TXBuffLabel;
}
}
