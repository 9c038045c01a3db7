using System;
using System.Windows.Forms;

namespace ClearTerminal.Plugin
{
    /// <summary>
    /// Error dialogs for one plugin. Every dialog is owned by the main form and shown on its UI
    /// thread.
    /// </summary>
    public class ErrorUtils
    {
        private Logger myLog;
        internal ErrorUtils(Logger logToUse)
        {
            myLog = logToUse;
        }
        
        private delegate void ShowErrorDialogDelegate(string message, string windowTitle, string buttonText, Exception e);
        /// <summary>
        /// Show an error dialog to the user. Also logs the errors to an external log file.
        /// </summary>
        /// <param name="message">The error message to show.</param>
        /// <param name="windowTitle">The title of the window. Set to null for default.</param>
        /// <param name="buttonText">The text of the abort and die button. Set to null for default.</param>
        /// <param name="e">The exception that caused the error.</param>
        public void ShowErrorDialog(string message, string windowTitle, string buttonText, Exception e)
        {
            // From a worker thread, Invoke re-enters this method on the thread that owns mainForm.
            // It blocks the caller until the dialog is closed.
            if (Program.mainForm.InvokeRequired)
            {
                Program.mainForm.Invoke(new ShowErrorDialogDelegate(ShowErrorDialog), new object[] { message, windowTitle, buttonText, e } );
                return;
            }
            // Modal forms are not disposed when closed, so the using block frees the form once
            // ShowDialog returns.
            using (ErrorForm ef = new ErrorForm(message, e, myLog))
            {
                // Null selects the default title, while an empty string gives an empty title.
                if (windowTitle == null)
                    ef.Text = "Error: " + this.ToString();
                else
                    ef.Text = windowTitle;

                // Null keeps ErrorForm's own button text.
                if (buttonText != null)
                    ef.SetIgnoreButtonText(buttonText);

                ef.ShowDialog(Program.mainForm);
            }
        }

        /// <summary>
        /// Show an error dialog to the user. Also logs the errors to an external log file.
        /// </summary>
        /// <param name="message">The error message to show.</param>
        /// <param name="buttonText">The text of the abort and die button. Set to null for default.</param>
        /// <param name="e">The exception that caused the error.</param>
        public void ShowErrorDialog(string message, string buttonText, Exception e)
        {
            ShowErrorDialog(message, null, buttonText, e);
        }

        /// <summary>
        /// Show an error dialog to the user. Also logs the errors to an external log file.
        /// Uses a "Abort and close the profile" button and no exception message.
        /// </summary>
        /// <param name="message">The error message to show.</param>
        public void ShowErrorDialog(string message)
        {
            // Both empty literals are strings, so this binds to the summary/errorMessage/details
            // overload, not the one taking an Exception.
            ShowErrorDialog(message, "", "");
        }

        /// <summary>
        /// Show an error dialog to the user. Also logs the errors to an external log file.
        /// Uses a "Abort and close the profile" button.
        /// </summary>
        /// <param name="message">The error message to show.</param>
        /// <param name="e">The exception that caused the error.</param>
        public void ShowErrorDialog(string message, Exception e)
        {
            ShowErrorDialog(message, null, "Abort and close the profile", e);
        }

        /// <summary>
        /// Needs its own delegate type because Invoke must match this three-string signature.
        /// </summary>
        private delegate void ShowErrorDialogDelegate2(string summary, string errorMessage, string details);
        /// <summary>
        /// Show an error dialog to the user. Also logs the errors to an external log file.
        /// Uses a "Abort and close the profile" button.
        /// </summary>
        /// <param name="summary">The main error message to show.</param>
        /// <param name="errorMessage">The error message of the exception.</param>
        /// <param name="details">An extra information string which can be displayed.</param>
        public void ShowErrorDialog(string summary, string errorMessage, string details)
        {
            if (Program.mainForm.InvokeRequired)
            {
                // Same marshalling as the four-argument overload: the call re-enters on the UI
                // thread and blocks until the dialog closes.
                Program.mainForm.Invoke(new ShowErrorDialogDelegate2(ShowErrorDialog), new object[] { summary, errorMessage, details });
                return;
            }
            using (ErrorForm ef = new ErrorForm(summary, errorMessage, details, myLog))
            {
                // The title and button text are fixed here, and no caller can change them through
                // this overload.
                ef.Text = "Error: " + this.ToString();
                ef.SetIgnoreButtonText("Abort and close the profile");
                ef.ShowDialog(Program.mainForm);
            }
        }
    }
}
