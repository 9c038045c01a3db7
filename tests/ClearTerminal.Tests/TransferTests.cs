/*
 * These tests send a file through Transfer → Send File over a socat pty pair. At the device end,
 * either the test reads the bytes itself or socat runs rx in /tmp to write the received file. Send
 * queues handlers for the modal send dialog and the progress window before clicking the menu.
 * SendFile then waits inside the progress window for the transfer to end, reads four of its fields
 * and clicks Close. Test data comes from a Random seeded with its length, so the same size gives
 * the same bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ClearTerminal.Tests
{
    /// <summary>
    /// Transfer → Send File (raw, XMODEM, XMODEM-1K) with its progress window, and Edit → Paste.
    /// </summary>
    public class TransferTests
    {
        /// <summary>
        /// Every sending test rewrites this one file before it sends; tests do not run in parallel.
        /// </summary>
        private const string Source = "/tmp/ct_xmsrc.bin";

        private static byte[] Data(int n)
        {
            byte[] b = new byte[n];
            // Seeding with n makes the content fixed for a given length, e.g. Data(3000) gives the
            // same 3000 bytes on every call.
            new Random(n).NextBytes(b);
            return b;
        }

        /// <summary>
        /// Transfer → Send File with this file and protocol radio button; inWindow runs in the
        /// progress window.
        /// </summary>
        private static void Send(MainForm main, string radio, bool noScreen, Action<TransferMonitorForm> inWindow)
        {
            // This handler fills in the send dialog and clicks OK. It is registered before the
            // menu click because the dialog is modal and the click does not return while it is
            // open.
            Ui.OnDialog<SendFileForm>(f =>
            {
                Ui.Find<TextBox>(f, "FileNameTextBox").Text = Source;
                Ui.Find<RadioButton>(f, radio).Checked = true;
                f.DisableScreenCheckbox.Checked = noScreen;
                Ui.Find<Button>(f, "OKButton").PerformClick();
            });
            // T is inferred as TransferMonitorForm, so this handler waits for the progress window
            // and ignores the send dialog.
            Ui.OnDialog(inWindow);
            Ui.Click(main, "sendFileToolStripMenuItem");
        }

        /// <summary>
        /// Waits in the progress window for the end, then clicks Close; gives the window's title,
        /// last error, error checking and packet.
        /// </summary>
        private static string[] SendFile(MainForm main, string radio, bool noScreen = false, Action during = null)
        {
            string[] shown = null;
            Send(main, radio, noScreen, m =>
            {
                Button close = Ui.Find<Button>(m, "MyCancelButton");
                // The button text changing to Close marks the end of the transfer. If that does
                // not happen within 30 s, a Yes answer is queued for the cancel question that
                // clicking the still-running button raises, so the window can still close.
                if (!Ui.WaitFor(() => close.Text == "Close", 30000))
                {
                    Ui.AnswerMessageBoxes("Yes");
                }
                // during runs while the progress window is still open and before its fields are
                // read.
                if (during != null) during();
                // The order is title, last error, error checking, then packet, and the tests
                // compare against that order.
                shown = new[] { m.Text, Ui.Find<TextBox>(m, "LastErrorTextBox").Text,
                    Ui.Find<TextBox>(m, "ErrorCheckingTextBox").Text, Ui.Find<TextBox>(m, "PacketTextBox").Text };
                close.PerformClick();
            });
            return shown;
        }

        /// <summary>
        /// Opens and closes the menu, as a user does before clicking one of its items.
        /// </summary>
        private static void Open(MainForm main, string menu)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)Ui.Field(main, menu);
            // Showing the drop-down lets whatever the menu does on opening run before an item's
            // Enabled state is read.
            item.ShowDropDown();
            Ui.Pump(50);
            item.HideDropDown();
        }

        private static bool Enabled(MainForm main, string item)
        {
            return ((ToolStripMenuItem)Ui.Field(main, item)).Enabled;
        }

        /// <summary>
        /// The -c flag makes rx ask for CRC-16. 3000 bytes take 24 blocks of 128 or 3 of 1024, and
        /// the packet field ends one past that: 25 or 4.
        /// </summary>
        [Theory]
        [InlineData("XModemRadio", "", "Checksum", "XMODEM transfer", "25")]
        [InlineData("XModemRadio", "-c", "CRC-16", "XMODEM transfer", "25")]
        [InlineData("XModem1KRadio", "-c", "CRC-16", "XMODEM-1K transfer", "4")]
        public void SendFileByXModemArrivesWholeAtRx(string radio, string rxFlag, string check, string via, string endPacket)
        {
            byte[] data = Data(3000);
            File.WriteAllBytes(Source, data);
            string got = "/tmp/ct_xmgot.bin";
            // A file left by an earlier run is removed so it cannot satisfy the wait for the
            // received file.
            File.Delete(got);
            // socat's far end runs rx in /tmp with a 3 s startup delay and its stderr discarded,
            // writing ct_xmgot.bin.
            using (App app = Ui.Fresh())
            using (PtyPair pty = new PtyPair("xm", "\"SYSTEM:cd /tmp && exec rx -q --delay-startup 3 " + rxFlag + " ct_xmgot.bin 2>/dev/null\""))
            {
                SerialTests.Connect(app.Main, pty.A);
                Assert.Equal(new[] { "Success via " + via, "Success!", check, endPacket }, SendFile(app.Main, radio));
                // 24 blocks of 128 or 3 of 1024: 3072 bytes, the last block padded with 0x1A.
                Assert.True(Ui.WaitFor(() => File.Exists(got) && new FileInfo(got).Length >= 3072, 5000));
                // The padding is 3072 − 3000 = 72 bytes of 0x1A after the sent data.
                Assert.Equal(data.Concat(Enumerable.Repeat((byte)0x1A, 72)), File.ReadAllBytes(got));
            }
        }

        [Fact]
        public void AnEmptyFileByXModemEndsWithAnEmptyFileAtRx()
        {
            File.WriteAllBytes(Source, new byte[0]);
            string got = "/tmp/ct_xmempty.bin";
            File.Delete(got);
            using (App app = Ui.Fresh())
            using (PtyPair pty = new PtyPair("xmempty", "\"SYSTEM:cd /tmp && exec rx -q --delay-startup 3 -c ct_xmempty.bin 2>/dev/null\""))
            {
                SerialTests.Connect(app.Main, pty.A);
                // Only the title and last error are compared; the check and packet fields are left
                // out for an empty file.
                Assert.Equal(new[] { "Success via XMODEM transfer", "Success!" }, SendFile(app.Main, "XModemRadio").Take(2));
                Assert.True(Ui.WaitFor(() => File.Exists(got), 5000));
                // rx must still create the file, with no bytes in it.
                Assert.Empty(File.ReadAllBytes(got));
            }
        }

        [Fact]
        public void SendFileRawArrivesByteForByteOnTheDevice()
        {
            byte[] data = Data(3000);
            File.WriteAllBytes(Source, data);
            using (App app = Ui.Fresh())
            using (PtyPair pty = new PtyPair("xmraw"))
            {
                SerialTests.Connect(app.Main, pty.A);
                // The flag starts true so the later assertion also fails if during never ran.
                bool inhibited = true;
                // 1% blocks: 100 blocks of 30 bytes.
                Assert.Equal(new[] { "Success via raw binary transfer", "Success!", "none", "101" },
                    SendFile(app.Main, "RawRadio", false, () => inhibited = app.Main.Connection.InhibitAsyncRX));
                Assert.False(inhibited, "screen updates go on without the box");
                // A raw send passes the bytes through unchanged, so the device end reads exactly
                // the 3000 bytes that were written.
                Assert.Equal(data, pty.ReadBytes(3000));
            }
        }

        [Fact]
        public void DisableScreenUpdatesHoldsBackWhatIsReceivedWhileTheProgressWindowIsOpen()
        {
            File.WriteAllText(Source, "abc");
            using (App app = Ui.Fresh())
            using (PtyPair pty = new PtyPair("xmquiet"))
            {
                MainForm main = app.Main;
                SerialTests.Connect(main, pty.A);
                bool inhibited = false;
                // Passing true ticks DisableScreenCheckbox, which must set InhibitAsyncRX while
                // the window is open.
                SendFile(main, "RawRadio", true, () =>
                {
                    inhibited = main.Connection.InhibitAsyncRX;
                    // Text arrives while the progress window is open; pumping for 300 ms gives the
                    // program time to receive it.
                    pty.Write("during\r\n");
                    Ui.Pump(300);
                });
                Assert.True(inhibited);
                Assert.Equal("abc", pty.Read(3));
                // Text received while screen updates were held back must not reach the terminal.
                Assert.DoesNotContain("during", Ui.TerminalText(main));
                // Closing the window must clear the inhibit flag, so later text shows again.
                Assert.False(main.Connection.InhibitAsyncRX);
                pty.Write("after\r\n");
                Assert.True(SerialTests.Shows(main, "after"));
            }
        }

        [Fact]
        public void CancelStopsAnXModemSendThatTheReceiverNeverAnswers()
        {
            // No rx runs at the far end, so nothing ever answers the XMODEM sender.
            File.WriteAllBytes(Source, Data(3000));
            using (App app = Ui.Fresh())
            using (PtyPair pty = new PtyPair("xmcancel"))
            {
                SerialTests.Connect(app.Main, pty.A);
                string title = null, error = null;
                int askedOnNo = 0;
                System.Collections.Generic.List<string> asked = null;
                Send(app.Main, "XModemRadio", false, m =>
                {
                    // The pause lets the sender start waiting for the receiver before the cancel
                    // click.
                    Ui.Pump(500);
                    Button cancel = Ui.Find<Button>(m, "MyCancelButton");
                    // No keeps the transfer going (asked once; a second question gets No too).
                    asked = Ui.AnswerMessageBoxes("No", "No");
                    cancel.PerformClick();
                    Ui.Pump(300);
                    // The question count is kept only if the window is still open and the button
                    // still reads &Cancel, which shows that No kept the transfer going; otherwise
                    // -1 fails the assertion.
                    askedOnNo = (m.Visible && cancel.Text == "&Cancel") ? asked.Count : -1;
                    // This drops the unused second No handler so it cannot answer the next
                    // question.
                    Ui.CancelDialogs();
                    // A new list makes asked hold only the question that Yes answers.
                    asked = Ui.AnswerMessageBoxes("Yes");
                    cancel.PerformClick();
                    title = m.Text;
                    error = Ui.Find<TextBox>(m, "LastErrorTextBox").Text;
                });
                Assert.Equal(1, askedOnNo);
                Assert.Contains("Cancel the transfer?", Assert.Single(asked));
                Assert.Equal("Failure via XMODEM transfer", title);
                Assert.Equal("Transfer cancelled.", error);
                // The receiver is told too: CAN CAN.
                Assert.Equal("\x18\x18", pty.Read(2));
            }
        }

        [Fact]
        public void SelectAllCopyThenPasteSendsTheCopiedTextToTheDevice()
        {
            using (App app = Ui.Fresh())
            using (PtyPair pty = new PtyPair("xmpaste"))
            {
                MainForm main = app.Main;
                SerialTests.Connect(main, pty.A);
                pty.Write("hello\r\nworld");
                Assert.True(SerialTests.Shows(main, "world"));
                // The clipboard is emptied so Paste starts disabled.
                Clipboard.Clear();
                Open(main, "editToolStripMenuItem");
                // With nothing selected, Copy is disabled.
                Assert.False(Enabled(main, "copyToolStripMenuItem"));
                Assert.False(Enabled(main, "pasteToHostToolStripMenuItem"));

                Ui.Click(main, "selectAllToolStripMenuItem");
                Open(main, "editToolStripMenuItem");
                Ui.Click(main, "copyToolStripMenuItem");
                Open(main, "editToolStripMenuItem");
                Assert.True(Enabled(main, "pasteToHostToolStripMenuItem"));
                Ui.Click(main, "pasteToHostToolStripMenuItem");
                // "hello\r\nworld" is 5 + 2 + 5 = 12 bytes.
                Assert.Equal("hello\r\nworld", pty.Read(12));
            }
        }
    }
}
