/*
 * Tests the terminal over serial connections, opening pty.A as the port through the New Connection
 * dialog and using pty.Read and pty.Write to play the device at the far end. Connect, Type, Key
 * and Shows are shared helpers, also used by SettingsTests: they open a port with the dialog's
 * defaults, raise key events through Ui.Call, and poll the terminal's text until something
 * appears. Each test owns an App from Ui.Fresh and, in most cases, a PtyPair, and disposes both
 * when it ends. Some tests read the controls' internals by field name.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ClearTerminal.Tests
{
    /// <summary>
    /// Serial connections, commands and display, over a socat pair of pseudo-terminals.
    /// </summary>
    public class SerialTests
    {
        /// <summary>
        /// Connection → New Connection on this port with the dialog's defaults (115200-8-N-1).
        /// </summary>
        internal static void Connect(MainForm main, string port)
        {
            // The answer is registered before the menu click. Only the port text is set, so the
            // other fields keep the dialog's defaults.
            Ui.OnDialog<NewConnectionForm>(f =>
            {
                Ui.Find<ComboBox>(f, "PortComboBox").Text = port;
                Ui.Find<Button>(f, "OKButton").PerformClick();
            });
            Ui.Click(main, "newConnectionToolStripMenuItem");
            // Checking Connected here makes every test that uses this helper fail at once if the
            // port did not open.
            Assert.True(main.Connected);
        }

        /// <summary>
        /// Types the text into a control, a key press at a time.
        /// </summary>
        internal static void Type(Control c, string text)
        {
            foreach (char ch in text)
            {
                // Each character goes through OnKeyPress as if typed. '\r' is how the tests press
                // Enter in the command box.
                Ui.Call(c, "OnKeyPress", new KeyPressEventArgs(ch));
            }
        }

        internal static void Key(Control c, Keys key)
        {
            // Raises only OnKeyDown, with no key press or key up after it.
            Ui.Call(c, "OnKeyDown", new KeyEventArgs(key));
        }

        internal static bool Shows(MainForm main, string text)
        {
            // Received data reaches the screen from the port's reader thread, so the text is
            // polled with WaitFor rather than read once. False means the text never appeared.
            return Ui.WaitFor(() => Ui.TerminalText(main).Contains(text));
        }

        [Fact]
        public void NewConnectionOpensThePortAndEnterSendsTheCommandWithACR()
        {
            using (App app = Ui.Fresh())
            using (PtyPair pty = new PtyPair("cmd"))
            {
                MainForm main = app.Main;
                Connect(main, pty.A);
                // The status reads as the port followed by 115200 baud, 8 data bits, no parity and
                // 1 stop bit, with a trailing space.
                Assert.Equal(pty.A + ": 115200-8-N-1 ", Ui.Find<Label>(main, "StatusLabel").Text);
                Assert.True(Ui.Find<Label>(main, "DSRLabel").Visible && Ui.Find<Label>(main, "RINGLabel").Visible);

                ComboBox box = Ui.Find<ComboBox>(main, "CommandBox");
                box.Text = "AT";
                // Enter sends the text with a carriage return added, so exactly three bytes
                // arrive: 'A', 'T', '\r'. The command becomes the first history item, and the box
                // is emptied.
                Type(box, "\r");
                Assert.Equal("AT\r", pty.Read(3));
                Assert.Equal("AT", box.Items[0]);
                Assert.Equal("", box.Text);

                // Keys typed in the terminal go out one at a time, as they are.
                Type(main.Terminal, "x");
                // No carriage return follows a key typed in the terminal, so a single byte is
                // read.
                Assert.Equal("x", pty.Read(1));

                // A letter that is also a menu's mnemonic takes a typed key's way in: the
                // control's pre-processing must leave it to the terminal, not to the menus.
                Message t = Message.Create(main.Terminal.Handle, 0x0102 /* WM_CHAR */, (IntPtr)'t', IntPtr.Zero);
                // 0x0102 carries the character in wParam. If pre-processing reported it as
                // processed, it would not reach WndProc in normal running. Here it is then
                // delivered by hand, and one 't' must reach the far end.
                Assert.NotEqual(PreProcessControlState.MessageProcessed, main.Terminal.PreProcessControlMessage(ref t));
                Ui.Call(main.Terminal, "WndProc", t);
                Assert.Equal("t", pty.Read(1));
            }
        }

        [Fact]
        public void ReceivedDataIsShownInEachDisplayMode()
        {
            using (App app = Ui.Fresh())
            using (PtyPair pty = new PtyPair("modes"))
            {
                MainForm main = app.Main;
                Connect(main, pty.A);
                pty.Write("OK\r\n");
                // In ASCII mode, the far end's CR LF shows as a single line break.
                Assert.True(Shows(main, "OK\n"));
                Ui.Click(main, "hexToolStripMenuItem");
                pty.Write("OK\r\n");
                // In hex, each byte is two digits and a space: O is 4F, K is 4B, CR is 0D, LF is
                // 0A.
                Assert.True(Shows(main, "4F 4B 0D 0A "));
                Ui.Click(main, "decimalToolStripMenuItem");
                pty.Write("OK\r\n");
                // Decimal mode pads each byte to three digits, so 79 becomes 079 and 13 becomes
                // 013.
                Assert.True(Shows(main, "079 075 013 010 "));
                Ui.Click(main, "mixedToolStripMenuItem");
                pty.Write("OK\r\n");
                // Mixed mode shows printable bytes as they are and control bytes as hex in braces.
                Assert.True(Shows(main, "OK{0D}{0A}"));
                // The display modes exclude each other, so choosing Mixed unticks Hex.
                Assert.False(((ToolStripMenuItem)Ui.Field(main, "hexToolStripMenuItem")).Checked);

                Ui.Click(main, "clearWindowAndBackbufferToolStripMenuItem");
                // Clearing the window and backbuffer removes every line written above.
                Assert.DoesNotContain("OK", Ui.TerminalText(main));
            }
        }

        [Fact]
        public void TheDevicesEchoOfACommandIsShownInTheCommandColour()
        {
            using (App app = Ui.Fresh())
            using (PtyPair pty = new PtyPair("echo"))
            {
                MainForm main = app.Main;
                Connect(main, pty.A);
                ComboBox box = Ui.Find<ComboBox>(main, "CommandBox");
                box.Text = "AT";
                Type(box, "\r");
                Assert.Equal("AT\r", pty.Read(3));
                // The device echoes the command with its CR and then answers. Waiting for OK
                // ensures that both lines are in the buffer.
                pty.Write("AT\r\r\nOK\r\n");
                Assert.True(Shows(main, "OK"));

                TerminalControl term = main.Terminal;
                // buff is a ring of lines indexed modulo MaxBufferLines, starting at lineOrigin.
                // In this fresh terminal the first line is the echoed 'AT' and the one after it is
                // 'OK'.
                Array buff = (Array)Ui.Field(term, "buff");
                int origin = (int)Ui.Field(term, "lineOrigin");
                object echoLine = buff.GetValue(origin % term.MaxBufferLines);
                object okLine = buff.GetValue((origin + 1) % term.MaxBufferLines);
                // The echo of a command that was sent takes the echoed style from its first
                // character, while the answer keeps the received-data style.
                Assert.Equal(MainForm.ECHOED_STYLE_INDEX, Ui.Call(echoLine, "StyleAt", 0));
                Assert.Equal(MainForm.RX_DATA_STYLE_INDEX, Ui.Call(okLine, "StyleAt", 0));
            }
        }

        [Fact]
        public void ATimestampStyleStampsEachNewLine()
        {
            using (App app = Ui.Fresh())
            using (PtyPair pty = new PtyPair("stamp"))
            {
                MainForm main = app.Main;
                Connect(main, pty.A);
                // This style puts [hh:mm:ss:mmm] before each line, with two digits each for hours,
                // minutes and seconds and three for milliseconds, as the patterns below require.
                Ui.Click(main, "TimestampMenuItem_Style3");
                pty.Write("one\r\ntwo\r\n");
                Assert.True(Shows(main, "two"));
                // The split is on '\n' because the terminal's text ends each line with a bare LF.
                string[] lines = Ui.TerminalText(main).Split('\n');
                Assert.Matches(@"^\[\d\d:\d\d:\d\d:\d\d\d\] one$", lines[0]);
                Assert.Matches(@"^\[\d\d:\d\d:\d\d:\d\d\d\] two$", lines[1]);
            }
        }

        [Fact]
        public void SaveBufferToFileWritesTheLinesShown()
        {
            using (App app = Ui.Fresh())
            using (PtyPair pty = new PtyPair("save"))
            {
                MainForm main = app.Main;
                string file = Path.Combine(Path.GetTempPath(), "ct_buffer.txt");
                File.Delete(file);
                Connect(main, pty.A);
                pty.Write("first\r\nsecond\r\n");
                Assert.True(Shows(main, "second"));
                Ui.AnswerFileDialog(file);
                Ui.Click(main, "saveBufferToFileToolStripMenuItem");
                // The third, empty entry shows that the empty line after the last line break is
                // saved too.
                Assert.Equal(new[] { "first", "second", "" }, File.ReadAllLines(file));
            }
        }

        [Fact]
        public void AutoScrollPausesAndResumesWithTheButtonAndTheKeys()
        {
            using (App app = Ui.Fresh())
            {
                MainForm main = app.Main;
                TerminalControl term = main.Terminal;
                // Two hundred lines are more than the window shows, so there is room to scroll.
                for (int i = 0; i < 200; ++i)
                {
                    term.WriteLine("line " + i);
                }
                Button button = Ui.Find<Button>(main, "AutoScrollButton");
                // The button pauses auto-scroll and switches its tooltip to the resume text.
                // Escape in the terminal turns auto-scroll back on.
                button.PerformClick();
                Assert.False(term.AutoScrollOnNewData);
                Assert.Equal("Resume Auto Scroll", ((ToolTip)Ui.Field(main, "AutoScrollTooltip")).GetToolTip(button));
                Key(term, Keys.Escape);
                Assert.True(term.AutoScrollOnNewData);

                // AutoScrollPosition.Y is zero at the top and negative further down, so scrolling
                // up with PageUp raises it above bottom.
                int bottom = term.AutoScrollPosition.Y;
                Key(term, Keys.PageUp);
                Assert.False(term.AutoScrollOnNewData);
                Assert.True(term.AutoScrollPosition.Y > bottom);
                // Escape in the command box also resumes auto-scroll, not only Escape in the
                // terminal.
                Key(Ui.Find<ComboBox>(main, "CommandBox"), Keys.Escape);
                Assert.True(term.AutoScrollOnNewData);

                Ui.Click(main, "scrollToBeginningToolStripMenuItem");
                Assert.Equal(0, term.AutoScrollPosition.Y);
                Ui.Click(main, "scrollToEndToolStripMenuItem");
                Assert.Equal(bottom, term.AutoScrollPosition.Y);
            }
        }

        [Fact]
        public void CloseAndOpenAgainThenTheFarEndGoingAwayShowsAnError()
        {
            using (App app = Ui.Fresh())
            using (PtyPair pty = new PtyPair("close"))
            {
                MainForm main = app.Main;
                Connect(main, pty.A);
                // Closing a connected port asks for confirmation first, and this answers Yes.
                Ui.OnDialog<ConfirmationForm>(f => Ui.Find<Button>(f, "YesButton").PerformClick());
                Ui.Click(main, "openCloseToolStripMenuItem");
                Assert.False(main.Connected);
                // The menu item changes to &Open, with the & marking its mnemonic letter.
                Assert.Equal("&Open", ((ToolStripMenuItem)Ui.Field(main, "openCloseToolStripMenuItem")).Text);
                Ui.Click(main, "openCloseToolStripMenuItem");
                Assert.True(main.Connected);

                // Killing the far end makes the port's reader fail. That error, not a user's
                // Close, ends the connection, and the status is polled because the message arrives
                // from the reader thread.
                pty.Kill();
                Label status = Ui.Find<Label>(main, "StatusLabel");
                Assert.True(Ui.WaitFor(() => status.Text == "1: Connection has been terminated. (click to dismiss)"));
                Assert.False(main.Connected);
                // Clicking the status dismisses the message, leaving the port settings followed by
                // (not connected).
                Ui.Call(status, "OnClick", EventArgs.Empty);
                Assert.Equal(pty.A + ": 115200-8-N-1  (not connected)", status.Text);
            }
        }

        [Fact]
        public void ASynchronousWriteEndsWhenTheFarEndGoesAwayWithDataStillQueued()
        {
            using (App app = Ui.Fresh())
            using (PtyPair pty = new PtyPair("gone"))
            {
                Connect(app.Main, pty.A);
                BaseConnection connection = app.Main.Connection;
                bool? sent = null;
                // More than the transmit ring holds; nobody reads, so the device end fills up.
                System.Threading.Thread writer = new System.Threading.Thread(() =>
                    sent = connection.WriteDataSync(new byte[1 << 20], new System.Threading.ManualResetEvent(false)));
                writer.IsBackground = true;
                writer.Start();
                // Pumping the UI for 500 ms lets the write get under way and block before the far
                // end goes.
                Ui.Pump(500);
                pty.Kill();
                // Once the far end is gone, the write must return with false rather than wait for
                // its queued data to drain.
                Assert.True(Ui.WaitFor(() => sent != null), "the write still waits");
                Assert.False(sent.Value);
            }
        }

        [Fact]
        public void APortThatDoesNotExistShowsAnErrorAndNoConnection()
        {
            using (App app = Ui.Fresh())
            {
                MainForm main = app.Main;
                string error = null;
                Ui.OnDialog<NewConnectionForm>(f =>
                {
                    // The error form appears while New Connection is still open, so it is answered
                    // from inside that dialog's handler, which then cancels the dialog.
                    Ui.OnDialog<ErrorForm>(e => { error = Ui.AllText(e); e.Close(); Ui.Find<Button>(f, "CancelButton1").PerformClick(); });
                    Ui.Find<ComboBox>(f, "PortComboBox").Text = "/tmp/ct_no_such_port";
                    Ui.Find<Button>(f, "OKButton").PerformClick();
                });
                Ui.Click(main, "newConnectionToolStripMenuItem");
                Assert.Contains("Unable to open", error);
                // A failed open leaves no connection object at all, and the status says so.
                Assert.Null(main.Connection);
                Assert.Equal("No connection", Ui.Find<Label>(main, "StatusLabel").Text);
            }
        }

        [Fact]
        public void ClearCommandHistoryEmptiesTheList()
        {
            using (App app = Ui.Fresh())
            {
                MainForm main = app.Main;
                ComboBox box = Ui.Find<ComboBox>(main, "CommandBox");
                box.Items.Add("AT");
                // Clearing the history asks first, so Yes is queued before the click.
                Ui.AnswerMessageBoxes("Yes");
                Ui.Click(main, "clearCommandHistoryToolStripMenuItem");
                Assert.Empty(box.Items);
            }
        }
    }
}
