/*
 * Drives Edit → Find and Find Next, the System Log window's saving to a file, and the check for a
 * newer version. Each test starts from Ui.Fresh, sets up in advance how the next dialog or message
 * box is to be answered, then clicks a menu item or button and checks the terminal selection, the
 * gathered message texts, the log file or the values stored under Program.GARBEREXReg. Answers are
 * registered before the click that shows their dialog, and message-box texts are collected into a
 * list that the test reads afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ClearTerminal.Tests
{
    /// <summary>
    /// Edit → Find and Find Next, Help → System Log's saving, and the version check.
    /// </summary>
    public class FindAndHelpTests
    {
        /// <summary>
        /// Answers the next Find dialog with this text, case rule and direction.
        /// </summary>
        private static void AnswerFind(string text, bool matchCase, string directionRadio)
        {
            // The handler only takes effect when a SearchForm is next shown, so callers run this
            // before clicking the Find menu item. directionRadio names the radio button to tick,
            // such as FromBeginningRadio, FromEndRadio, ForwardRadio or BackwardRadio.
            Ui.OnDialog<SearchForm>(f =>
            {
                Ui.Find<TextBox>(f, "SearchTextBox").Text = text;
                Ui.Find<CheckBox>(f, "MatchCaseCheckBox").Checked = matchCase;
                Ui.Find<RadioButton>(f, directionRadio).Checked = true;
                Ui.Find<Button>(f, "FindButton").PerformClick();
            });
        }

        [Fact]
        public void FindSelectsTheFirstMatchAndFindNextFollowsTheCaseRule()
        {
            using (App app = Ui.Fresh())
            {
                TerminalControl term = app.Main.Terminal;
                term.WriteLine("alpha beta ALPHA");

                // In "alpha beta ALPHA", 'alpha' starts at column 0, 'beta' at 6 and 'ALPHA' at
                // 11. With case ignored, Find selects column 0 and Find Next moves on to column
                // 11.
                AnswerFind("alpha", false, "FromBeginningRadio");
                Ui.Click(app.Main, "findToolStripMenuItem");
                Assert.Equal(0, term.Selection.startCol);
                Ui.Click(app.Main, "findNextToolStripMenuItem");
                Assert.Equal(11, term.Selection.startCol);
                Assert.Equal("ALPHA", term.GetSelectedText());

                // With Match Case on, only the lowercase 'alpha' at column 0 matches. Find selects
                // it, so Find Next has nothing left and says so in a message box.
                AnswerFind("alpha", true, "FromBeginningRadio");
                Ui.Click(app.Main, "findToolStripMenuItem");
                // The message boxes are answered before Find Next, so the notice is dismissed with
                // OK and its text is kept in texts.
                var texts = Ui.AnswerMessageBoxes("OK");
                Ui.Click(app.Main, "findNextToolStripMenuItem");
                Assert.Contains("Cannot find any more matches.", texts[0]);

                // Searching from the end for the case-matched 'ALPHA' selects column 11. A
                // backward search for 'beta', ignoring case, then selects its only match at column
                // 6.
                AnswerFind("ALPHA", true, "FromEndRadio");
                Ui.Click(app.Main, "findToolStripMenuItem");
                Assert.Equal(11, term.Selection.startCol);
                AnswerFind("beta", false, "BackwardRadio");
                Ui.Click(app.Main, "findToolStripMenuItem");
                Assert.Equal(6, term.Selection.startCol);
            }
        }

        [Fact]
        public void AMissSaysSoAndOpensTheDialogAgain()
        {
            using (App app = Ui.Fresh())
            {
                app.Main.Terminal.WriteLine("alpha beta ALPHA");
                int shown = 0;
                // The message box is answered before the search, so the 'Cannot find' text can be
                // read from texts[0].
                var texts = Ui.AnswerMessageBoxes("OK");
                AnswerFind("zzz", false, "ForwardRadio");
                // This second handler matches only a SearchForm shown after one message box has
                // been recorded, which is the dialog reopened after the miss. The first SearchForm
                // therefore still goes to AnswerFind's handler.
                Ui.OnDialog(f => f is SearchForm && texts.Count == 1, f =>
                {
                    shown++;
                    Assert.Equal("zzz", Ui.Find<TextBox>(f, "SearchTextBox").Text);
                    // Cancelling the reopened dialog ends the Find command, and shown must stop at
                    // 1.
                    Ui.Find<Button>(f, "CancelButton1").PerformClick();
                });
                Ui.Click(app.Main, "findToolStripMenuItem");
                Assert.Contains("Cannot find \"zzz\".", texts[0]);
                Assert.Equal(1, shown);
            }
        }

        [Fact]
        public void TheSystemLogSavesToAFileAndAsksBeforeExitStopsIt()
        {
            string file = Path.Combine(Path.GetTempPath(), "ct_systemlog.txt");
            // The file is deleted first, so the later Contents check cannot pass on text left from
            // an earlier run.
            File.Delete(file);
            using (App app = Ui.Fresh())
            {
                Ui.Click(app.Main, "systemLogToolStripMenuItem");
                SystemLogForm log = Ui.FindOpen<SystemLogForm>();
                // The file dialog answer is set before the Save button that shows the dialog.
                Ui.AnswerFileDialog(file);
                Ui.Find<Button>(log, "saveLogButton").PerformClick();
                // A line logged after saving has started must reach the file. WaitFor retries
                // until it appears, and the expected text has the program name and level,
                // separated by semicolons, before the message.
                Logger.sysLog.LogInfo("a line for the file");
                Assert.True(Ui.WaitFor(() => Contents(file).Contains(";ClearTerminal;Info;a line for the file")));

                // The log window asks before it stops saving; No keeps it, and the program, open.
                var texts = Ui.AnswerMessageBoxes("No");
                Ui.Click(app.Main, "exitToolStripMenuItem");
                // texts[0] holds the question that was asked, which shows the Exit was held up by
                // the log window's question.
                Assert.Contains("stop saving the log", texts[0]);
                Assert.False(log.IsDisposed);
                Assert.True(app.Main.Visible);

                // With Yes queued, closing the log window itself stops the saving, and the form
                // ends up disposed.
                Ui.AnswerMessageBoxes("Yes");
                log.Close();
                Assert.True(log.IsDisposed);
            }
        }

        [Fact]
        public void AWriteErrorWhileSavingTheLogClosesTheFileWithAMessage()
        {
            using (App app = Ui.Fresh())
            {
                Ui.Click(app.Main, "systemLogToolStripMenuItem");
                SystemLogForm log = Ui.FindOpen<SystemLogForm>();
                Button save = Ui.Find<Button>(log, "saveLogButton");
                string text = save.Text;
                var errors = new System.Collections.Generic.List<string>();
                Action answer = null;
                // answer registers itself again each time it handles an ErrorForm, so every error
                // dialog shown during the save is added to errors, not only the first. The
                // DialogResult check skips a form that already has a result.
                answer = () => Ui.OnDialog(f => f is ErrorForm && f.DialogResult == DialogResult.None, f => { errors.Add(Ui.AllText(f)); answer(); f.Close(); });
                answer();
                // Any plain message box raised during the failure is answered OK.
                Ui.AnswerMessageBoxes("OK");
                // The chosen file becomes /dev/full once the dialog has taken it: every write fails
                // (no space left on the device).
                string file = Path.Combine(Path.GetTempPath(), "ct_full.txt");
                File.Delete(file);
                // The file exists, empty, so that the dialog has a real file to take. The callback
                // then deletes it and puts the link in its place.
                File.WriteAllText(file, "");
                Ui.AnswerFileDialog(file, () =>
                {
                    File.Delete(file);
                    // WaitForExit makes sure the link exists before the click below starts
                    // writing.
                    Process.Start("ln", "-s /dev/full " + file).WaitForExit();
                });
                save.PerformClick();
                Assert.Contains("Error while writing log file. File will be closed.", errors[0]);
                // The button's text going back to its first value shows that saving stopped after
                // the error.
                Assert.Equal(text, save.Text);
                log.Close();
                // The link is removed so it does not remain in the temporary directory for later
                // runs.
                File.Delete(file);
            }
        }

        private static string Contents(string file)
        {
            // FileShare.ReadWrite lets the file be read while the log window still has it open for
            // writing.
            using (FileStream s = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader r = new StreamReader(s))
            {
                return r.ReadToEnd();
            }
        }

        [Fact]
        public void TheVersionCheckRemindsAsChosenAndOnlyWhenDue()
        {
            using (App app = Ui.Fresh())
            {
                // CheckVersion is reached through Ui.Call. force is true for a check the user asks
                // for and false for the check at start. It returns true when no newer version is
                // waiting.
                Func<bool, bool> check = force => (bool)Ui.Call(app.Main, "CheckVersion", force);
                int shown = 0;
                Action<string> remindIn = choice => Ui.OnDialog<NewVersionAvailableForm>(f =>
                {
                    shown++;
                    Ui.Find<RadioButton>(f, choice).Checked = true;
                    Ui.Find<Button>(f, "MyCloseButton").PerformClick();
                });

                // No latest version known, or the same version: up to date, nothing shown.
                Assert.True(check(true));
                // ' 1.01 ' with spaces around it still counts as the same version, so nothing is
                // shown.
                Program.GARBEREXReg.SetKeyValue("LatestVersion", " 1.01 ");
                Assert.True(check(true));

                // 1.02 is newer, so even the non-forced check shows the dialog. The answer asks
                // for a reminder in one week, and the check returns false.
                Program.GARBEREXReg.SetKeyValue("LatestVersion", "1.02");
                remindIn("ReminderOneWeek");
                Assert.False(check(false));
                Assert.Equal(1, shown);
                Assert.Equal("1.02", Program.GARBEREXReg.ReadString("LastRemindedVersion"));
                // LastRemindedDate is stored as the string of DateTime.ToBinary, so it is parsed
                // as a long and converted back. The range from 6.9 to 7 days ahead allows for the
                // time the check took.
                DateTime next = DateTime.FromBinary(long.Parse(Program.GARBEREXReg.ReadString("LastRemindedDate")));
                Assert.InRange(next, DateTime.Now.AddDays(6.9), DateTime.Now.AddDays(7));

                // Not due yet: the start's check says nothing, a forced one asks again.
                Assert.False(check(false));
                Assert.Equal(1, shown);
                // Choosing Not Again stores DateTime.MaxValue as the reminder date, so no
                // non-forced check falls due for 1.02 again.
                remindIn("ReminderNotAgain");
                Assert.False(check(true));
                Assert.Equal(2, shown);
                Assert.Equal(DateTime.MaxValue.ToBinary().ToString(), Program.GARBEREXReg.ReadString("LastRemindedDate"));

                // A newer version than the one last reminded of is due at once.
                Program.GARBEREXReg.SetKeyValue("LatestVersion", "1.03");
                // 1.03 differs from the LastRemindedVersion of 1.02, so the far-off stored date
                // does not hold it back, and the non-forced check shows the dialog a third time.
                remindIn("ReminderOneDay");
                Assert.False(check(false));
                Assert.Equal(3, shown);
            }
        }
    }
}
