using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ClearTerminal
{
   /// <summary>
   /// The new version available screen.
   /// This is the screen that a user sees
   /// if there is a new version of ClearTerminal
   /// that is available for download.
   /// The user can choose to be reminded again
   /// the next day, in a week,
   /// or not at all for this version.
   /// 
   /// The user can click on the
   /// links to access the web pages, if so desired.
   /// </summary>
   public partial class NewVersionAvailableForm : Form
   {
      /// <summary>
      /// Possible reminder options.
      /// The user can choose to be reminded again
      /// tomorrow, in one week, or not at all.
      /// </summary>
      public enum ReminderEnum
      {
         Tomorrow,
         OneWeek,
         NotAgain
      }

      /// <summary>
      /// This is the reminder setting that the user
      /// will choose when closing this screen.
      /// </summary>
      public ReminderEnum Reminder = ReminderEnum.Tomorrow;

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="currentVersion">
      /// String representation of the version number
      /// Of currently running ClearTerminal.
      /// </param>
      /// <param name="newVersion">
      /// String representation of the version number
      /// reported to be available of ClearTerminal.
      /// </param>
      public NewVersionAvailableForm(string currentVersion, string newVersion)
      {
         // Required by Microsoft Windows Forms Designer.
         InitializeComponent();

         // Initialize strings.
         VersionLabel.Text = String.Format("ClearTerminal version {0} is now available.", newVersion);
         CurrentVersionLabel.Text = String.Format("You are using version {0}.", currentVersion);
      }

      /// <summary>
      /// Handle Link on garberex web page being opened.
      /// Launch the web page using the default browser.
      /// </summary>
      /// <param name="sender">Ignored</param>
      /// <param name="e">Ignored.</param>
      private void garberexLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
      {
         try
         {
            // Launch web page.
            Help.ShowHelp(this, Program.GARBEREX_Webpage);
         }
         catch (Exception ex)
         {
            // Unable to launch web browser.
            // Display error box.
            ErrorForm eb = new ErrorForm("Unable to launch the web browser.", ex);
            eb.ShowDialog();
            // A form shown with ShowDialog is only hidden when it closes, not disposed, so it is
            // disposed here.
            eb.Dispose();
         }
      }

      /// <summary>
      /// Determine how often to remind the user
      /// of the new version available.
      /// </summary>
      /// <param name="sender">Ignored</param>
      /// <param name="e">Ignored</param>
      private void NewVersionAvailableForm_FormClosed(object sender, FormClosedEventArgs e)
      {
         // Runs however the form closes (OK button, Escape or the title bar close), so the user's
         // choice is always copied into Reminder. The buttons share one group box, so at most one
         // is checked. If none is checked, Reminder keeps its prior value, Tomorrow by default.
         if (this.ReminderOneDay.Checked)
            this.Reminder = ReminderEnum.Tomorrow;
         if (this.ReminderOneWeek.Checked)
            this.Reminder = ReminderEnum.OneWeek;
         if (this.ReminderNotAgain.Checked)
            this.Reminder = ReminderEnum.NotAgain;
      }

      /// <summary>
      /// Handle close button being clicked.
      /// </summary>
      /// <param name="sender">Ignored</param>
      /// <param name="e">Ignored</param>
      private void MyCloseButton_Click(object sender, EventArgs e)
      {
         // The button's DialogResult of Cancel already ends a modal dialog. Close() also covers
         // the form being shown modeless.
         this.Close();
      }

      /// <summary>
      /// Handle Link on ClearTerminal web page being opened.
      /// Launch the web page using the default browser.
      /// </summary>
      /// <param name="sender">Ignored</param>
      /// <param name="e">Ignored.</param>
      private void ClearTerminalLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
      {
         // Both the registry read and the launch sit inside the try, so a failure in either shows
         // the error box.
         try
         {
            // Find web page.
            string url = Program.GARBEREXReg.ReadString(RegistryIO.REG_CLEARTERMINAL_URL);
            // A null result falls back to Program.GARBEREX_Webpage, so the link still opens a page.
            if (url == null)
               url = Program.GARBEREX_Webpage;

            // Launch web page.
            Help.ShowHelp(this, url);
         }
         catch (Exception ex)
         {
            // Unable to launch web browser.
            // Display error box.
            ErrorForm eb = new ErrorForm("Unable to launch the web browser.", ex);
            eb.ShowDialog();
            // A form shown with ShowDialog is only hidden when it closes, not disposed, so it is
            // disposed here.
            eb.Dispose();
         }
      }
   }
}
