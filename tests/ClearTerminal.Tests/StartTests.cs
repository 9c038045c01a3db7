/*
 * These tests start the main window through the Ui helpers on reset registry settings and check
 * the first-start question and defaults, settings kept across Exit and a restart, the About box
 * text, and the system log window. Every dialog answer or handler is queued before the action that
 * opens the dialog, because a modal box runs its own message loop and is answered from a timer.
 */
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace ClearTerminal.Tests
{
    /// <summary>
    /// Start, first start, Help → About, Help → System Log and File → Exit.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void FirstStartAsksForTheAssociationAndWritesTheDefaults()
        {
            // The GARBEREX key tree is deleted and FirstStartup is not written back, so this start
            // counts as a first start.
            Ui.ResetSettings(firstStart: true);
            // The two answers are queued before the form starts because both boxes appear during
            // startup: Yes to the association question, then OK to the second box; texts collects
            // the box texts in that order.
            var texts = Ui.AnswerMessageBoxes("Yes", "OK");
            using (App app = Ui.StartMainForm())
            {
                Assert.True(Ui.WaitFor(() => texts.Count == 2));
                Assert.Contains("associate *.CTS files", texts[0]);
                Assert.Equal("No connection", Ui.Find<Label>(app.Main, "StatusLabel").Text);
                // The first start stores FirstStartup as "no", which is what keeps the next start
                // from asking again.
                Assert.Equal("no", Program.GARBEREXReg.ReadString("FirstStartup"));
                bool error;
                // ReadInt signals a failed read through error, so the value only counts if error
                // stays false.
                Assert.Equal(MainForm.DEFAULT_BG_COLOR.ToArgb(), Program.GARBEREXReg.ReadInt("BackgroundColor", out error));
                Assert.False(error);
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Classes\\ClearTerminal_settings_file\\shell\\open\\command"))
                {
                    // The open command must end with a quoted "%1", the shell placeholder for the
                    // path of the opened file.
                    Assert.EndsWith("\" \"%1\"", (string)key.GetValue(null));
                }
                Assert.Equal("ClearTerminal_settings_file", Registry.CurrentUser.OpenSubKey("Software\\Classes\\.cts").GetValue(null));
            }
        }

        [Fact]
        public void ExitSavesTheSettingsAndTheNextStartReadsThemBackWithoutAsking()
        {
            using (App app = Ui.Fresh())
            {
                Ui.Click(app.Main, "hexToolStripMenuItem");
                Ui.Click(app.Main, "TimestampMenuItem_Style3");
                Ui.Click(app.Main, "exitToolStripMenuItem");
                // Exit may either dispose the window or only hide it; both count as closed.
                Assert.True(Ui.WaitFor(() => app.Main.IsDisposed || !app.Main.Visible));
            }

            // A No answer is queued only to catch any question; since FirstStartup is already
            // "no", texts must stay empty.
            var texts = Ui.AnswerMessageBoxes("No");
            using (App app = Ui.StartMainForm())
            {
                // These 300 ms give a startup box time to appear before the empty check.
                Ui.Pump(300);
                Assert.Empty(texts);
                Assert.True(((ToolStripMenuItem)Ui.Field(app.Main, "hexToolStripMenuItem")).Checked);
                // The Style3 timestamp item clicked before Exit must come back as the TimeOnly
                // mode.
                Assert.Equal("TimeOnly", Ui.Field(app.Main, "timestampingMode").ToString());
            }
        }

        [Fact]
        public void AboutShowsTheVersionAndTheBuildDate()
        {
            using (App app = Ui.Fresh())
            {
                string text = null;
                // The About box is modal, so the click below returns only after this handler has
                // read all its text and closed it.
                Ui.OnDialog<AboutBox>(f => { text = Ui.AllText(f); f.Close(); });
                Ui.Click(app.Main, "aboutClearTerminalToolStripMenuItem");
                Assert.Contains("1.01", text);
                Assert.Contains(BuildInfo.build_date, text);
            }
        }

        [Fact]
        public void SystemLogListsTheEntriesAndExitClosesIt()
        {
            using (App app = Ui.Fresh())
            {
                Ui.Click(app.Main, "systemLogToolStripMenuItem");
                SystemLogForm log = null;
                // The assignment inside the condition keeps the found log window for the later
                // checks.
                Assert.True(Ui.WaitFor(() => (log = Ui.FindOpen<SystemLogForm>()) != null));
                Assert.True(Ui.WaitFor(() => Ui.Find<ListView>(log, "logList").Items.Count > 0));

                Ui.Click(app.Main, "exitToolStripMenuItem");
                // Exit must close the open log window as well as the main one.
                Assert.True(Ui.WaitFor(() => log.IsDisposed && (app.Main.IsDisposed || !app.Main.Visible)));
            }
        }
    }
}
