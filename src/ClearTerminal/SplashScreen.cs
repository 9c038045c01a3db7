/*
 * Shows a modal dialog featuring one promotional entry picked at random from entries stored
 * through Program.GARBEREXReg. Initialize must run first. It loads the numbered "SplashScreen_N"
 * values into the static ads list, writing the built-in defaults beforehand when SplashScreen_0
 * does not exist. ShowSplashScreen then fills the picture, title and message from the chosen
 * entry. Clicking the title link or the picture opens that entry's URL.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;


namespace ClearTerminal
{
	public class SplashScreen : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pictureBox;
		private System.Windows.Forms.Label msgLabel;
		private System.Windows.Forms.Button myOkButton;
		private System.Windows.Forms.LinkLabel titleLabel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Stores each default under consecutive names from SplashScreen_0, then an empty value
		/// after the last. With five defaults, SplashScreen_5 is empty, which ends the read loop in
		/// LoadAds.
		/// </summary>
		protected static void WriteDefaultAds()
		{
			int count = 0;
			foreach (string str in defaultAds)
			{
				Program.GARBEREXReg.SetKeyValue("SplashScreen_" + count.ToString(), str);
				count++;
			}

			Program.GARBEREXReg.SetKeyValue("SplashScreen_" + count.ToString(), "");
		}

		protected static void LoadAds()
		{
			int count = 0;
			try
			{
				if (!Program.GARBEREXReg.KeyExists("SplashScreen_0"))
					WriteDefaultAds();
				string curLine;
				// Reading stops at the first value equal to the empty string, so only a contiguous
				// run of numbered values is loaded.
				while ((curLine = Program.GARBEREXReg.ReadString("SplashScreen_" + count.ToString())) != "")
				{
					// A line has the form title|imageIndex|url|message. Fewer than four fields
					// throws. Fields beyond the fourth are ignored, so any text after a further
					// '|' in the message is dropped.
					string[] adline = curLine.Split(new char[] { '|' });
					if (adline.Length < 4)
						throw new Exception("The splashscreen line is invalid.");
					Ad ad = new Ad();
					ad.title = adline[0];
					// A non-numeric index makes int.Parse throw, which ends loading the same way.
					ad.imageIndex = int.Parse(adline[1]);
					ad.url = adline[2];
					ad.message = adline[3];
					ads.Add(ad);
					count++;
				}
			}
			catch (Exception ex)
			{
				// Failures are only logged. Entries parsed before the failure stay in ads.
				Logger.sysLog.LogError("Failed to load splashscreen." + ex.Message);
			}
		}

		public static void Initialize()
		{
			LoadAds();
		}

		public static void ShowSplashScreen()
		{
			// No dialog appears when nothing was loaded, for example when Initialize was never
			// called or SplashScreen_0 was malformed.
			if (ads.Count == 0)
				return;

			Random rand = new Random();

			SplashScreen dlg = new SplashScreen();
			dlg.curAd = ads[rand.Next(ads.Count)];
			using (dlg)
			{
				// Indices 0 to 4 select bundled images, so "ClearOS|1|…" shows ClearOs. Any other
				// index leaves the picture box empty.
				switch (dlg.curAd.imageIndex)
				{
					case 0:
						dlg.pictureBox.Image = global::ClearTerminal.Properties.Resources.ElviRioLarge;
						break;
					case 1:
						dlg.pictureBox.Image = global::ClearTerminal.Properties.Resources.ClearOs;
						break;
					case 2:
						dlg.pictureBox.Image = global::ClearTerminal.Properties.Resources.ClearLink;
						break;
					case 3:
						dlg.pictureBox.Image = global::ClearTerminal.Properties.Resources.ClearComm;
						break;
					case 4:
						dlg.pictureBox.Image = global::ClearTerminal.Properties.Resources.ClearUsb;
						break;
				}

				dlg.titleLabel.Text = dlg.curAd.title;
				dlg.msgLabel.Text = dlg.curAd.message;

				// The dialog is modal and owned by Program.mainForm. The using block disposes it
				// once it closes.
				dlg.ShowDialog(Program.mainForm);
			}
		}

		public SplashScreen()
		{
			InitializeComponent();
		}

		private void VisitWebLink()
		{
			try
			{
				// Errors from opening the URL are shown in an ErrorForm instead of propagating.
				Help.ShowHelp(this, curAd.url);
			}
			catch (Exception ex)
			{
				ErrorForm frm = new ErrorForm("Unable to launch the web browser." ,ex);
				frm.ShowDialog(this);
				frm.Dispose();
			}
		}

		/// <summary>
		/// The title link and the picture both lead to the same URL.
		/// </summary>
		private void OnLinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			VisitWebLink();
		}

		private void pictureBox_Click(object sender, System.EventArgs e)
		{
			VisitWebLink();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		private class Ad
		{
			public string title;
			public int imageIndex;
			public string url;
			public string message;
		}

		/// <summary>
		/// These entries are seeded only when SplashScreen_0 is absent, so existing stored values
		/// override them.
		/// </summary>
		static private string[] defaultAds = {
											"ClearOS|1|http://www.vendor.example/content/clearos|Have you ever tried to migrate an application from one embedded Operating System to another? With ClearOS, an embedded operating system abstraction, switching processors and OS migrations are no longer a problem.",
											"ClearLink|2|http://www.vendor.example/content/clearlink|Simplify and future proof wireless M2M application development, speed time to market as well as prevent starting any generation of a wireless design from scratch. ClearLink, a wireless module Application Programmer Interface (API), is a powerful new way to start ahead and finish ahead any wireless system design.",
											"ClearComm|3|http://www.vendor.example/content/clearcomm|ClearComm is a mature, proven, hardware agnostic device management software platform that can be loaded on any off-the-shelf modem or added to custom designed hardware. The ClearComm protocol has also been integrated with all the leading application server platforms.",
											"Engineering Services|0|http://www.vendor.example/content/services|Your internal engineering team. The expert contractors you hired. The traditional engineering firm you are considering. There\u2019s one thing they all have in common. They will be starting your next project from scratch. Start Ahead and Finish Ahead with ElviRio engineering services.",
											"ClearUSB|4|http://www.vendor.example/content/clearusb|ClearUSB is a portable, robust, embedded USB Host and Device software stack. It will give you the flexibility of connecting a wide range of inexpensive, off the shelf, peripherals into your next product." };

		/// <summary>
		/// The list is static and shared by every dialog. LoadAds appends without clearing, so
		/// calling Initialize twice duplicates entries.
		/// </summary>
		static List<Ad> ads = new List<Ad>();

		/// <summary>
		/// ShowSplashScreen sets this before the form is shown, and VisitWebLink reads its url.
		/// </summary>
		private Ad curAd;

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashScreen));
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.msgLabel = new System.Windows.Forms.Label();
			this.myOkButton = new System.Windows.Forms.Button();
			this.titleLabel = new System.Windows.Forms.LinkLabel();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBox
			// 
			this.pictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pictureBox.Location = new System.Drawing.Point(12, 46);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(420, 280);
			this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox.TabIndex = 0;
			this.pictureBox.TabStop = false;
			this.pictureBox.Click += new System.EventHandler(this.pictureBox_Click);
			// 
			// msgLabel
			// 
			this.msgLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.msgLabel.Location = new System.Drawing.Point(12, 329);
			this.msgLabel.Name = "msgLabel";
			this.msgLabel.Size = new System.Drawing.Size(420, 90);
			this.msgLabel.TabIndex = 1;
			this.msgLabel.Text = "Message";
			this.msgLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// myOkButton
			// 
			this.myOkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.myOkButton.Location = new System.Drawing.Point(12, 426);
			this.myOkButton.Name = "myOkButton";
			this.myOkButton.Size = new System.Drawing.Size(420, 38);
			this.myOkButton.TabIndex = 2;
			this.myOkButton.Text = "&Ok";
			this.myOkButton.UseVisualStyleBackColor = true;
			// 
			// titleLabel
			// 
			this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.titleLabel.Location = new System.Drawing.Point(16, 12);
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.Size = new System.Drawing.Size(416, 23);
			this.titleLabel.TabIndex = 3;
			this.titleLabel.TabStop = true;
			this.titleLabel.Text = "Ad Title";
			this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.titleLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnLinkClicked);
			// 
			// SplashScreen
			// 
			this.AcceptButton = this.myOkButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.CancelButton = this.myOkButton;
			this.ClientSize = new System.Drawing.Size(445, 476);
			this.Controls.Add(this.titleLabel);
			this.Controls.Add(this.myOkButton);
			this.Controls.Add(this.msgLabel);
			this.Controls.Add(this.pictureBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SplashScreen";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Available From ElviRio";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
