using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ClearTerminal;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ClearTerminal.Tests
{
    /// <summary>
    /// Drives the program's windows the way a user does: menu clicks, keys, and answers to the
    /// dialogs that they open.
    /// </summary>
    internal static class Ui
    {
        /// <summary>
        /// Empties the program's registry settings; unless firstStart is set, the next start is
        /// not a first start.
        /// </summary>
        public static void ResetSettings(bool firstStart = false)
        {
            Registry.CurrentUser.DeleteSubKeyTree("Software\\GARBEREX", false);
            if (!firstStart)
            {
                Program.GARBEREXReg.SetKeyValue("FirstStartup", "no");
            }
        }

        /// <summary>
        /// Starts the main window as Program.Main does; disposing the result stops it.
        /// </summary>
        public static App StartMainForm()
        {
            Program.mainForm = new MainForm();
            Program.mainForm.Show();
            Pump(300);
            return new App(Program.mainForm);
        }

        /// <summary>
        /// Starts the main window on fresh settings that are not a first start.
        /// </summary>
        public static App Fresh()
        {
            ResetSettings();
            return StartMainForm();
        }

        /// <summary>
        /// The shown window of this type, or null.
        /// </summary>
        public static T FindOpen<T>() where T : Form
        {
            foreach (Form f in Application.OpenForms)
            {
                if (f is T && f.Visible)
                {
                    return (T)f;
                }
            }
            return null;
        }

        /// <summary>
        /// Pumps the message loop until cond holds or ms run out; returns cond's last answer.
        /// </summary>
        public static bool WaitFor(Func<bool> cond, int ms = 5000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!cond())
            {
                if (sw.ElapsedMilliseconds > ms)
                {
                    return false;
                }
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        public static void Pump(int ms)
        {
            WaitFor(() => false, ms);
        }

        /// <summary>
        /// Runs act, once, on the next shown window that match accepts (a modal dialog runs its
        /// own message loop, so this is done from a timer).
        /// </summary>
        private static readonly System.Collections.Generic.List<System.Windows.Forms.Timer> waiting = new System.Collections.Generic.List<System.Windows.Forms.Timer>();

        public static void OnDialog(Func<Form, bool> match, Action<Form> act)
        {
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
            t.Interval = 50;
            t.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (f.Visible && match(f))
                    {
                        t.Stop();
                        waiting.Remove(t);
                        act(f);
                        return;
                    }
                }
            };
            waiting.Add(t);
            t.Start();
        }

        public static void OnDialog<T>(Action<T> act) where T : Form
        {
            OnDialog(f => f is T, f => act((T)f));
        }

        /// <summary>
        /// Answers the next message boxes, in turn, with the buttons of these texts; the list
        /// gets each box's text.
        /// </summary>
        public static System.Collections.Generic.List<string> AnswerMessageBoxes(params string[] buttons)
        {
            System.Collections.Generic.List<string> texts = new System.Collections.Generic.List<string>();
            Answer(buttons, 0, texts);
            return texts;
        }

        private static void Answer(string[] buttons, int i, System.Collections.Generic.List<string> texts)
        {
            if (i == buttons.Length)
            {
                return;
            }
            OnDialog(f => f.GetType().FullName.Contains("MessageBox") && f.DialogResult == DialogResult.None, f =>
            {
                texts.Add(AllText(f));
                Answer(buttons, i + 1, texts);
                foreach (Control c in f.Controls)
                {
                    if (c is Button && c.Text.Replace("&", "") == buttons[i])
                    {
                        ((Button)c).PerformClick();
                        return;
                    }
                }
                f.Close();
            });
        }

        /// <summary>
        /// Answers the next open or save file dialog with this path, as a user types it in
        /// Mono's file dialog and clicks its Open/Save button; then runs afterClick, if given,
        /// before the dialog returns.
        /// </summary>
        public static void AnswerFileDialog(string path, Action afterClick = null)
        {
            OnDialog(f => f.GetType().Name == "DialogForm", f =>
            {
                object dialog = Field(f, "owner");
                ((ComboBox)Field(dialog, "fileNameComboBox")).Text = path;
                ((Button)Field(dialog, "openSaveButton")).PerformClick();
                afterClick?.Invoke();
            });
        }

        /// <summary>
        /// The text of a window and of all its controls (Mono's message box paints its text, so
        /// its field is read too).
        /// </summary>
        public static string AllText(Control root)
        {
            string s = root.Text + "\n";
            FieldInfo msg = root.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            if (msg != null)
            {
                s += msg.GetValue(root) + "\n";
            }
            foreach (Control c in root.Controls)
            {
                s += AllText(c);
            }
            return s;
        }

        /// <summary>
        /// Clicks the named menu item of a form (a private designer field).
        /// </summary>
        public static void Click(Form form, string menuItem)
        {
            ((ToolStripMenuItem)Field(form, menuItem)).PerformClick();
        }

        public static object Field(object obj, string name)
        {
            for (Type t = obj.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (f != null)
                {
                    return f.GetValue(obj);
                }
            }
            throw new MissingFieldException(obj.GetType().Name, name);
        }

        public static object Call(object obj, string name, params object[] args)
        {
            for (Type t = obj.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (m != null)
                {
                    return m.Invoke(obj, args);
                }
            }
            throw new MissingMethodException(obj.GetType().Name, name);
        }

        public static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// All the lines that the terminal holds.
        /// </summary>
        public static string TerminalText(MainForm form)
        {
            string s = "";
            for (int i = 0; i < form.Terminal.NumLines; ++i)
            {
                s += form.Terminal.GetLineDataAt(i) + "\n";
            }
            return s;
        }

        /// <summary>
        /// Stops waiting for the dialogs that OnDialog and the Answer methods wait for.
        /// </summary>
        public static void CancelDialogs()
        {
            foreach (System.Windows.Forms.Timer t in waiting)
            {
                t.Stop();
            }
            waiting.Clear();
        }

        /// <summary>
        /// Closes the main window without the exit questions or a settings write.
        /// </summary>
        public static void Stop(MainForm form)
        {
            CancelDialogs();
            if (form.Connected)
            {
                form.Connection.Disconnect();
            }
            form.Dispose();
            Pump(50);
        }
    }

    /// <summary>
    /// A started main window; disposing it closes the window without the exit questions or a
    /// settings write.
    /// </summary>
    internal sealed class App : IDisposable
    {
        public readonly MainForm Main;

        public App(MainForm main)
        {
            Main = main;
        }

        public void Dispose()
        {
            Ui.Stop(Main);
        }
    }

    /// <summary>
    /// A socat pair of pseudo-terminals: the program opens A, the test plays the device on B.
    /// </summary>
    internal sealed class PtyPair : IDisposable
    {
        public readonly string A, B;
        private readonly Process socat;
        private FileStream deviceIn, deviceOut;

        public PtyPair(string name, string farEnd = null)
        {
            A = "/tmp/ct_" + name + "_A";
            B = "/tmp/ct_" + name + "_B";
            File.Delete(A);
            File.Delete(B);
            string other = farEnd ?? ("pty,raw,echo=0,link=" + B);
            socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + A + " " + other) { UseShellExecute = false });
            Assert.True(Ui.WaitFor(() => File.Exists(A) && (farEnd != null || File.Exists(B)), 5000), "socat did not start");
        }

        /// <summary>
        /// The device end, opened on first use; reads and writes go through streams of their own
        /// (Mono's FileStream shares one buffer between them, and writes back what it has read).
        /// </summary>
        private FileStream Device(FileAccess access)
        {
            if (deviceIn == null)
            {
                deviceIn = new FileStream(B, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
                deviceOut = new FileStream(B, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            }
            return access == FileAccess.Read ? deviceIn : deviceOut;
        }

        public void Write(string text)
        {
            byte[] b = System.Text.Encoding.ASCII.GetBytes(text);
            Device(FileAccess.Write).Write(b, 0, b.Length);
            Device(FileAccess.Write).Flush();
        }

        /// <summary>
        /// Reads from the device end until count bytes have come, pumping the UI meanwhile.
        /// </summary>
        public string Read(int count, int ms = 5000)
        {
            byte[] got = ReadBytes(count, ms);
            return System.Text.Encoding.ASCII.GetString(got, 0, got.Length);
        }

        public byte[] ReadBytes(int count, int ms = 5000)
        {
            byte[] buf = new byte[count];
            int got = 0;
            FileStream d = Device(FileAccess.Read);
            Thread reader = new Thread(() =>
            {
                try
                {
                    while (got < count)
                    {
                        int n = d.Read(buf, got, count - got);
                        if (n <= 0) break;
                        got += n;
                    }
                }
                catch (IOException) { }
            });
            reader.IsBackground = true;
            reader.Start();
            Ui.WaitFor(() => !reader.IsAlive, ms);
            Array.Resize(ref buf, got);
            return buf;
        }

        public void Kill()
        {
            if (!socat.HasExited)
            {
                socat.Kill();
                socat.WaitForExit();
            }
        }

        public void Dispose()
        {
            Kill();
            foreach (FileStream d in new[] { deviceIn, deviceOut })
            {
                try { if (d != null) d.Dispose(); } catch (IOException) { }
            }
        }
    }
}
