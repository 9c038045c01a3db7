using System;
using System.Windows.Forms;

namespace ClearTerminal
{
    /// <summary>
    /// The start of the program, and the things that every window shares.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The vendor's web page, opened from the logo and the new-version dialog.
        /// </summary>
        public const string GARBEREX_Webpage = "http://www.elvirio.com/";

        /// <summary>
        /// The program's settings under HKEY_CURRENT_USER/Software/GARBEREX/ClearTerminal.
        /// </summary>
        public static RegistryIO GARBEREXReg = new RegistryIO("GARBEREX", "ClearTerminal");

        /// <summary>
        /// The main terminal window.
        /// </summary>
        public static MainForm mainForm;

        /// <summary>
        /// The main entry point. A settings file named as the first argument (what the .cts file
        /// association passes) is loaded before the window is shown.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            mainForm = new MainForm();
            if (args.Length > 0)
            {
                mainForm.LoadSettingsFromFile(args[0]);
            }
            Application.Run(mainForm);
        }

        /// <summary>
        /// Asks every other open window to close. Returns true when one of them stays open, so
        /// that the shutdown is cancelled.
        /// </summary>
        public static bool ShouldCancelShutdown()
        {
            bool cancel = false;
            // A copy is walked, because a window that closes leaves Application.OpenForms.
            foreach (Form f in new System.Collections.ArrayList(Application.OpenForms))
            {
                if (f == mainForm)
                {
                    continue;
                }
                f.Close();
                if (!f.IsDisposed && f.Visible)
                {
                    cancel = true;
                }
            }
            return cancel;
        }
    }
}
