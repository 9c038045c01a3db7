/*
 * Checks what the settings keep and bring back. Save drives File → Save Settings to File with
 * chosen groups ticked and reads the written XML back as Name/Value pairs, and ChangeStyle sets
 * the colours and font through Colors and Fonts. The tests then load a file, start the built
 * program with a file on its command line, or exit and start again, and compare what comes back.
 * Changes go through the same dialogs and menu items a user would use, with each answer set up
 * before the click that shows its dialog. Ports and typed commands come from the SerialTests
 * helpers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace ClearTerminal.Tests
{
    /// <summary>
    /// Settings files (also from the command line), Colors and Fonts, Other Preferences, and the
    /// colours, font and history kept at exit.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// Two distinct opaque colours, so ToArgb comparisons check the exact red, green and blue
        /// values that were picked.
        /// </summary>
        static readonly Color Fg = Color.FromArgb(10, 20, 30), Bg = Color.FromArgb(200, 210, 220);

        // File → Save Settings to File with only these groups ticked (all if none); returns the file's settings.
        static Dictionary<string, string> Save(MainForm main, string file, params string[] only)
        {
            // The file is deleted so that the success message and the parsed contents come from
            // this save alone.
            File.Delete(file);
            Ui.OnDialog<SaveSettingsForm>(f =>
            {
                foreach (string g in new[] { "History", "Connection", "Fonts", "Colors", "View" })
                {
                    // With no group named, every box is ticked. Otherwise only the named groups
                    // are ticked, so Save(main, f, "Colors") ticks ColorsCheckBox alone.
                    Ui.Find<CheckBox>(f, g + "CheckBox").Checked = only.Length == 0 || only.Contains(g);
                }
                Ui.Find<TextBox>(f, "FileNameTextBox").Text = file;
                Ui.Find<Button>(f, "OKButton").PerformClick();
            });
            var texts = Ui.AnswerMessageBoxes("OK");
            Ui.Click(main, "saveSettingsToolStripMenuItem");
            // Single also checks that exactly one message box was shown.
            Assert.Contains("Settings saved to " + file, texts.Single());
            // Each child of the root is one setting with Name and Value attributes. ToDictionary
            // throws on a repeated Name, so a duplicate setting fails the test.
            return XDocument.Load(file).Root.Elements().ToDictionary(e => (string)e.Attribute("Name"), e => (string)e.Attribute("Value"));
        }

        static void Enter(MainForm main, params string[] commands)
        {
            ComboBox box = Ui.Find<ComboBox>(main, "CommandBox");
            foreach (string c in commands)
            {
                box.Text = c;
                // Each command is sent as if typed and Entered, so it joins the history in order.
                SerialTests.Type(box, "\r");
            }
        }

        // Types into boxes of Mono's colour or font dialog (it acts on typed changes only), then OK.
        static void Answer<T>(params string[] boxesAndTexts) where T : CommonDialog
        {
            // Mono shows these dialogs as a form of type DialogForm whose owner field is the
            // CommonDialog, which is how the colour dialog's form is told apart from the font
            // dialog's.
            Ui.OnDialog(f => f.GetType().Name == "DialogForm" && Ui.Field(f, "owner") is T, f =>
            {
                object d = Ui.Field(f, "owner");
                for (int i = 0; i < boxesAndTexts.Length; i += 2)
                {
                    TextBox t = (TextBox)Ui.Field(d, boxesAndTexts[i]);
                    // boxesAndTexts alternates field names and texts. The key press of the text's
                    // first character comes first, so the dialog registers a typed change, and
                    // then the whole text is set.
                    Ui.Call(t, "OnKeyPress", new KeyPressEventArgs(boxesAndTexts[i + 1][0]));
                    t.Text = boxesAndTexts[i + 1];
                }
                ((Button)Ui.Field(d, "okButton")).PerformClick();
            });
        }

        static void PickColour(Form style, string button, Color c)
        {
            // Each component is typed as a decimal string, so Fg gives 10, 20 and 30. The answer
            // is set before the button that opens the dialog.
            Answer<ColorDialog>("redTextBox", c.R + "", "greenTextBox", c.G + "", "blueTextBox", c.B + "");
            Ui.Find<Button>(style, button).PerformClick();
        }

        // Settings → Colors and Fonts: text colour Fg, background Bg, DejaVu Sans Mono 14, OK.
        static void ChangeStyle(MainForm main)
        {
            // The colour and font dialogs open from buttons inside TerminalStyleForm, so each
            // answer is registered just before its button is pressed.
            Ui.OnDialog<TerminalStyleForm>(f =>
            {
                PickColour(f, "FGColorButton", Fg);
                PickColour(f, "BGColorButton", Bg);
                Answer<FontDialog>("fontTextBox", "DejaVu Sans Mono", "fontsizeTextBox", "14");
                Ui.Find<Button>(f, "FontButton").PerformClick();
                Ui.Find<Button>(f, "OKButton").PerformClick();
            });
            Ui.Click(main, "setStyleToolStripMenuItem");
        }

        /// <summary>
        /// Reads the palette entry for received data, where the chosen text and background colours
        /// end up.
        /// </summary>
        static Style Data(MainForm main) => main.Terminal.GetStylePaletteEntry(MainForm.RX_DATA_STYLE_INDEX);

        static string[] History(MainForm main) => Ui.Find<ComboBox>(main, "CommandBox").Items.Cast<string>().ToArray();

        static bool Hex(MainForm main) => ((ToolStripMenuItem)Ui.Field(main, "hexToolStripMenuItem")).Checked;

        [Fact]
        public void SaveWithEveryGroupThenLoadBringsTheSettingsBackAndReopensThePort()
        {
            using (App app = Ui.Fresh())
            using (PtyPair pty = new PtyPair("set"))
            {
                MainForm main = app.Main;
                SerialTests.Connect(main, pty.A);
                Enter(main, "AT");
                Ui.Click(main, "hexToolStripMenuItem");
                var s = Save(main, "/tmp/ct_set_all.cts");
                Assert.Equal("AT", s["CommandHistory_0"]);
                Assert.Equal(Data(main).ForeColor.ToArgb().ToString(), s["ForegroundColor"]);
                Assert.Equal(main.Terminal.Font.Name, s["FontName"]);
                // DisplayMode 1 is what the save writes for the hex mode chosen above.
                Assert.Equal("1", s["DisplayMode"]);
                Assert.Equal("SERIAL_PORT", s["ConnectionType"]);
                Assert.Equal(pty.A, s["Serial_Port"]);

                // Everything is changed next: a second command, new colours and font, ASCII mode
                // and a closed port. The load must then restore each one.
                Enter(main, "ATI");
                ChangeStyle(main);
                Ui.Click(main, "aSCIIToolStripMenuItem");
                Ui.OnDialog<ConfirmationForm>(f => Ui.Find<Button>(f, "YesButton").PerformClick());
                Ui.Click(main, "openCloseToolStripMenuItem");
                Assert.False(main.Connected);

                Ui.AnswerFileDialog("/tmp/ct_set_all.cts");
                Ui.Click(main, "loadSettingsToolStripMenuItem");
                Assert.True(main.Connected);
                // The history comes back exactly as saved, so the ATI entered later is replaced
                // rather than merged.
                Assert.Equal(new[] { "AT" }, History(main));
                Assert.Equal(s["ForegroundColor"], Data(main).ForeColor.ToArgb().ToString());
                Assert.Equal(s["BackgroundColor"], Data(main).BackColor.ToArgb().ToString());
                Assert.Equal(s["FontName"] + s["FontSize"], main.Terminal.Font.Name + main.Terminal.Font.Size);
                Assert.True(Hex(main));
                pty.Write("OK\r\n");
                // The port reopened by the load is live, and data from the far end shows in the
                // restored hex mode.
                Assert.True(SerialTests.Shows(main, "4F 4B 0D 0A "));
            }
        }

        [Fact]
        public void AStoredPortThatFailsToOpenOnLoadShowsItsDataWhenOpenedLater()
        {
            string file = "/tmp/ct_set_late.cts";
            using (App app = Ui.Fresh())
            {
                MainForm main = app.Main;
                using (PtyPair pty = new PtyPair("late"))
                {
                    SerialTests.Connect(main, pty.A);
                    Save(main, file, "Connection");
                    Ui.OnDialog<ConfirmationForm>(f => Ui.Find<Button>(f, "YesButton").PerformClick());
                    Ui.Click(main, "openCloseToolStripMenuItem");
                }
                // The port is gone: the load says so, and the failed open leaves no writer thread.
                string error = null;
                Ui.OnDialog<ErrorForm>(f => { error = Ui.AllText(f); f.Close(); });
                Ui.AnswerFileDialog(file);
                Ui.Click(main, "loadSettingsToolStripMenuItem");
                Assert.Contains("Unable to open the new connection.", error);
                Assert.False(main.Connected);
                // The connection object itself is kept even though its port failed, so the menu
                // can open it again later.
                Assert.False(((System.Threading.Thread)Ui.Field(main.Connection, "writeThread")).IsAlive);

                // A new pair with the same name as before is expected to bring the stored port
                // path back, so Open/Close can open it.
                using (PtyPair pty = new PtyPair("late"))
                {
                    Ui.Click(main, "openCloseToolStripMenuItem");
                    Assert.True(main.Connected);
                    pty.Write("late data\r\n");
                    Assert.True(SerialTests.Shows(main, "late data"));
                }
            }
        }

        [Fact]
        public void SavingOnlyTheColoursWritesNoConnectionTypeNorAnyOtherGroup()
        {
            using (App app = Ui.Fresh())
            using (PtyPair pty = new PtyPair("setcol"))
            {
                SerialTests.Connect(app.Main, pty.A);
                Enter(app.Main, "AT");
                var s = Save(app.Main, "/tmp/ct_set_colours.cts", "Colors");
                // Only the five colour settings are written. Ordinal sorting makes the check
                // independent of their order in the file.
                Assert.Equal(new[] { "BackgroundColor", "CommandColor", "ForegroundColor", "SelectionBackgroundColor", "SelectionForegroundColor" },
                    s.Keys.OrderBy(k => k, StringComparer.Ordinal));
            }
        }

        [Fact]
        public void ACtsFileNamedOnTheCommandLineIsLoadedAtStart()
        {
            string file = "/tmp/ct_set_cli.cts", home = "/tmp/ct_set_cli_home";
            using (PtyPair pty = new PtyPair("setcli"))
            {
                using (App app = Ui.Fresh())
                {
                    SerialTests.Connect(app.Main, pty.A);
                    Save(app.Main, file);
                }
                // HOME points the started program at a directory of its own.
                Directory.CreateDirectory(home);
                // The built program itself (not the test's shadow copy), with a registry of its own.
                var psi = new ProcessStartInfo("mono", "\"" + new Uri(typeof(MainForm).Assembly.CodeBase).LocalPath + "\" " + file) { UseShellExecute = false };
                psi.EnvironmentVariables["HOME"] = home;
                using (Process p = Process.Start(psi))
                {
                    // It opens the port that only the file names.
                    var find = new ProcessStartInfo("find", "-L /proc/" + p.Id + "/fd -samefile " + pty.A) { UseShellExecute = false, RedirectStandardOutput = true };
                    // Polled for up to 30000 ms, since the new process has to start and load the
                    // file first.
                    bool opened = Ui.WaitFor(() =>
                    {
                        using (Process q = Process.Start(find))
                        {
                            return q.StandardOutput.ReadToEnd().Length > 0;
                        }
                    }, 30000);
                    // The process is killed before the assert, so a failed check does not leave it
                    // running.
                    if (!p.HasExited)
                    {
                        p.Kill();
                    }
                    Assert.True(opened);
                }
            }
        }

        [Fact]
        public void AFileThatIsNotASettingsFileIsRefused()
        {
            using (App app = Ui.Fresh())
            {
                string file = "/tmp/ct_set_other.cts", error = null;
                // The root is html rather than the settings root, even though it holds a
                // well-formed DisplayMode setting, and the load must refuse the file as a whole.
                File.WriteAllText(file, "<?xml version=\"1.0\"?><html><Setting Name=\"DisplayMode\" Value=\"1\"/></html>");
                Ui.OnDialog<ErrorForm>(e => { error = Ui.AllText(e); e.Close(); });
                Ui.AnswerFileDialog(file);
                Ui.Click(app.Main, "loadSettingsToolStripMenuItem");
                Assert.Contains("Unable to load the settings.", error);
                // Hex is still off, so the DisplayMode of 1 was not applied.
                Assert.False(Hex(app.Main));
            }
        }

        [Fact]
        public void ColorsAndFontsChangesTheTerminalsColoursAndFont()
        {
            using (App app = Ui.Fresh())
            {
                MainForm main = app.Main;
                ChangeStyle(main);
                Assert.Equal(Fg.ToArgb(), Data(main).ForeColor.ToArgb());
                Assert.Equal(Bg.ToArgb(), Data(main).BackColor.ToArgb());
                // The command colour is shown on the same background.
                Assert.Equal(Bg.ToArgb(), main.Terminal.GetStylePaletteEntry(MainForm.ECHOED_STYLE_INDEX).BackColor.ToArgb());
                // Name and size are joined in the same way as in the answer to the font dialog.
                Assert.Equal("DejaVu Sans Mono 14", main.Terminal.Font.Name + " " + main.Terminal.Font.Size);
            }
        }

        [Fact]
        public void AHistorySizeOf3KeepsTheLast3Commands()
        {
            using (App app = Ui.Fresh())
            using (PtyPair pty = new PtyPair("sethist"))
            {
                MainForm main = app.Main;
                SerialTests.Connect(main, pty.A);
                Enter(main, "c1", "c2", "c3", "c4", "c5");
                Ui.OnDialog<OtherPreferencesForm>(f =>
                {
                    Ui.Find<TextBox>(f, "HistorySizeTextBox").Text = "3";
                    Ui.Find<Button>(f, "OKButton").PerformClick();
                });
                // Lowering the size to 3 trims the history at once, dropping the oldest entries,
                // c1 and c2.
                Ui.Click(main, "otherPreferencesToolStripMenuItem");
                Assert.Equal(new[] { "c3", "c4", "c5" }, History(main));
                Enter(main, "c6");
                // A new command then pushes out the oldest entry left, c3.
                Assert.Equal(new[] { "c4", "c5", "c6" }, History(main));
            }
        }

        [Fact]
        public void AWordInANumberFieldIsRefusedWithAMessage()
        {
            using (App app = Ui.Fresh())
            {
                var texts = Ui.AnswerMessageBoxes("OK");
                Ui.OnDialog<OtherPreferencesForm>(f =>
                {
                    Ui.Find<TextBox>(f, "HistorySizeTextBox").Text = "three";
                    Ui.Find<Button>(f, "OKButton").PerformClick();
                    // The dialog stays open after the refusal, so it is cancelled to return.
                    Ui.Find<Button>(f, "CancelButton1").PerformClick();
                });
                Ui.Click(app.Main, "otherPreferencesToolStripMenuItem");
                Assert.Contains("'Command history size' must be a whole number of zero or more.", texts.Single());
                // maxCommandHistoryCount keeps 30, the value a fresh start has.
                Assert.Equal(30, app.Main.maxCommandHistoryCount);
            }
        }

        [Fact]
        public void ExitKeepsTheColoursTheFontAndTheHistoryForTheNextStart()
        {
            using (App app = Ui.Fresh())
            {
                Ui.Find<ComboBox>(app.Main, "CommandBox").Items.Add("ATZ");
                ChangeStyle(app.Main);
                // Exit is what stores the colours, the font and the history.
                Ui.Click(app.Main, "exitToolStripMenuItem");
            }
            // StartMainForm is used here instead of Fresh, and the checks expect what the run
            // above stored.
            using (App app = Ui.StartMainForm())
            {
                Assert.Equal(Fg.ToArgb(), Data(app.Main).ForeColor.ToArgb());
                Assert.Equal("DejaVu Sans Mono 14", app.Main.Terminal.Font.Name + " " + app.Main.Terminal.Font.Size);
                Assert.Equal(new[] { "ATZ" }, History(app.Main));
            }
        }
    }
}
