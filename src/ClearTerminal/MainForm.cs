using System;
using System.Drawing;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Text;

namespace ClearTerminal
{
    /// <summary>
    /// The main terminal window.
    /// </summary>
    public class MainForm : System.Windows.Forms.Form
    {
        // Maximum number of errors to show to the user
        private const int MAX_NUMBER_OF_ERRORS_TO_SHOW_USER = 10;

        // Default size of the command history
        private const int DEFAULT_MAX_COMMAND_HISTORY = 30;

        // Default style indexes
        public const int ECHOED_STYLE_INDEX = 128;
        /// <summary>
        /// These are palette indexes used with SetStyle and SetStylePaletteEntry. The saved colours
        /// are read from, and written back to, these two entries.
        /// </summary>
        public const int RX_DATA_STYLE_INDEX = 129;

        // Default terminal control settings
        #region Default Terminal Control Settings
        public static Color DEFAULT_FG_COLOR = Color.White;
        public static Color DEFAULT_BG_COLOR = Color.Black;
        public static Color DEFAULT_COMMAND_COLOR = Color.Coral;
        public static Color DEFAULT_SELECTION_FG_COLOR = Color.White;
        public static Color DEFAULT_SELECTION_BG_COLOR = Color.DodgerBlue;
        /// <summary>
        /// This is set from the terminal's font on every settings load, before a stored font is
        /// tried.
        /// </summary>
        public static Font DEFAULT_FONT;
        #endregion

        /// <summary>
        /// This is true only on the launch that first writes the FirstStartup key. It selects
        /// default settings and the file association question.
        /// </summary>
        private bool firstRun = false;

        // We only have one system logger window, and that's right here.
        protected static SystemLogForm mySystemLogForm = null;

        // The currently active connection
        protected BaseConnection connection = null;

        // Number of command history entries to maintain; zero means none
        public int maxCommandHistoryCount = DEFAULT_MAX_COMMAND_HISTORY;

        // This list will track the errors we display in the status bar
        private ErrorList myErrorList = new ErrorList(MAX_NUMBER_OF_ERRORS_TO_SHOW_USER);

        // This is a general conversion buffer for associting bytes with ASCII chars
        // HACK warning: avoid allocations for performance reasons, but not thread safe!!!!
        private byte[] conversionBuff = new byte[80];

        // Chars to use when displaying numbers as hex
        private static byte[] hexChars = { 0x30, 0x31, 0x32, 0x33, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x41, 0x42, 0x43, 0x44, 0x45, 0x46 };

        // Handles remembering characters we've transmitted but haven't heard back (via
        // echo) from the terminal.
        private UnechoedChars unechoedQueue = new UnechoedChars();

        // Enumeration of possible TX/RX display modes
        private enum DisplayModeEnum
        {
            ASCII,                  // All RX data displayed as ASCII
            Hex,                    // RX data displayed as hexadecimal values
            Decimal,                // RX data displayed as decimal values
            Mixed,                  // Displays ASCII, but uses hex for non-printable
        }

        // Current display mode
        private DisplayModeEnum displayMode = DisplayModeEnum.ASCII;

        // Describes the different timestamping modes available
        protected enum TimestampModeEnum
        {
            None,               // no timestamps
            Full,               // full date-and-time timestamp, 24 hr
            FullAMPM,           // full date-and-time timestamp, 12 hr
            TimeOnlyAMPM,       // timestamps actual time-of-day, 12 hr
            TimeOnly,           // timestamps actual time-of-day, 24 hr
        }
        // Current timestamping mode
        private TimestampModeEnum timestampingMode = TimestampModeEnum.None;

        private Control lastControlWithFocus = null;            // used to remember who had the focus

        #region Windows Form Designer fields
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutClearTerminalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem systemLogToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private TerminalControl term;
        private System.Windows.Forms.PictureBox pictureBox1;
        private CustomTextLabel SloganLabel;
        private System.Windows.Forms.ToolStripMenuItem connectionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newConnectionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openCloseToolStripMenuItem;
        private CommandEntryComboBox CommandBox;
        private System.Windows.Forms.Label DCDLabel;
        private System.Windows.Forms.Label DSRLabel;
        private System.Windows.Forms.Label CTSLabel;
        private System.Windows.Forms.Label StatusLabel;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem displaymodeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aSCIIToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem hexToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem decimalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mixedToolStripMenuItem;
        private System.Windows.Forms.Label RINGLabel;
        private System.Windows.Forms.ToolStripMenuItem clearWindowAndBackbufferToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setStyleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem transferToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sendFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteToHostToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem checkForUpdatesToolStripMenuItem;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolStripMenuItem timestampingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem TimestampMenuItem_Off;
        private System.Windows.Forms.ToolStripMenuItem TimestampMenuItem_Style1;
        private System.Windows.Forms.ToolStripMenuItem TimestampMenuItem_Style2;
        private System.Windows.Forms.ToolStripMenuItem TimestampMenuItem_Style3;
        private System.Windows.Forms.ToolStripMenuItem TimestampMenuItem_Style4;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem otherPreferencesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveBufferToFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolTip AutoScrollTooltip;
        private System.Windows.Forms.Button AutoScrollButton;
        private System.Windows.Forms.ToolStripMenuItem clearCommandHistoryToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem saveSettingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem loadSettingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripMenuItem findToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem findNextToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem Invisible_Menu_Items;
        private System.Windows.Forms.ToolStripMenuItem scrollToBeginningToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem scrollToEndToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripMenuItem setClearTerminalFileAssociatesToolStripMenuItem;
        #endregion

        public MainForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Normally we have no connection when we start...
            CommandBox.Enabled = false;
            // These menu items stay hidden. They exist so that their shortcut keys, Ctrl+Home and
            // Ctrl+End, still work.
            Invisible_Menu_Items.Visible = false;

            // Dynamically set up the style for receiving incoming data
            term.SetStyle(RX_DATA_STYLE_INDEX);
            term.ClearBuffer();

            // Try to make sure that the combo box doesn't swallow mousewheel scroll events.
            CommandBox.MouseWheel += new MouseEventHandler(CommandBox_MouseWheel);

            // Create a slightly-faded-gray palette color for our slogan, 
            // then convert it to an actual color
            SloganLabel.ForeColor = Color.FromArgb(111, 109, 94);

            // Make a tooltip
            AutoScrollTooltip.SetToolTip(AutoScrollButton, "Pause Auto Scroll");

            // See what we can figure out from our data storage
            DoInitialSettings();

            // Go set everything up.
            UpdateScreen();
        }

        private void CommandBox_MouseWheel(object sender, MouseEventArgs e)
        {
            term.ScrollWithMouse(e);

            // Inform the Mouse Event Engine that this mouse event has been completely by scrollwheel so it stops it from going further to the object like the
            // command line and closing the dropdown box as it thinks this event has been imcomplete.
            HandledMouseEventArgs mouseEventExtended = (HandledMouseEventArgs)e;
            // Marking the wheel event as handled stops the combo box from also acting on it. The
            // terminal has already scrolled.
            mouseEventExtended.Handled = true;
        }

        /// <summary>
        /// Save the specified settings into the specified project storage.
        /// </summary>
        private void WriteSettingsToStorage(ISaveAndRestore storage, uint saveMask)
        {
            Logger.sysLog.LogInfo("Saving all settings to " + storage.ToString());

            // Save the command box history
            if ((saveMask & SaveSettingsForm.SAVEMASK_COMMAND_HISTORY) != 0)
            {
                int i = 0;
                for (; i < CommandBox.Items.Count; ++i)
                {
                    // Entries are written as CommandHistory_0, CommandHistory_1 and so on, in list
                    // order, so reloading restores the same order.
                    storage.SetKeyValue(Settings.COMMAND_HISTORY_BASE + i.ToString(), CommandBox.Items[i]);
                }
                // An empty entry right after the last item marks the end of the list. Loading
                // stops at the first empty or missing entry, so leftover higher-numbered entries
                // from an older, longer list are never read back.
                storage.SetKeyValue(Settings.COMMAND_HISTORY_BASE + CommandBox.Items.Count.ToString(), "");
            }

            // Save colors
            if ((saveMask & SaveSettingsForm.SAVEMASK_COLORS) != 0)
            {
                // Colours are stored as ARGB integers taken from the two palette entries and the
                // selection style. The loader rebuilds the same entries from them.
                Color myColor = term.GetStylePaletteEntry(RX_DATA_STYLE_INDEX).ForeColor;
                storage.SetKeyValue(Settings.FG_COLOR, myColor.ToArgb());

                myColor = term.GetStylePaletteEntry(RX_DATA_STYLE_INDEX).BackColor;
                storage.SetKeyValue(Settings.BG_COLOR, myColor.ToArgb());

                myColor = term.GetStylePaletteEntry(ECHOED_STYLE_INDEX).ForeColor;
                storage.SetKeyValue(Settings.COMMAND_COLOR, myColor.ToArgb());

                storage.SetKeyValue(Settings.SELECTION_FG_COLOR, term.SelectionStyle.ForeColor.ToArgb());
                storage.SetKeyValue(Settings.SELECTION_BG_COLOR, term.SelectionStyle.BackColor.ToArgb());
            }

            // Save font
            if ((saveMask & SaveSettingsForm.SAVEMASK_FONTS) != 0)
            {
                storage.SetKeyValue(Settings.FONT_NAME, term.Font.Name);
                // The font size is stored as a string, and the loader reads it back with
                // float.Parse. Both sides use the current culture's number format.
                storage.SetKeyValue(Settings.FONT_SIZE, term.Font.Size.ToString());
                storage.SetKeyValue(Settings.FONT_STYLE, (int)term.Font.Style);
            }

            // Save views
            if ((saveMask & SaveSettingsForm.SAVEMASK_VIEW_SETTINGS) != 0)
            {
                storage.SetKeyValue(Settings.TIMESTAMP_MODE, (int)timestampingMode);
                storage.SetKeyValue(Settings.DISPLAY_MODE, (int)displayMode);
                storage.SetKeyValue(Settings.LINEWRAPPING, (term.LineWrap) ? 1 : 0);
                storage.SetKeyValue(Settings.BUFFER_LINES, term.MaxBufferLines);
                storage.SetKeyValue(Settings.MAX_COMMAND_HISTORY, maxCommandHistoryCount);
                storage.SetKeyValue(Settings.MIN_VIRTUAL_ROWS, term.MinDimensions.Height);
                storage.SetKeyValue(Settings.MIN_VIRTUAL_COLS, term.MinDimensions.Width);
            }

            // Save current connection
            if ((saveMask & SaveSettingsForm.SAVEMASK_CONNECTION_SETTINGS) != 0 && connection != null)
            {
                // Make a note of the connection type, then get it to write its own specific settings
                storage.SetKeyValue(Settings.CONNECTION_TYPE, connection.DriverID);
                // The connection type is stored first, so the loader can pick the class to
                // construct before that class reads its own settings.
                connection.SaveSettingsToStorage(storage);
            }
        }

        /// <summary>
        /// Load the settings from the specified project storage.
        /// </summary>
        private void LoadSettingsFromStorage(ISaveAndRestore storage)
        {
            Logger.sysLog.LogInfo("Loading all settings from " + storage.ToString());

            // Get command history, if any
            int intValue;
            bool error;
            // The limit is read before the history so that the loop below caps the entries at the
            // stored value.
            intValue = storage.ReadInt(Settings.MAX_COMMAND_HISTORY, out error);
            if (!error)
            {
                maxCommandHistoryCount = intValue;
            }
            string str;
            int i = 0;
            // This is a do-while, so the first entry is always attempted. Later entries are read
            // only while i is below maxCommandHistoryCount.
            do
            {
                str = storage.ReadString(Settings.COMMAND_HISTORY_BASE + i.ToString());
                if (str == null || str.Length == 0)
                {
                    // All out of data to load...
                    break;
                }
                // The existing items are cleared only once at least one stored entry exists.
                // Storage without history therefore leaves the current list as it is.
                if (i == 0)
                {
                    CommandBox.Items.Clear();
                }
                CommandBox.Items.Add(str);
                ++i;
            }
            while (i < maxCommandHistoryCount);

            // Set up some temporary default colors in case we can't get 'em from storage
            Color myFGColor = DEFAULT_FG_COLOR;
            Color myBGColor = DEFAULT_BG_COLOR;
            Color myCommandColor = DEFAULT_COMMAND_COLOR;
            Color mySelectionFGColor = DEFAULT_SELECTION_FG_COLOR;
            Color mySelectionBGColor = DEFAULT_SELECTION_BG_COLOR;

            // Get some colors
            intValue = storage.ReadInt(Settings.BG_COLOR, out error);
            // The background colour is shared by the data and command styles. If it is missing,
            // neither style is changed.
            if (!error)
            {
                myBGColor = Color.FromArgb(intValue);
                // The data style is replaced only when both its background and foreground were
                // read. A lone foreground value is ignored.
                intValue = storage.ReadInt(Settings.FG_COLOR, out error);
                if (!error)
                {
                    myFGColor = Color.FromArgb(intValue);
                    term.SetStylePaletteEntry(RX_DATA_STYLE_INDEX, new Style(myFGColor, myBGColor));
                }
                intValue = storage.ReadInt(Settings.COMMAND_COLOR, out error);
                if (!error)
                {
                    myCommandColor = Color.FromArgb(intValue);
                    // The command style reuses the background just read. It is set even when the
                    // foreground key was missing.
                    term.SetStylePaletteEntry(ECHOED_STYLE_INDEX, new Style(myCommandColor, myBGColor));
                }
            }
            // The selection style is replaced only when both selection colours are present.
            intValue = storage.ReadInt(Settings.SELECTION_BG_COLOR, out error);
            if (!error)
            {
                mySelectionBGColor = Color.FromArgb(intValue);
                intValue = storage.ReadInt(Settings.SELECTION_FG_COLOR, out error);
                if (!error)
                {
                    mySelectionFGColor = Color.FromArgb(intValue);
                    term.SelectionStyle = new Style(mySelectionFGColor, mySelectionBGColor);
                }
            }

            // Kind-of-get the font, based on what's in our registry.
            DEFAULT_FONT = term.Font;            // fall back on whatever we ended up with...
            // The font is changed only when the name, the size and the style are all present. A
            // bad size string throws from float.Parse and is swallowed below, which keeps the
            // current font.
            try
            {
                str = storage.ReadString(Settings.FONT_NAME);
                if (str != null)
                {
                    string myName = str;
                    str = storage.ReadString(Settings.FONT_SIZE);
                    if (str != null)
                    {
                        float mySize = float.Parse(str);
                        intValue = storage.ReadInt(Settings.FONT_STYLE, out error);
                        if (!error)
                        {
                            FontStyle myStyle = (FontStyle)intValue;
                            term.Font = new Font(myName, mySize, myStyle);
                        }
                    }
                }
            }
            catch
            {
                // Ignore errors, if any; this is not a big deal, if we can't find those...
            }

            // The stored integer is cast straight to the enum with no range check here.
            TimestampModeEnum myNewTimestampMode = (TimestampModeEnum)storage.ReadInt(Settings.TIMESTAMP_MODE, out error);
            if (!error)
            {
                timestampingMode = myNewTimestampMode;
            }

            DisplayModeEnum myNewDisplayMode = (DisplayModeEnum)storage.ReadInt(Settings.DISPLAY_MODE, out error);
            if (!error)
            {
                displayMode = myNewDisplayMode;
            }

            // Update the display mode check boxes
            aSCIIToolStripMenuItem.Checked = (displayMode == DisplayModeEnum.ASCII);
            hexToolStripMenuItem.Checked = (displayMode == DisplayModeEnum.Hex);
            decimalToolStripMenuItem.Checked = (displayMode == DisplayModeEnum.Decimal);
            mixedToolStripMenuItem.Checked = (displayMode == DisplayModeEnum.Mixed);

            intValue = storage.ReadInt(Settings.LINEWRAPPING, out error);
            if (!error)
            {
                term.LineWrap = intValue != 0;
            }

            intValue = storage.ReadInt(Settings.BUFFER_LINES, out error);
            if (!error)
            {
                term.MaxBufferLines = intValue;
            }

            // This starts from the current dimensions, so a missing row or column value keeps its
            // current value rather than becoming zero.
            Size myMinVirtSize = term.MinDimensions;
            intValue = storage.ReadInt(Settings.MIN_VIRTUAL_ROWS, out error);
            if (!error)
            {
                myMinVirtSize.Height = intValue;
            }
            intValue = storage.ReadInt(Settings.MIN_VIRTUAL_COLS, out error);
            if (!error)
            {
                myMinVirtSize.Width = intValue;
            }
            term.MinDimensions = myMinVirtSize;

            // Get what we were doing before, if we were doing something
            str = storage.ReadString(Settings.CONNECTION_TYPE);
            // Without a ConnectionType entry, the current connection, if any, is kept untouched.
            if (str != null)
            {
                BaseConnection newConnection = null;

                // Only PelnotixSerialConnection is recognised here. Any other driver ID leaves
                // newConnection null, and nothing is changed.
                try
                {
                    // If we have a PELNOTIX serial connection, go create it
                    if (str.Equals(PelnotixSerialConnection.StaticDriverID))
                    {
                        newConnection = new PelnotixSerialConnection(storage);
                    }

                    // See what we ended up with, and if all is good, close whatever is there, and open the new connection
                    if (newConnection != null && ConfirmAndCloseConnection())
                    {
                        // The new connection replaces the old one only after
                        // ConfirmAndCloseConnection has closed the old one or found it already
                        // closed. If the user declines, the new object is dropped.
                        connection = newConnection;
                        // Handlers are attached before Connect, so a connection that fails to
                        // open here still shows its data when it is opened later.
                        SetupANewConnection();
                        connection.Connect();
                        UpdateScreen();
                    }
                }
                catch (Exception e)
                {
                    using (ErrorForm f = new ErrorForm("Unable to open the new connection.", e))
                    {
                        f.SetIgnoreButtonText("Ok");
                        f.ShowDialog();
                    }
                }
            }
        }

        protected void DoInitialSettings()
        {
            // See what our first start switch is (no harm if it doesn't exist) and set up the app accordingly
            if (Program.GARBEREXReg.KeyExists(RegistryIO.REG_FIRST_STARTUP))
            {
                // OK, we're just normal starting up...
                firstRun = false;
            }
            else
            {
                // This is the first time we've ever run, so save our settings so we don't do this again
                firstRun = true;
                // The marker is written before anything else, so the next launch takes the load
                // path even if this run ends early.
                Program.GARBEREXReg.SetKeyValue(RegistryIO.REG_FIRST_STARTUP, "no");
            }

            // Get the initial slogan value and update the title
            string str = Program.GARBEREXReg.ReadString("GARBEREXSlogan");
            if (str != null)
            {
                SloganLabel.Text = "ElviRio: " + str;
            }

            // Set up our initial colors & font settings
            if (firstRun)
            {
                // Set up some temporary default colors in case we can't get 'em from storage
                Color myFGColor = DEFAULT_FG_COLOR;
                Color myBGColor = DEFAULT_BG_COLOR;
                Color myCommandColor = DEFAULT_COMMAND_COLOR;
                Color mySelectionFGColor = DEFAULT_SELECTION_FG_COLOR;
                Color mySelectionBGColor = DEFAULT_SELECTION_BG_COLOR;

                term.SetStylePaletteEntry(RX_DATA_STYLE_INDEX, new Style(myFGColor, myBGColor));
                term.SetStylePaletteEntry(ECHOED_STYLE_INDEX, new Style(myCommandColor, myBGColor));
                term.SelectionStyle = new Style(mySelectionFGColor, mySelectionBGColor);

                // The first run writes every setting except the connection, because no connection
                // exists yet.
                WriteSettingsToStorage(Program.GARBEREXReg, SaveSettingsForm.SAVEMASK_COMMAND_HISTORY | SaveSettingsForm.SAVEMASK_FONTS | SaveSettingsForm.SAVEMASK_COLORS | SaveSettingsForm.SAVEMASK_VIEW_SETTINGS);
            }
            else
            {
                // Load settings for real
                LoadSettingsFromStorage(Program.GARBEREXReg);
            }
        }

        internal void DisableMainForm()
        {
            this.Enabled = false;
        }

        private void On_Help_About(object sender, EventArgs e)
        {
            Logger.sysLog.LogInfo("Displaying the About box.");
            AboutBox dlg = new AboutBox();
            dlg.ShowDialog();           // this is a modal dialog and must be done before anything else happens...
            dlg.Dispose();
        }

        private void On_File_Exit(object sender, EventArgs e)
        {
            Close();
            return;
        }

        /// <summary>
        /// When the application asks to close, this closes or prevents.
        /// </summary>
        private void On_Form_Closing(object sender, FormClosingEventArgs e)
        {
            // First, see if we are connected; if so, ask before disconnecting...
            bool doCancel = false;
            // The user is asked only while a connection is actually open. A closed connection
            // object does not trigger the question.
            if (Connected)
            {
                using (ConfirmationForm f = new ConfirmationForm("A connection is open. Do you really want to quit?"))
                {
                    f.ShowDialog();
                    if ((f.Result) == false)
                    {
                        doCancel = true;
                    }
                }
            }

            // Now, see if we or anyone else wants to cancel the shutdown; if they do, we are close and happy
            if (doCancel || Program.ShouldCancelShutdown())
            {
                Logger.sysLog.LogInfo("Shutdown has been cancelled.");
                // Setting e.Cancel keeps the form open. The connection and the settings are then
                // left untouched.
                e.Cancel = true;
                return;
            }

            // Close up our connection, if any.
            if (Connected)
            {
                // The connection is closed before saving. The exit save below leaves out the
                // connection mask, so only file saves record the connection.
                connection.Disconnect();
            }

            WriteSettingsToStorage(Program.GARBEREXReg, SaveSettingsForm.SAVEMASK_COMMAND_HISTORY | SaveSettingsForm.SAVEMASK_FONTS | SaveSettingsForm.SAVEMASK_COLORS | SaveSettingsForm.SAVEMASK_VIEW_SETTINGS);

            // We're still here, so do any cleanup
            Logger.sysLog.LogInfo("Shutting down ClearTerminal.");
        }

        private void On_Help_SystemLog(object sender, EventArgs e)
        {
            // Only one log window exists at a time. A closed window is disposed, so a new one is
            // created in its place.
            if (mySystemLogForm == null || mySystemLogForm.IsDisposed)
            {
                Logger.sysLog.LogInfo("Creating a new system logger window.");
                mySystemLogForm = new SystemLogForm();
                mySystemLogForm.Show();
            }
            else
            {
                Logger.sysLog.LogInfo("Displaying the existing system logger window.");
                if (mySystemLogForm.WindowState == FormWindowState.Minimized)
                {
                    // A minimized window is restored first, because activating it alone leaves it
                    // minimized.
                    mySystemLogForm.WindowState = FormWindowState.Normal;
                }
                mySystemLogForm.Activate();
            }
        }

        /// <summary>
        /// Updates the status of the serial port pins, if we happen to be a serial port connection.
        /// </summary>
        protected void UpdateSerialPinStatus()
        {
            Color MyColorOn = Color.Black;
            Color MyColorOff = Color.Gray;

            // The four pin labels are shown only for serial connections. For any other connection,
            // or for none, they are hidden.
            if (typeof(PelnotixSerialConnection).IsInstanceOfType(connection))
            {
                // Turn on the labels for serial port operations...
                if (!DSRLabel.Visible)
                {
                    DSRLabel.Visible = true;
                }
                if (!CTSLabel.Visible)
                {
                    CTSLabel.Visible = true;
                }
                if (!DCDLabel.Visible)
                {
                    DCDLabel.Visible = true;
                }
                if (!RINGLabel.Visible)
                {
                    RINGLabel.Visible = true;
                }

                // Update the colors to show the current pin status, if we have a serial port
                bool CTS_State, DSR_State, DCD_State, RING_State;
                ((PelnotixSerialConnection)connection).GetPinStatus(out DSR_State, out DCD_State, out CTS_State, out RING_State);
                DSRLabel.ForeColor = DSR_State ? MyColorOn : MyColorOff;
                CTSLabel.ForeColor = CTS_State ? MyColorOn : MyColorOff;
                DCDLabel.ForeColor = DCD_State ? MyColorOn : MyColorOff;
                RINGLabel.ForeColor = RING_State ? MyColorOn : MyColorOff;
            }
            else
            {
                // Turn off the labels for serial port operations...
                DSRLabel.Visible = false;
                CTSLabel.Visible = false;
                DCDLabel.Visible = false;
                RINGLabel.Visible = false;
            }
        }

        /// <summary>
        /// Updates all the controls on the screen (at least, after they've been disabled) to reflect the current state of the application.
        /// This also updates the status bar with anything useful and may show/hide status bar items.
        /// </summary>
        internal void UpdateScreen()
        {
            Font oldFont;

            // Update the status bar whether or not we're open...
            if (myErrorList.NumErrors > 0)
            {
                // Update the status bar to show the current error (in bold):
                if (!StatusLabel.Font.Bold)
                {
                    // The old font is disposed only after the label holds the new one, so the
                    // label never refers to a disposed font.
                    oldFont = StatusLabel.Font;
                    StatusLabel.Font = new Font(oldFont, FontStyle.Bold);
                    oldFont.Dispose();
                }
                // While errors are queued, the status bar shows the count and the current one.
                // Clicking dismisses one error at a time through StatusLabel_Click.
                StatusLabel.Text = String.Format("{0}: {1} (click to dismiss)", myErrorList.NumErrors, myErrorList.CurrentError);
                StatusLabel.ForeColor = Color.Red;
                StatusLabel.Cursor = Cursors.Hand;
            }
            else
            {
                // Display information about the current connection
                if (StatusLabel.Font.Bold)
                {
                    oldFont = StatusLabel.Font;
                    StatusLabel.Font = new Font(oldFont, FontStyle.Regular);
                    oldFont.Dispose();
                }
                StatusLabel.ForeColor = Color.Black;
                StatusLabel.Cursor = Cursors.Default;
                // Status text is shown only when there are no errors. Errors always take priority
                // over the connection description.
                if (connection == null)
                {
                    StatusLabel.Text = "No connection";
                }
                else
                {
                    StatusLabel.Text = connection.ToString();
                }
            }

            // Update the other stuff
            if (Connected)
            {
                // Update the "connection" menu selection to tell the user we're presently open
                openCloseToolStripMenuItem.Enabled = true;
                openCloseToolStripMenuItem.ToolTipText = "Closes the existing connection.";
                openCloseToolStripMenuItem.Text = "&Close";

                // Enable the command input box
                if (!CommandBox.Enabled)
                {
                    // Focus moves to the command box only on the change from disabled to enabled,
                    // so repeated updates do not steal focus.
                    CommandBox.Enabled = true;
                    CommandBox.Focus();
                }
                sendFileToolStripMenuItem.Enabled = true;
            }
            else
            {
                // Update the "connection" menu selection to tell the user we're presently closed
                if (connection != null)
                {
                    openCloseToolStripMenuItem.Enabled = true;
                    openCloseToolStripMenuItem.ToolTipText = "Opens the existing connection.";
                    openCloseToolStripMenuItem.Text = "&Open";
                }

                // Disable the command input box
                CommandBox.Enabled = false;
                sendFileToolStripMenuItem.Enabled = false;
            }

            // Tell the terminal control so that it can change its colors if we update
            term.Connected = Connected;

            // Update the little indicators showing the serial pin states
            UpdateSerialPinStatus();
        }

        private void On_Connection_NewConnection(object sender, EventArgs e)
        {
            // First, make sure that we're not connected; ask and disconnect if we are
            if (ConfirmAndCloseConnection() == false)
            {
                return;
            }

            Logger.sysLog.LogInfo("Showing the NewConnection dialog.");
            using (NewConnectionForm myForm = new NewConnectionForm())
            {
                myForm.ShowDialog();
                connection = myForm.connection;

                // Set up a new connection
                if (connection != null)
                {
                    // If we get this far, we have a new stream, so go set up our system once again
                    SetupANewConnection();
                }
            }
        }

        /// <summary>
        /// Sets up a new connection within the system.
        /// </summary>
        private void SetupANewConnection()
        {
            // Each new connection object gets its own handlers. Every path that replaces
            // connection must come through here so that data, errors and pin changes reach this
            // form.
            connection.OnDataReceived += new BaseConnection.DataReceivedHandler(OnDataReceived);
            connection.OnFatalError += new BaseConnection.FatalErrorHandler(OnFatalConnectionError);

            // If we have a serial port based connection, that's good to know...
            if (typeof(PelnotixSerialConnection).IsInstanceOfType(connection))
            {
                ((PelnotixSerialConnection)connection).OnPinChanged += new PelnotixSerialConnection.OnPinChangedHandler(OnSerialPinChanged);
            }

            // Reset our display and dismiss current errors
            myErrorList.DismissAllErrors();
            UpdateScreen();
        }

        /// <summary>
        /// The persistent data connection has failed, for whatever reason.
        /// </summary>
        private void OnFatalConnectionError(Exception e)
        {
            // Get whatever is doing this into the right thread
            if (this.InvokeRequired)
            {
                // BeginInvoke posts the call and returns at once, so the connection thread never
                // waits on the UI.
                this.BeginInvoke(new BaseConnection.FatalErrorHandler(OnFatalConnectionError), new object[] { e });
                return;
            }

            Logger.sysLog.LogError("Fatal connection error: " + e.Message);
            myErrorList.AddError("Connection has been terminated.");

            UpdateScreen();
        }

        /// <summary>
        /// This checks for whether we are connected, and if so, prompts the user for whether we can 
        /// disconnect.  If we are connected and the user says yes, then we close the connection.
        /// </summary>
        /// <return>true if it is appropriate to continue, false if not</return>
        protected bool ConfirmAndCloseConnection()
        {
            // See what we need to do...
            if (Connected == false)
            {
                // This returns true when there is nothing to close. It returns false only when the
                // user declines to close an open connection.
                return true;            // nothing to do, nobody cares
            }
            else
            {
                // OK, we're currently connected.  Ask for confirmation if that's ok to close (shutdown) the connection.
                using (ConfirmationForm f = new ConfirmationForm("Close the current connection?"))
                {
                    f.ShowDialog();
                    if ((f.Result) == false)
                    {
                        return false;
                    }
                }

                // We're going to close the connection.
                Logger.sysLog.LogInfo("Closing the current connection.");
                connection.Disconnect();
                UpdateScreen();
            }

            return true;
        }

        private void On_Connection_OpenClose(object sender, EventArgs e)
        {
            if (Connected)
            {
                ConfirmAndCloseConnection();
                return;             // all done with this
            }

            // If we get here, we are not connected.  If we also don't have a connection, ask for a new connection...
            if (connection == null)
            {
                // With no connection object, Open behaves like New Connection.
                On_Connection_NewConnection(sender, e);         // we don't care about the args from the menu item, just pass em along
                return;
            }

            // If we get here, we aren't connected, but do have a connection...
            try
            {
                Logger.sysLog.LogInfo(String.Format("Attempting to open connection '{0}'", connection.ToString()));

                // Just connect...
                try
                {
                    // The inner catch reports the failure. Errors are still dismissed and the
                    // screen is updated either way, so the menu shows the real state.
                    connection.Connect();
                }
                catch (System.Exception ex)     // we catch anything just to show it to the user...
                {
                    Logger.sysLog.LogWarning(ex.ToString());
                    MessageBox.Show("Unable to open the connection.", "Connection Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }

                myErrorList.DismissAllErrors();
                UpdateScreen();
            }
            catch (Exception a)
            {
                using (ErrorForm f = new ErrorForm(a))
                {
                    f.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Called when a user clicks on the GARBEREX logo (in the picturebox or the label)
        /// </summary>
        private void On_GARBEREX_Logo_Click(object sender, EventArgs e)
        {
            try
            {
                // Open a different window with ElviRio's webpage.
                Logger.sysLog.LogInfo("Launching the default browser to ElviRio.");
                System.Windows.Forms.Help.ShowHelp(this, Program.GARBEREX_Webpage);
            }
            catch (Exception a)
            {
                using (ErrorForm f = new ErrorForm("Unable to launch the web browser.", a))
                {
                    f.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Checks if a key press is interesting to use (ESC, PAGE UP, PAGE DOWN) when in the command box...
        /// </summary>
        private void CommandBox_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyValue)
            {
                case (int)Keys.Escape:
                    // While the drop-down is open, Escape is left unsuppressed so the combo box
                    // can close the list itself.
                    if (CommandBox.DroppedDown)
                    {
                        return;
                    }
                    // The first Escape clears a selection. An Escape with no selection resumes
                    // auto-scrolling.
                    if (term.Selection == null)
                    {
                        term.AutoScrollOnNewData = true;
                    }
                    else
                    {
                        term.Selection = null;
                    }
                    e.SuppressKeyPress = true;
                    return;

                case (int)Keys.PageUp:
                    term.ScrollByPage(false);
                    // The key press is suppressed so the combo box does not also act on the page
                    // keys.
                    e.SuppressKeyPress = true;
                    return;

                case (int)Keys.PageDown:
                    term.ScrollByPage(true);
                    e.SuppressKeyPress = true;
                    return;
            }
        }
        /// <summary>
        /// Called to check for the ENTER key being pressed when in the command entry box.
        /// </summary>
        private void CommandBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')          // CR, or ^M, or ENTER...
            {
                // Execute this command, and don't look at any other key press options...
                DoCommand();
            }
        }

        /// <summary>
        /// Call to add a specified command to the command history.
        /// </summary>
        protected void AddCommandToHistory(string command)
        {
            bool BringToEnd = false;

            // Zero or less turns history off. Nothing is added, and the list is left unchanged.
            if (maxCommandHistoryCount <= 0)
            {
                return;
            }

            // See if we can find it in our list first...
            for (int i = 0; i < CommandBox.Items.Count; ++i)
            {
                // Matching ignores case, so "AT" and "at" count as one entry. The stored spelling
                // of the existing item is kept rather than the new one.
                if (CommandBox.Items[i].ToString().Equals(command, StringComparison.OrdinalIgnoreCase))
                {
                    BringToEnd = true;
                    object myObj = CommandBox.Items[i];

                    // Found the command - remove it and add it back so it gets bumped
                    // to the end...
                    CommandBox.Items.RemoveAt(i);
                    CommandBox.Items.Add(myObj);
                }
            }

            // If it wasn't found, add it anyhow...
            if (!BringToEnd)
            {
                Logger.sysLog.LogInfo(String.Format("Adding '{0}' to the command history.", command));
                // See if we need to remove something
                if (CommandBox.Items.Count >= maxCommandHistoryCount)
                {
                    CommandBox.Items.RemoveAt(0);
                }

                CommandBox.Items.Add(command);            
            }
        }

       
        /// <summary>
        /// This does whatever we want to do with the command we just got.
        /// </summary>
        protected void DoCommand()
        {
            string myCmd = CommandBox.Text;
            // Empty text sends nothing, not even a CR, and it is not added to history.
            if (myCmd == "")
            {
                // Do nothing, since we have no actual command...
                return;
            }
            
            Logger.sysLog.LogInfo(String.Format("Processing command '{0}'.", myCmd));

            // Add our command to the command history...
            AddCommandToHistory(myCmd);
            CommandBox.Text = "";

            // Make sure we have a cr at the end...
            myCmd = myCmd + "\r";

            // We want to send the command out the current connection, in ASCII mode.
            byte[] data = Encoding.ASCII.GetBytes(myCmd);
            // The sent bytes are queued so that, when the device echoes them back, OnDataReceived
            // can show them in the command colour.
            unechoedQueue.AddData(data);

            // CommandBox is enabled only while Connected is true, so connection is non-null
            // whenever a command reaches this line.
            if (connection.WriteDataAsync(data) == false)
            {
                myErrorList.AddError("TX-buffer overflow. Command not sent.");
                UpdateScreen();
            }
        }

        /// <summary>
        /// Called on the connection thread when a serial port pin changes state...
        /// </summary>
        private void OnSerialPinChanged()
        {
            // Get whatever is doing this into our thread
            if (this.InvokeRequired)
            {
                // The pin-change callback is posted to the UI thread, because the labels may only
                // be touched there.
                this.BeginInvoke(new PelnotixSerialConnection.OnPinChangedHandler(OnSerialPinChanged), null);
                return;
            }

            UpdateSerialPinStatus();
        }

        /// <summary>
        /// Called on the connection thread when data has been received.
        /// </summary>
        protected void OnDataReceived(byte[] data, int count)
        {
            // Get whatever is doing this into our thread
            if (this.InvokeRequired)
            {
                // BeginInvoke runs the handler later on the UI thread. Exactly count bytes are
                // copied now, so the queued call does not depend on the caller's buffer after this
                // returns.
                byte[] NewData = new byte[count];
                System.Buffer.BlockCopy(data, 0, NewData, 0, count);

                // The copy's length equals count, so the re-invoked call sees the same count with
                // its own array.
                this.BeginInvoke(new BaseConnection.DataReceivedHandler(
                    OnDataReceived), new object[] { NewData, count });
                return;
            }

            // How many "echoed" characters are really in the data we got to write?
            int CharsToShowAsEcho = unechoedQueue.CompareData(data, count);

            // And how many genuinely received characters should we just print right off?
            int CharsToPrintAsIs = count - CharsToShowAsEcho;

            // There may be some echoed chars to show first, then the genuine articles.
            if (CharsToShowAsEcho > 0)
            {
                // The first CharsToShowAsEcho bytes matched data we sent earlier. They are drawn
                // in the command colour before the rest, so the output keeps the order in which it
                // arrived.
                term.SetStyle(ECHOED_STYLE_INDEX);
                WriteDataToTerminalControl(data, 0, CharsToShowAsEcho);
            }

            // Now show the unmodified, received chars, if any...
            if (CharsToPrintAsIs > 0)
            {
                // The style is set again before the remaining bytes are written. Otherwise they
                // would inherit the echo style from the block above.
                term.SetStyle(RX_DATA_STYLE_INDEX);
                // The genuinely received bytes start right after the echoed prefix. Offset plus
                // count covers the rest of the block exactly once.
                WriteDataToTerminalControl(data, CharsToShowAsEcho, CharsToPrintAsIs);
            }
        }

        /// <summary>
        /// Writes the data block to the terminal control, in current mode.
        /// </summary>
        protected void WriteDataToTerminalControl(byte[] data, int offset, int count)
        {
            // conversionBuff is shared across calls. This must only run on the UI thread, which
            // OnDataReceived ensures before it calls in.
            switch (displayMode)
            {
                case DisplayModeEnum.ASCII:
                    // ASCII mode passes the bytes straight through with no conversion. No
                    // separators or delimiters are added.
                    term.Write(data, offset, count);
                    break;

                case DisplayModeEnum.Hex:
                    // The separator is set once before the loop. Each byte then overwrites only
                    // positions 0 and 1, and three bytes are written per value.
                    conversionBuff[2] = 0x20;               // a space
                    for (int i = 0; i < count; ++i)
                    {
                        // The high nibble and the low nibble each pick an entry from hexChars,
                        // indexed 0 to 15. For example, 0xA5 uses entries 10 and 5, then the
                        // space.
                        conversionBuff[0] = hexChars[data[offset + i] >> 4];
                        conversionBuff[1] = hexChars[data[offset + i] & 0x0f];
                        term.Write(conversionBuff, 3);
                    }
                    break;

                case DisplayModeEnum.Decimal:
                    // Byte 3 is the separator, set once because the loop only overwrites bytes 0
                    // to 2. Each value is written as four bytes of conversionBuff.
                    conversionBuff[3] = 0x20;               // a space
                    for (int i = 0; i < count; ++i)
                    {
                        // Decimal mode uses the first ten entries of hexChars as the digits and
                        // always writes three digits plus a space. For example, 255 gives 5, then
                        // 25 gives 5, then 2, so it prints "255 ", and 7 prints "007 ".
                        conversionBuff[2] = hexChars[data[offset + i] % 10];
                        data[offset + i] /= 10;
                        conversionBuff[1] = hexChars[data[offset + i] % 10];
                        data[offset + i] /= 10;
                        conversionBuff[0] = hexChars[data[offset + i] % 10];
                        term.Write(conversionBuff, 4);
                    }
                    break;

                case DisplayModeEnum.Mixed:
                    // The delimiters at positions 0 and 3 are set once. Each non-printable byte
                    // fills only positions 1 and 2, so it shows as four characters: a brace, two
                    // hex digits and a closing brace.
                    conversionBuff[0] = 0x7b;               // '{'
                    conversionBuff[3] = 0x7d;               // '}'
                    for (int i = 0; i < count; ++i)
                    {
                        // See if we have a printable character...
                        if (data[offset + i] > 0x1f && data[offset + i] < 0x7f)
                        {
                            // This is an ASCII (printable) character...
                            term.Write(data[offset + i]);
                        }
                        else
                        {
                            // This is a non-printable
                            conversionBuff[1] = hexChars[data[offset + i] >> 4];
                            // 0x0A is outside the printable range 0x20 to 0x7E, so a line feed is
                            // shown in braces first. The check below then also starts a new line.
                            conversionBuff[2] = hexChars[data[offset + i] & 0x0f];
                            term.Write(conversionBuff, 4);
                        }

                        // Special hack for line feeds - since we know every line is
                        // going to end with a line feed, we go ahead and do the CR
                        // for those instances, too.
                        if (data[offset + i] == '\n')
                        {
                            // Do the CR, too...
                            term.CursorCRLF();
                        }
                    }
                    break;
            }
        }


        /// <summary>
        /// The current connection, or null.
        /// </summary>
        public BaseConnection Connection
        {
            get { return connection; }
        }

        /// <summary>
        /// The terminal control that shows the data.
        /// </summary>
        public TerminalControl Terminal
        {
            get { return term; }
        }

        /// <summary>
        /// Indicates whether we are connected or not.
        /// </summary>
        public bool Connected
        {
            get
            {
                // A null connection counts as disconnected. Callers may test this property before
                // touching connection.
                if (connection == null)
                {
                    return false;
                }
                else
                {
                    return connection.Connected;
                }
            }
        }

        private void term_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyValue)
            {
                case (int)Keys.Escape:
                    if (term.Selection != null)
                    {
                        term.Selection = null;
                        e.SuppressKeyPress = true;
                        return;
                    }
                    else
                    {
                        term.AutoScrollOnNewData = true;
                        e.SuppressKeyPress = true;
                        return;
                    }

                // Unlike the command box handler, the page keys are not suppressed here.
                case (int)Keys.PageUp:
                    term.ScrollByPage(false);
                    return;

                case (int)Keys.PageDown:
                    term.ScrollByPage(true);
                    return;
            }
        }

        /// <summary>
        /// Called to check for keystrokes in the terminal control.
        /// </summary>
        private void term_KeyPress(object sender, KeyPressEventArgs e)
        {
            // First, deal with local control-chars...
            switch (e.KeyChar)
            {
                // Ctrl+C copies only when there is a selection. Otherwise it falls through and
                // 0x03 is sent to the host like any other key.
                case '\x03':        // ^C; copy, if we have a selection...
                    if (term.Selection != null)
                    {
                        On_Edit_Copy(this, new EventArgs());
                        return;
                    }
                    break;          // continue with standard processing...

                case '\x16':        // ^V; Paste!
                    // Ctrl+V always pastes locally and is never sent to the host itself.
                    On_Edit_PasteToHost(this, new EventArgs());
                    return;
            }

            // If we're not connected, just disregard the input - we don't want the host to see it, and we don't have anywhere to buffer it.
            if (Connected == false)
            {
                // Keys typed while disconnected are dropped rather than queued.
                return;
            }

            // Create a one-byte array, send the character to it.
            byte[] myData = { (byte)e.KeyChar };
            txBytes(myData);
        }

        /// <summary>
        /// Sends bytes to the host the way a typed key is sent.
        /// </summary>
        public void txBytes(byte[] myData)
        {
            if (Connected == false)
            {
                return;
            }

            // Remember that we are expecting to see this echoed back...
            unechoedQueue.AddData(myData);

            if (connection.WriteDataAsync(myData) == false)
            {
                myErrorList.AddError("TX-buffer full. Character ignored.");
                UpdateScreen();
            }
        }

        /// <summary>
        /// Stops tracking a modeless window that this form owns.
        /// </summary>
        public void UnregisterModelessForm(Form form)
        {
            RemoveOwnedForm(form);
        }

        private void StatusLabel_Click(object sender, EventArgs e)
        {
            if (myErrorList.NumErrors > 0)
            {
                myErrorList.DismissOneError();
                UpdateScreen();
            }
        }

        private void On_Display_Mode_Change(object sender, EventArgs e)
        {
            // Set all of the buttons to default unless we're the button who just got clicked on...
            // This should only be needed because of the "CheckOnClick=true" issue...
            if ((sender.Equals(aSCIIToolStripMenuItem)) == false)
            {
                aSCIIToolStripMenuItem.Checked = false;
            }
            if ((sender.Equals(hexToolStripMenuItem)) == false)
            {
                hexToolStripMenuItem.Checked = false;
            }
            if ((sender.Equals(decimalToolStripMenuItem)) == false)
            {
                decimalToolStripMenuItem.Checked = false;
            }
            if ((sender.Equals(mixedToolStripMenuItem)) == false)
            {
                mixedToolStripMenuItem.Checked = false;
            }

            // Figure out which one we're *supposed* to be turning on...
            ToolStripMenuItem myMenuItem = (ToolStripMenuItem)sender;
            // Each menu item's Tag holds its DisplayModeEnum value, set in the designer. Any new
            // item must carry one, or this cast throws.
            displayMode = (DisplayModeEnum)myMenuItem.Tag;
        }

        private void On_View_ClearWindowAndBackbuffer(object sender, EventArgs e)
        {
            term.ClearBuffer();
        }

        private void On_View_ChangeColorsAndFonts(object sender, EventArgs e)
        {
            using (TerminalStyleForm f = new TerminalStyleForm())
            {
                // Set the fake config defaults to what's actually in our control
                f.terminalFont = term.Font;
                f.fgColor = term.GetStylePaletteEntry(RX_DATA_STYLE_INDEX).ForeColor;
                f.bgColor = term.GetStylePaletteEntry(RX_DATA_STYLE_INDEX).BackColor;
                f.commandColor = term.GetStylePaletteEntry(ECHOED_STYLE_INDEX).ForeColor;
                f.selectionFGColor = term.SelectionStyle.ForeColor;
                f.selectionBGColor = term.SelectionStyle.BackColor;

                // Invite the user to change said defaults
                if (f.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // The various fake config settings are now on the up and up, so suck 'em down
                term.SetStylePaletteEntry(RX_DATA_STYLE_INDEX, new Style(f.fgColor, f.bgColor));
                // The command style shares the data background, just as it does when the settings
                // are loaded.
                term.SetStylePaletteEntry(ECHOED_STYLE_INDEX, new Style(f.commandColor, f.bgColor));
                term.SelectionStyle = new Style(f.selectionFGColor, f.selectionBGColor);
                term.Font = f.terminalFont;
            }
        }

        private void On_Transfer_SendFile(object sender, EventArgs e)
        {
            BaseTransfer myTransfer;

            using (SendFileForm f = new SendFileForm())
            {
                if (f.ShowDialog() != DialogResult.OK)
                {
                    return;                 // didn't click "OK"...
                }

                String fileName = Path.GetFileName(f.dataStream.Name);

                // Create the new transfer type and pass in the stream, then do the transfer...
                if (f.XModemRadio.Checked || f.XModem1KRadio.Checked)
                {
                    // Set up the transfer
                    myTransfer = new XModemTransfer(connection, f.dataStream, (int)f.dataStream.Length, fileName);
                    if (f.XModem1KRadio.Checked)
                    {
                        ((XModemTransfer)myTransfer).BlockSize = XModemTransfer.XModemBlockSize.XModem_1K;
                    }
                }
                else
                {
                    // Must be the raw file transfer...
                    myTransfer = new RawBinaryTransfer(connection, f.dataStream, (int)f.dataStream.Length, fileName);
                }

                // We actually don't want the transfer monitor closing on us without the OK button
                using (TransferMonitorForm myMonitor = new TransferMonitorForm(myTransfer))
                {
                    try
                    {
                        if (f.DisableScreenCheckbox.Checked)
                        {
                            // Asynchronous receive is switched off only when the user asks for it.
                            // The finally block always switches it back on, even if BeginTransfer
                            // throws.
                            connection.InhibitAsyncRX = true;
                        }

                        myTransfer.BeginTransfer();
                        myMonitor.ShowDialog();
                    }
                    finally
                    {
                        if (connection != null)
                        {
                            connection.InhibitAsyncRX = false;
                        }
                    }
                }
            }
        }

        private void On_Edit_PasteToHost(object sender, EventArgs e)
        {
            String myText = null;

            // Just give up if we're not connected...
            if (Connected == false)
            {
                return;
            }

            try
            {
                IDataObject clipData = Clipboard.GetDataObject();
                if (clipData != null)
                {
                    myText = (string)clipData.GetData(DataFormats.Text);
                }

                if (myText == null)
                {
                    return;             // we apparently didn't have any valid data...  
                }

                // Create a memory stream from the data and upload it.  The RawBinaryTransfer object takes care of closing
                // the memory stream as soon as it has completed.
                Byte[] myStreamData = Encoding.ASCII.GetBytes(myText);
                MemoryStream myStream = new MemoryStream(myStreamData);

                RawBinaryTransfer myTransfer = new RawBinaryTransfer(connection, myStream, myStreamData.Length, "clipboard data");
                // We actually don't want the stupid transfer monitor closing on us without the OK button, but if the transfer is super quick, we'd
                // like to not punish the user by making him click the OK button needlessly...
                using (TransferMonitorForm myMonitor = new TransferMonitorForm(myTransfer))
                {
                    myTransfer.BeginTransfer();

                    // Wait for half a second to see if the transfer completed itself.
                    if (myTransfer.TransferCompleteEvent.WaitOne(500, false) == false)
                    {
                        // OK, we're going to show it once, and it'll auto-close when we're done...
                        myMonitor.AutoClose = true;
                        myMonitor.ShowDialog();
                    }
                }
            }
            catch (Exception error)
            {
                // Paste failures are only logged. No dialog is shown.
                Logger.sysLog.LogError("Failed to paste data to host: " + error.ToString());
            }
        }

        private void editToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            bool pasteEnabled = false;

            // Update the "pasteToHostToolStripMenuItem" button...
            if (Connected == false)
            {
                pasteToHostToolStripMenuItem.Enabled = false;           // disable if disconnected
            }
            else
            {
                // We're connected, so see if we have text to past...
                try
                {
                    // Reading the clipboard can throw. If it does, the Paste item stays disabled.
                    IDataObject clipData = Clipboard.GetDataObject();
                    if (clipData != null)
                    {
                        pasteEnabled = clipData.GetDataPresent(DataFormats.Text);
                    }
                }
                catch
                {
                    // Some problem getting the clipboard data, drop back to disable...
                }

                pasteToHostToolStripMenuItem.Enabled = pasteEnabled;
            }

            // Update the "CopyToolStripMenuItem" button...
            copyToolStripMenuItem.Enabled = term.Selection != null;
        }

        protected void OnFormLoaded()
        {
            // For the first start, try to do the file association
            if (firstRun)
            {
                // On the first run, the file association question is asked once from here. Later
                // it is available only from the Help menu.
                this.On_Help_SetClearTerminalFileAssociation(this, new EventArgs());
            }

            // Do the version check...
            CheckVersion(false);

            // Make sure the box gets the focus so we don't have to reclick to type...
            if (CommandBox.Enabled)
            {
                CommandBox.Focus();
            }
        }

        protected bool CheckVersion(bool forceRemind)
        {
            string LatestVersion, LastRemindedVersion;
            DateTime NextReminderDate;

            // A forced check starts with CheckForNewer already true. The dialog is still shown
            // only when the versions differ.
            bool CheckForNewer = forceRemind;

            // Check for a new version
            LatestVersion = Program.GARBEREXReg.ReadString(RegistryIO.REG_LATEST_VERSION);
            // With no stored latest version, nothing can be compared, so this reports up to date.
            if (LatestVersion == null)
            {
                // We just can't tell if we're up to date...
                return true;
            }
            // Both sides are upper-cased and trimmed, so the comparison ignores case and
            // surrounding spaces.
            LatestVersion = LatestVersion.ToUpper().Trim();
            string CurrentVersion = BuildInfo.tag_name.ToUpper().Trim();
            if (CurrentVersion == "NONE")
            {
                CurrentVersion = "(unofficial build)";
            }
            if (LatestVersion != CurrentVersion)
            {
                // New version if we get here...
                LastRemindedVersion = Program.GARBEREXReg.ReadString(RegistryIO.REG_LAST_REMINDED_VERSION);
                if (LastRemindedVersion == null)
                {
                    // First time we've found a different version, so check...
                    CheckForNewer = true;
                }
                else
                {
                    LastRemindedVersion = LastRemindedVersion.ToUpper().Trim();
                    if (LastRemindedVersion == LatestVersion)
                    {
                        // Still have the old version, so check date to see if it's time to remind again
                        try
                        {
                            string tmpDate = Program.GARBEREXReg.ReadString(RegistryIO.REG_NEXT_REMINDER);
                            // The date is stored as the string form of DateTime.ToBinary. A
                            // missing or malformed value throws, and the catch turns that into a
                            // reminder.
                            NextReminderDate = DateTime.FromBinary(long.Parse(tmpDate));
                            // The stored value is the next reminder time, not the last one.
                            // Reminding is due once that time is now or earlier.
                            if (NextReminderDate.CompareTo(DateTime.Now) <= 0)
                            {
                                // Enough time has elapsed, so go notify again...
                                CheckForNewer = true;
                            }
                        }
                        catch
                        {
                            // Make sure we remind again, even if the date is rotten data...
                            CheckForNewer = true;
                        }
                    }
                    else
                    {
                        // Reminding about a new newer version, so check some more...
                        CheckForNewer = true;
                    }
                }

                // Process the check...
                if (CheckForNewer)
                {
                    // Show a dialog...
                    using (NewVersionAvailableForm f = new NewVersionAvailableForm(CurrentVersion, LatestVersion))
                    {
                        f.ShowDialog();

                        // Figure out when to remind next time...
                        NextReminderDate = DateTime.Now;
                        // A Reminder value not listed below leaves the next reminder at now, so
                        // the next start reminds again.
                        switch (f.Reminder)
                        {
                            case NewVersionAvailableForm.ReminderEnum.Tomorrow:
                                NextReminderDate = NextReminderDate.AddDays(1.0);
                                break;

                            case NewVersionAvailableForm.ReminderEnum.OneWeek:
                                NextReminderDate = NextReminderDate.AddDays(7.0);
                                break;

                            case NewVersionAvailableForm.ReminderEnum.NotAgain:
                                // DateTime.MaxValue is never earlier than now, so this version is
                                // never mentioned again. A different latest version still triggers
                                // a reminder.
                                NextReminderDate = DateTime.MaxValue;
                                break;
                        }

                        // Record the state so we just nag as intended...
                        Program.GARBEREXReg.SetKeyValue(RegistryIO.REG_LAST_REMINDED_VERSION, LatestVersion);
                        Program.GARBEREXReg.SetKeyValue(RegistryIO.REG_NEXT_REMINDER, NextReminderDate.ToBinary().ToString());
                    }
                }

                // Return meaning we're out of date...
                return false;
            }
            // Return we we're considered up to date...
            Logger.sysLog.LogInfo("ClearTerminal is up to date: " + LatestVersion);
            return true;
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // BeginInvoke defers OnFormLoaded until after this Load handler has returned, so its
            // dialogs open over a form that is already set up.
            this.BeginInvoke(new MethodInvoker(this.OnFormLoaded));

        }

        private void On_Help_CheckForUpdates(object sender, EventArgs e)
        {
            WebUpdater myUpdater = new WebUpdater();
            myUpdater.BeginUpdate();

            // Wait a couple of seconds for the thing to complete...
            myUpdater.UpdateCompleteEvent.WaitOne(2000, false);

            if (CheckVersion(true))
            {
                MessageBox.Show("There are no new updates available.", "ClearTerminal is up to date", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void On_View_Timestamp_Menu_Opening(object sender, EventArgs e)
        {
            // Before displaying the menu, update the various labels to show the user a sampple of what the 
            // timestamps will look like...
            TimestampMenuItem_Style1.Text = "Date and Time, 24 hr: " + GenerateTimestamp(TimestampModeEnum.Full);
            TimestampMenuItem_Style2.Text = "Date and Time, 12 hr: " + GenerateTimestamp(TimestampModeEnum.FullAMPM);
            TimestampMenuItem_Style3.Text = "Time Only, 24 hr: " + GenerateTimestamp(TimestampModeEnum.TimeOnly);
            TimestampMenuItem_Style4.Text = "Time Only, 12 hr: " + GenerateTimestamp(TimestampModeEnum.TimeOnlyAMPM);

            // Also enable the button describing the current mode
            TimestampMenuItem_Off.Checked = (timestampingMode == TimestampModeEnum.None);
            TimestampMenuItem_Style1.Checked = (timestampingMode == TimestampModeEnum.Full);
            TimestampMenuItem_Style2.Checked = (timestampingMode == TimestampModeEnum.FullAMPM);
            TimestampMenuItem_Style3.Checked = (timestampingMode == TimestampModeEnum.TimeOnly);
            TimestampMenuItem_Style4.Checked = (timestampingMode == TimestampModeEnum.TimeOnlyAMPM);
        }

        /// <summary>
        /// Call with the mode desired to create a timestamp string for display...
        /// </summary>
        protected string GenerateTimestamp(TimestampModeEnum mode)
        {
            DateTime MyTime = DateTime.Now;

            switch (mode)
            {
                case TimestampModeEnum.None:
                    return "";

                case TimestampModeEnum.Full:
                    // Milliseconds follow a colon, and each format ends with a space so the data
                    // starts clear of the stamp. For example, the time-only form gives
                    // "[13:05:09:042] ".
                    return MyTime.ToString("[MM/dd/yy HH:mm:ss:fff] ");

                case TimestampModeEnum.FullAMPM:
                    // The tt specifier adds the AM or PM designator. For example, "hh" turns 13
                    // into "01", as in "[01:05:09:042 PM] ".
                    return MyTime.ToString("[MM/dd/yy hh:mm:ss:fff tt] ");

                case TimestampModeEnum.TimeOnly:
                    return MyTime.ToString("[HH:mm:ss:fff] ");

                case TimestampModeEnum.TimeOnlyAMPM:
                    return MyTime.ToString("[hh:mm:ss:fff tt] ");

                default:
                    // This text is returned rather than thrown, so an unexpected mode shows up in
                    // the output instead of stopping the display.
                    return "unknown timestamp mode";
            }
        }

        private void On_View_Timestamp_Menu_Item(object sender, EventArgs e)
        {
            // Get back our mode and update the setting
            if (sender.Equals(TimestampMenuItem_Off))
            {
                timestampingMode = TimestampModeEnum.None;
            }
            if (sender.Equals(TimestampMenuItem_Style1))
            {
                timestampingMode = TimestampModeEnum.Full;
            }
            if (sender.Equals(TimestampMenuItem_Style2))
            {
                timestampingMode = TimestampModeEnum.FullAMPM;
            }
            if (sender.Equals(TimestampMenuItem_Style3))
            {
                timestampingMode = TimestampModeEnum.TimeOnly;
            }
            if (sender.Equals(TimestampMenuItem_Style4))
            {
                timestampingMode = TimestampModeEnum.TimeOnlyAMPM;
            }
        }

        private void term_OnAddTimestamp()
        {
            if (timestampingMode != TimestampModeEnum.None)
            {
                // The terminal raises this event when it wants a line prefix. Nothing is written
                // while timestamps are off.
                term.WriteRaw(GenerateTimestamp(timestampingMode));
            }
        }

        private void On_View_Change_Other_Preferences(object sender, EventArgs e)
        {
            using (OtherPreferencesForm f = new OtherPreferencesForm(term, this))
            {
                f.ShowDialog();

                // In case we just shortened the command history, clean it up
                // so it matches what we actually are supposed to save...
                while (CommandBox.Items.Count > maxCommandHistoryCount)
                {
                    // The oldest items, at the start of the list, are removed until the count
                    // matches the limit, as AddCommandToHistory does.
                    CommandBox.Items.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Prompts the user, gets a filename, and saves the contents of the buffer to that file.
        /// </summary>
        private void On_File_SaveBufferToFile(object sender, EventArgs e)
        {
            string fileName;
            using (SaveFileDialog f = new SaveFileDialog())
            {
                f.DefaultExt = "txt";
                // The default file name carries the current time, so repeated saves do not suggest
                // the same name.
                f.FileName = "ClearTerminal_Capture_" + DateTime.Now.ToString("_MM.dd.yyyy_HH.mm.ss");
                f.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
                f.Title = "Save Back Buffer to File...";

                // Prompt the user for a name...
                if (f.ShowDialog() != DialogResult.OK)
                {
                    return;     // didn't say "ok"...
                }

                fileName = f.FileName;
            }

            // Get the thing!
            try
            {
                using (StreamWriter s = new StreamWriter(fileName))
                {
                    // Each buffer line becomes one text line in the file. StreamWriter writes
                    // UTF-8 by default.
                    for (int i = 0; i < term.NumLines; ++i)
                    {
                        s.WriteLine(term.GetLineDataAt(i));
                    }

                    s.Close();
                }
            }
            catch (Exception error)
            {
                using (ErrorForm f = new ErrorForm("Error saving the backbuffer.", error))
                {
                    f.SetIgnoreButtonText("Ok");
                    f.ShowDialog();
                }
            }
        }

        private void term_OnAutoScrollChanged(bool enabled)
        {
            if (enabled)
            {
                AutoScrollTooltip.SetToolTip(AutoScrollButton, "Pause Auto Scroll");
                AutoScrollButton.Image = Properties.Resources.pause_image;
            }
            else
            {
                AutoScrollTooltip.SetToolTip(AutoScrollButton, "Resume Auto Scroll");
                AutoScrollButton.Image = Properties.Resources.play_image;
            }
        }

        private void AutoScrollButton_Click(object sender, EventArgs e)
        {
            // Clicking the button takes focus away from where it was. Focus is then given back to
            // the control recorded by UI_Item_Entered.
            term.AutoScrollOnNewData = !term.AutoScrollOnNewData;

            // Since you have no doubt clicked onto a button with the mouse this removes focus from who ever had it before.
            // This effects our own method for choosing the command line so force set back in that scenario.
            if (lastControlWithFocus != null)
            {
                lastControlWithFocus.Focus();
            }
        }

        private void UI_Item_Entered(object sender, EventArgs e)
        {
            // This runs from the Enter events of the command box and the terminal. Only those two
            // are ever recorded.
            lastControlWithFocus = (Control)sender;
        }

        private void On_View_ClearCommandHistory(object sender, EventArgs e)
        {
            // Make the generically annoying check with the user...
            if (MessageBox.Show("Clear all entries from the command history?", "Are You Sure?",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                return;
            }

            // If we get this far, whack 'em...
            CommandBox.Items.Clear();
        }

        /// <summary>
        /// Allows the user to save all sorts of settings to a file.
        /// </summary>
        private void On_File_SaveSettingsToFile(object sender, EventArgs e)
        {
            using (SaveSettingsForm myForm = new SaveSettingsForm())
            {
                try
                {
                    if (myForm.ShowDialog() != DialogResult.OK)
                    {
                        return;             // user aborted
                    }

                    // We're gonna save to the file, so create one...
                    XMLSettings mySettings = new XMLSettings(myForm.filename);
                    // The file is started fresh, so only the groups chosen in saveMask end up in
                    // it.
                    mySettings.InitializeNew();
                    WriteSettingsToStorage(mySettings, myForm.saveMask);
                    mySettings.Save();

                    MessageBox.Show("Settings saved to " + myForm.filename, "Save Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception error)
                {
                    using (ErrorForm f = new ErrorForm("Unable to save the settings.", error))
                    {
                        f.SetIgnoreButtonText("Ok");
                        f.ShowDialog();
                    }
                }
            }
        }

        public void LoadSettingsFromFile(string fileName)
        {
            // Get the thing!
            try
            {
                XMLSettings myFile = new XMLSettings(fileName);
                myFile.Load();
                // The settings are loaded through the same path as the registry. A file can
                // therefore replace the connection and change any stored setting.
                LoadSettingsFromStorage(myFile);
            }
            catch (Exception error)
            {
                using (ErrorForm f = new ErrorForm("Unable to load the settings.", error))
                {
                    f.SetIgnoreButtonText("Ok");
                    f.ShowDialog();
                }
            }
        }

        private void On_File_LoadSettingsFromFile(object sender, EventArgs e)
        {
            OpenFileDialog myDialog = new OpenFileDialog();
            myDialog.AddExtension = true;
            myDialog.DefaultExt = "cts";
            myDialog.Filter = "ClearTerminal Settings|*.cts|All files|*.*";
            myDialog.Title = "Load Settings from...";
            if (myDialog.ShowDialog() == DialogResult.OK)
            {
                LoadSettingsFromFile(myDialog.FileName);
            }
        }

        private void On_Edit_Find(object sender, EventArgs e)
        {
            using (SearchForm f = new SearchForm())
            {
                SelectionInfo mySelection = term.Selection;

                // Set the search string based on whatever we have selected.
                if (mySelection != null && mySelection.startRow == mySelection.endRow)
                {
                    f.SearchStr = term.GetSelectedText();
                }

                // Launch the dialog...
                bool FoundIt = false;
                do
                {
                    if (f.ShowDialog() != DialogResult.OK)
                    {
                        return;             // user aborted
                    }

                    // The dialog reopens after a miss and stops only on a match or a cancel.
                    if (term.Search(f.SearchStr, f.SearchType, f.SearchDirection) == false)
                    {
                        MessageBox.Show("Cannot find \"" + f.SearchStr + "\".", "ClearTerminal", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        FoundIt = true;
                    }
                } while (!FoundIt);
            }
        }

        private void On_Edit_FindNext(object sender, EventArgs e)
        {
            if (term.SearchNext() == false)
            {
                MessageBox.Show("Cannot find any more matches.", "ClearTerminal", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void On_Edit_SelectAll(object sender, EventArgs e)
        {
            term.SelectAll();
        }

        private void On_Edit_Copy(object sender, EventArgs e)
        {
            try
            {
                String selData = term.GetSelectedText();
                // A null selection text means there is nothing to copy, and the clipboard is left
                // unchanged.
                if (selData == null)
                {
                    return;
                }

                Clipboard.SetDataObject(selData);
            }
            catch (Exception error)
            {
                Logger.sysLog.LogError("Failed to copy data: " + error.ToString());
            }
        }

        private void On_Hotkey_ScrollToHome(object sender, EventArgs e)
        {
            term.ScrollToBeginning();
        }

        private void On_Hotkey_ScrollToEnd(object sender, EventArgs e)
        {
            term.ScrollToEnd();
        }

        /// <summary>
        /// This forces the association for *.CTS files...
        /// </summary>
        private void On_Help_SetClearTerminalFileAssociation(object sender, EventArgs e)
        {
            // Make sure they want the association...
            if (MessageBox.Show("Would you like to automatically launch ClearTerminal when you click on a ClearTerminal file? This will associate *.CTS files with ClearTerminal.", "Create ClearTerminal File Associations?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                MessageBox.Show("You can perform the association later by using the \"Help\" menu.", "Later, perhaps", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            try
            {
                // Figure out who we are...
                string myClearTerminalExe = Application.ExecutablePath;

                RegistryIO.AssociateClearTerminal(myClearTerminalExe);

                // Inform the user
                MessageBox.Show("ClearTerminal setting files have been associated with " + myClearTerminalExe, "Association Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception error)
            {
                using (ErrorForm f = new ErrorForm("Unable to perform the association.", error))
                {
                    f.SetIgnoreButtonText("Ok");
                    f.ShowDialog();
                }
            }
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

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveBufferToFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.saveSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToHostToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.findToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.findNextToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.displaymodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aSCIIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.hexToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.decimalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mixedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timestampingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TimestampMenuItem_Off = new System.Windows.Forms.ToolStripMenuItem();
            this.TimestampMenuItem_Style1 = new System.Windows.Forms.ToolStripMenuItem();
            this.TimestampMenuItem_Style2 = new System.Windows.Forms.ToolStripMenuItem();
            this.TimestampMenuItem_Style3 = new System.Windows.Forms.ToolStripMenuItem();
            this.TimestampMenuItem_Style4 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.setStyleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.otherPreferencesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.clearWindowAndBackbufferToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearCommandHistoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.connectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newConnectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openCloseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.transferToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.systemLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.setClearTerminalFileAssociatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.checkForUpdatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutClearTerminalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.Invisible_Menu_Items = new System.Windows.Forms.ToolStripMenuItem();
            this.scrollToBeginningToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.scrollToEndToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DCDLabel = new System.Windows.Forms.Label();
            this.DSRLabel = new System.Windows.Forms.Label();
            this.CTSLabel = new System.Windows.Forms.Label();
            this.StatusLabel = new System.Windows.Forms.Label();
            this.RINGLabel = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.SloganLabel = new CustomTextLabel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.AutoScrollTooltip = new System.Windows.Forms.ToolTip(this.components);
            this.AutoScrollButton = new System.Windows.Forms.Button();
            this.CommandBox = new CommandEntryComboBox();
            this.term = new TerminalControl();
            this.menuStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.connectionToolStripMenuItem,
            this.transferToolStripMenuItem,
            this.helpToolStripMenuItem,
            this.Invisible_Menu_Items});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Padding = new System.Windows.Forms.Padding(4, 2, 0, 2);
            this.menuStrip1.Size = new System.Drawing.Size(660, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveBufferToFileToolStripMenuItem,
            this.toolStripSeparator5,
            this.saveSettingsToolStripMenuItem,
            this.loadSettingsToolStripMenuItem,
            this.toolStripSeparator4,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // saveBufferToFileToolStripMenuItem
            // 
            this.saveBufferToFileToolStripMenuItem.Name = "saveBufferToFileToolStripMenuItem";
            this.saveBufferToFileToolStripMenuItem.Size = new System.Drawing.Size(204, 22);
            this.saveBufferToFileToolStripMenuItem.Text = "Save &Buffer to File...";
            this.saveBufferToFileToolStripMenuItem.Click += new System.EventHandler(this.On_File_SaveBufferToFile);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(201, 6);
            // 
            // saveSettingsToolStripMenuItem
            // 
            this.saveSettingsToolStripMenuItem.Name = "saveSettingsToolStripMenuItem";
            this.saveSettingsToolStripMenuItem.Size = new System.Drawing.Size(204, 22);
            this.saveSettingsToolStripMenuItem.Text = "&Save Settings to File...";
            this.saveSettingsToolStripMenuItem.Click += new System.EventHandler(this.On_File_SaveSettingsToFile);
            // 
            // loadSettingsToolStripMenuItem
            // 
            this.loadSettingsToolStripMenuItem.Name = "loadSettingsToolStripMenuItem";
            this.loadSettingsToolStripMenuItem.Size = new System.Drawing.Size(204, 22);
            this.loadSettingsToolStripMenuItem.Text = "&Load Settings from File...";
            this.loadSettingsToolStripMenuItem.Click += new System.EventHandler(this.On_File_LoadSettingsFromFile);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(201, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.ShortcutKeyDisplayString = "Alt+F4";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(204, 22);
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.ToolTipText = "Exits ClearTerminal.";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.On_File_Exit);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem,
            this.pasteToHostToolStripMenuItem,
            this.toolStripSeparator7,
            this.selectAllToolStripMenuItem,
            this.toolStripSeparator6,
            this.findToolStripMenuItem,
            this.findNextToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
            this.editToolStripMenuItem.Text = "&Edit";
            this.editToolStripMenuItem.DropDownOpening += new System.EventHandler(this.editToolStripMenuItem_DropDownOpening);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+C";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.copyToolStripMenuItem.Text = "&Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.On_Edit_Copy);
            // 
            // pasteToHostToolStripMenuItem
            // 
            this.pasteToHostToolStripMenuItem.Name = "pasteToHostToolStripMenuItem";
            this.pasteToHostToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+V";
            this.pasteToHostToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.pasteToHostToolStripMenuItem.Text = "&Paste";
            this.pasteToHostToolStripMenuItem.Click += new System.EventHandler(this.On_Edit_PasteToHost);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(161, 6);
            // 
            // selectAllToolStripMenuItem
            // 
            this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
            this.selectAllToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.selectAllToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.selectAllToolStripMenuItem.Text = "Select &All";
            this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.On_Edit_SelectAll);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(161, 6);
            // 
            // findToolStripMenuItem
            // 
            this.findToolStripMenuItem.Name = "findToolStripMenuItem";
            this.findToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
            this.findToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.findToolStripMenuItem.Text = "&Find...";
            this.findToolStripMenuItem.Click += new System.EventHandler(this.On_Edit_Find);
            // 
            // findNextToolStripMenuItem
            // 
            this.findNextToolStripMenuItem.Name = "findNextToolStripMenuItem";
            this.findNextToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F3;
            this.findNextToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.findNextToolStripMenuItem.Text = "Find &Next";
            this.findNextToolStripMenuItem.Click += new System.EventHandler(this.On_Edit_FindNext);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.displaymodeToolStripMenuItem,
            this.timestampingToolStripMenuItem,
            this.toolStripSeparator3,
            this.setStyleToolStripMenuItem,
            this.otherPreferencesToolStripMenuItem,
            this.toolStripSeparator2,
            this.clearWindowAndBackbufferToolStripMenuItem,
            this.clearCommandHistoryToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
            this.viewToolStripMenuItem.Text = "&Settings";
            // 
            // displaymodeToolStripMenuItem
            // 
            this.displaymodeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aSCIIToolStripMenuItem,
            this.hexToolStripMenuItem,
            this.decimalToolStripMenuItem,
            this.mixedToolStripMenuItem});
            this.displaymodeToolStripMenuItem.Name = "displaymodeToolStripMenuItem";
            this.displaymodeToolStripMenuItem.Size = new System.Drawing.Size(230, 22);
            this.displaymodeToolStripMenuItem.Text = "Display &mode";
            this.displaymodeToolStripMenuItem.ToolTipText = "Determines how incoming data is displayed in the terminal window.";
            // 
            // aSCIIToolStripMenuItem
            // 
            this.aSCIIToolStripMenuItem.Checked = true;
            this.aSCIIToolStripMenuItem.CheckOnClick = true;
            this.aSCIIToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.aSCIIToolStripMenuItem.Name = "aSCIIToolStripMenuItem";
            this.aSCIIToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
            this.aSCIIToolStripMenuItem.Tag = DisplayModeEnum.ASCII;
            this.aSCIIToolStripMenuItem.Text = "&ASCII";
            this.aSCIIToolStripMenuItem.ToolTipText = "Displays all incoming data as ASCII characters.";
            this.aSCIIToolStripMenuItem.Click += new System.EventHandler(this.On_Display_Mode_Change);
            // 
            // hexToolStripMenuItem
            // 
            this.hexToolStripMenuItem.CheckOnClick = true;
            this.hexToolStripMenuItem.Name = "hexToolStripMenuItem";
            this.hexToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
            this.hexToolStripMenuItem.Tag = DisplayModeEnum.Hex;
            this.hexToolStripMenuItem.Text = "&Hex";
            this.hexToolStripMenuItem.ToolTipText = "Displays all incoming data as hexadecimal values.";
            this.hexToolStripMenuItem.Click += new System.EventHandler(this.On_Display_Mode_Change);
            // 
            // decimalToolStripMenuItem
            // 
            this.decimalToolStripMenuItem.CheckOnClick = true;
            this.decimalToolStripMenuItem.Name = "decimalToolStripMenuItem";
            this.decimalToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
            this.decimalToolStripMenuItem.Tag = DisplayModeEnum.Decimal;
            this.decimalToolStripMenuItem.Text = "&Decimal";
            this.decimalToolStripMenuItem.ToolTipText = "Displays all incoming data as decimal values.";
            this.decimalToolStripMenuItem.Click += new System.EventHandler(this.On_Display_Mode_Change);
            // 
            // mixedToolStripMenuItem
            // 
            this.mixedToolStripMenuItem.CheckOnClick = true;
            this.mixedToolStripMenuItem.Name = "mixedToolStripMenuItem";
            this.mixedToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
            this.mixedToolStripMenuItem.Tag = DisplayModeEnum.Mixed;
            this.mixedToolStripMenuItem.Text = "&Mixed";
            this.mixedToolStripMenuItem.ToolTipText = "Printable characters are displayed in ASCII and non-printable characters are displayed in hexadecimal.";
            this.mixedToolStripMenuItem.Click += new System.EventHandler(this.On_Display_Mode_Change);
            // 
            // timestampingToolStripMenuItem
            // 
            this.timestampingToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TimestampMenuItem_Off,
            this.TimestampMenuItem_Style1,
            this.TimestampMenuItem_Style2,
            this.TimestampMenuItem_Style3,
            this.TimestampMenuItem_Style4});
            this.timestampingToolStripMenuItem.Name = "timestampingToolStripMenuItem";
            this.timestampingToolStripMenuItem.Size = new System.Drawing.Size(230, 22);
            this.timestampingToolStripMenuItem.Text = "&Timestamping";
            this.timestampingToolStripMenuItem.DropDownOpening += new System.EventHandler(this.On_View_Timestamp_Menu_Opening);
            // 
            // TimestampMenuItem_Off
            // 
            this.TimestampMenuItem_Off.Name = "TimestampMenuItem_Off";
            this.TimestampMenuItem_Off.Size = new System.Drawing.Size(108, 22);
            this.TimestampMenuItem_Off.Text = "&Off";
            this.TimestampMenuItem_Off.Click += new System.EventHandler(this.On_View_Timestamp_Menu_Item);
            // 
            // TimestampMenuItem_Style1
            // 
            this.TimestampMenuItem_Style1.Name = "TimestampMenuItem_Style1";
            this.TimestampMenuItem_Style1.Size = new System.Drawing.Size(108, 22);
            this.TimestampMenuItem_Style1.Text = "Style 1";
            this.TimestampMenuItem_Style1.Click += new System.EventHandler(this.On_View_Timestamp_Menu_Item);
            // 
            // TimestampMenuItem_Style2
            // 
            this.TimestampMenuItem_Style2.Name = "TimestampMenuItem_Style2";
            this.TimestampMenuItem_Style2.Size = new System.Drawing.Size(108, 22);
            this.TimestampMenuItem_Style2.Text = "Style 2";
            this.TimestampMenuItem_Style2.Click += new System.EventHandler(this.On_View_Timestamp_Menu_Item);
            // 
            // TimestampMenuItem_Style3
            // 
            this.TimestampMenuItem_Style3.Name = "TimestampMenuItem_Style3";
            this.TimestampMenuItem_Style3.Size = new System.Drawing.Size(108, 22);
            this.TimestampMenuItem_Style3.Text = "Style 3";
            this.TimestampMenuItem_Style3.Click += new System.EventHandler(this.On_View_Timestamp_Menu_Item);
            // 
            // TimestampMenuItem_Style4
            // 
            this.TimestampMenuItem_Style4.Name = "TimestampMenuItem_Style4";
            this.TimestampMenuItem_Style4.Size = new System.Drawing.Size(108, 22);
            this.TimestampMenuItem_Style4.Text = "Style 4";
            this.TimestampMenuItem_Style4.Click += new System.EventHandler(this.On_View_Timestamp_Menu_Item);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(227, 6);
            // 
            // setStyleToolStripMenuItem
            // 
            this.setStyleToolStripMenuItem.Name = "setStyleToolStripMenuItem";
            this.setStyleToolStripMenuItem.Size = new System.Drawing.Size(230, 22);
            this.setStyleToolStripMenuItem.Text = "Colors and &Fonts...";
            this.setStyleToolStripMenuItem.Click += new System.EventHandler(this.On_View_ChangeColorsAndFonts);
            // 
            // otherPreferencesToolStripMenuItem
            // 
            this.otherPreferencesToolStripMenuItem.Name = "otherPreferencesToolStripMenuItem";
            this.otherPreferencesToolStripMenuItem.Size = new System.Drawing.Size(230, 22);
            this.otherPreferencesToolStripMenuItem.Text = "Other &Preferences...";
            this.otherPreferencesToolStripMenuItem.Click += new System.EventHandler(this.On_View_Change_Other_Preferences);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(227, 6);
            // 
            // clearWindowAndBackbufferToolStripMenuItem
            // 
            this.clearWindowAndBackbufferToolStripMenuItem.Name = "clearWindowAndBackbufferToolStripMenuItem";
            this.clearWindowAndBackbufferToolStripMenuItem.ShortcutKeyDisplayString = "Shift+Del";
            this.clearWindowAndBackbufferToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Delete)));
            this.clearWindowAndBackbufferToolStripMenuItem.Size = new System.Drawing.Size(230, 22);
            this.clearWindowAndBackbufferToolStripMenuItem.Text = "&Clear Screen Buffer";
            this.clearWindowAndBackbufferToolStripMenuItem.Click += new System.EventHandler(this.On_View_ClearWindowAndBackbuffer);
            // 
            // clearCommandHistoryToolStripMenuItem
            // 
            this.clearCommandHistoryToolStripMenuItem.Name = "clearCommandHistoryToolStripMenuItem";
            this.clearCommandHistoryToolStripMenuItem.Size = new System.Drawing.Size(230, 22);
            this.clearCommandHistoryToolStripMenuItem.Text = "Clear Command &History";
            this.clearCommandHistoryToolStripMenuItem.Click += new System.EventHandler(this.On_View_ClearCommandHistory);
            // 
            // connectionToolStripMenuItem
            // 
            this.connectionToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newConnectionToolStripMenuItem,
            this.openCloseToolStripMenuItem});
            this.connectionToolStripMenuItem.Name = "connectionToolStripMenuItem";
            this.connectionToolStripMenuItem.Size = new System.Drawing.Size(81, 20);
            this.connectionToolStripMenuItem.Text = "&Connection";
            // 
            // newConnectionToolStripMenuItem
            // 
            this.newConnectionToolStripMenuItem.Name = "newConnectionToolStripMenuItem";
            this.newConnectionToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.newConnectionToolStripMenuItem.Text = "&New Connection...";
            this.newConnectionToolStripMenuItem.ToolTipText = "Opens a new connection.";
            this.newConnectionToolStripMenuItem.Click += new System.EventHandler(this.On_Connection_NewConnection);
            // 
            // openCloseToolStripMenuItem
            // 
            this.openCloseToolStripMenuItem.Enabled = false;
            this.openCloseToolStripMenuItem.Name = "openCloseToolStripMenuItem";
            this.openCloseToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.openCloseToolStripMenuItem.Text = "&Close";
            this.openCloseToolStripMenuItem.ToolTipText = "Closes the existing connection.";
            this.openCloseToolStripMenuItem.Click += new System.EventHandler(this.On_Connection_OpenClose);
            // 
            // transferToolStripMenuItem
            // 
            this.transferToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sendFileToolStripMenuItem});
            this.transferToolStripMenuItem.Name = "transferToolStripMenuItem";
            this.transferToolStripMenuItem.Size = new System.Drawing.Size(62, 20);
            this.transferToolStripMenuItem.Text = "&Transfer";
            // 
            // sendFileToolStripMenuItem
            // 
            this.sendFileToolStripMenuItem.Name = "sendFileToolStripMenuItem";
            this.sendFileToolStripMenuItem.Size = new System.Drawing.Size(130, 22);
            this.sendFileToolStripMenuItem.Text = "&Send File...";
            this.sendFileToolStripMenuItem.Click += new System.EventHandler(this.On_Transfer_SendFile);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.systemLogToolStripMenuItem,
            this.toolStripSeparator8,
            this.setClearTerminalFileAssociatesToolStripMenuItem,
            this.toolStripSeparator1,
            this.checkForUpdatesToolStripMenuItem,
            this.aboutClearTerminalToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "&Help";
            // 
            // systemLogToolStripMenuItem
            // 
            this.systemLogToolStripMenuItem.Name = "systemLogToolStripMenuItem";
            this.systemLogToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
            this.systemLogToolStripMenuItem.Text = "&System Log";
            this.systemLogToolStripMenuItem.ToolTipText = "Shows the system log window.";
            this.systemLogToolStripMenuItem.Click += new System.EventHandler(this.On_Help_SystemLog);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(249, 6);
            // 
            // setClearTerminalFileAssociatesToolStripMenuItem
            // 
            this.setClearTerminalFileAssociatesToolStripMenuItem.Name = "setClearTerminalFileAssociatesToolStripMenuItem";
            this.setClearTerminalFileAssociatesToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
            this.setClearTerminalFileAssociatesToolStripMenuItem.Text = "Set &ClearTerminal File Association";
            this.setClearTerminalFileAssociatesToolStripMenuItem.Click += new System.EventHandler(this.On_Help_SetClearTerminalFileAssociation);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(249, 6);
            // 
            // checkForUpdatesToolStripMenuItem
            // 
            this.checkForUpdatesToolStripMenuItem.Name = "checkForUpdatesToolStripMenuItem";
            this.checkForUpdatesToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
            this.checkForUpdatesToolStripMenuItem.Text = "Chec&k for Updates";
            this.checkForUpdatesToolStripMenuItem.Click += new System.EventHandler(this.On_Help_CheckForUpdates);
            // 
            // aboutClearTerminalToolStripMenuItem
            // 
            this.aboutClearTerminalToolStripMenuItem.Name = "aboutClearTerminalToolStripMenuItem";
            this.aboutClearTerminalToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
            this.aboutClearTerminalToolStripMenuItem.Text = "&About ClearTerminal";
            this.aboutClearTerminalToolStripMenuItem.ToolTipText = "Displays version information about ClearTerminal.";
            this.aboutClearTerminalToolStripMenuItem.Click += new System.EventHandler(this.On_Help_About);
            // 
            // Invisible_Menu_Items
            // 
            this.Invisible_Menu_Items.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.scrollToBeginningToolStripMenuItem,
            this.scrollToEndToolStripMenuItem});
            this.Invisible_Menu_Items.Name = "Invisible_Menu_Items";
            this.Invisible_Menu_Items.Size = new System.Drawing.Size(115, 20);
            this.Invisible_Menu_Items.Text = "These are Invisible";
            // 
            // scrollToBeginningToolStripMenuItem
            // 
            this.scrollToBeginningToolStripMenuItem.Name = "scrollToBeginningToolStripMenuItem";
            this.scrollToBeginningToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Home)));
            this.scrollToBeginningToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
            this.scrollToBeginningToolStripMenuItem.Text = "Scroll to Beginning";
            this.scrollToBeginningToolStripMenuItem.Click += new System.EventHandler(this.On_Hotkey_ScrollToHome);
            // 
            // scrollToEndToolStripMenuItem
            // 
            this.scrollToEndToolStripMenuItem.Name = "scrollToEndToolStripMenuItem";
            this.scrollToEndToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.End)));
            this.scrollToEndToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
            this.scrollToEndToolStripMenuItem.Text = "Scroll to End";
            this.scrollToEndToolStripMenuItem.Click += new System.EventHandler(this.On_Hotkey_ScrollToEnd);
            // 
            // DCDLabel
            // 
            this.DCDLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.DCDLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DCDLabel.Location = new System.Drawing.Point(563, 491);
            this.DCDLabel.Name = "DCDLabel";
            this.DCDLabel.Size = new System.Drawing.Size(31, 16);
            this.DCDLabel.TabIndex = 6;
            this.DCDLabel.Text = "DCD";
            // 
            // DSRLabel
            // 
            this.DSRLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.DSRLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DSRLabel.Location = new System.Drawing.Point(531, 491);
            this.DSRLabel.Name = "DSRLabel";
            this.DSRLabel.Size = new System.Drawing.Size(31, 16);
            this.DSRLabel.TabIndex = 7;
            this.DSRLabel.Text = "DSR";
            // 
            // CTSLabel
            // 
            this.CTSLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CTSLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CTSLabel.Location = new System.Drawing.Point(595, 491);
            this.CTSLabel.Name = "CTSLabel";
            this.CTSLabel.Size = new System.Drawing.Size(31, 16);
            this.CTSLabel.TabIndex = 8;
            this.CTSLabel.Text = "CTS";
            // 
            // StatusLabel
            // 
            this.StatusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.StatusLabel.AutoEllipsis = true;
            this.StatusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.StatusLabel.Location = new System.Drawing.Point(4, 489);
            this.StatusLabel.Name = "StatusLabel";
            this.StatusLabel.Size = new System.Drawing.Size(488, 19);
            this.StatusLabel.TabIndex = 9;
            this.StatusLabel.Text = "Status Goes Here";
            this.StatusLabel.Click += new System.EventHandler(this.StatusLabel_Click);
            // 
            // RINGLabel
            // 
            this.RINGLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.RINGLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RINGLabel.Location = new System.Drawing.Point(498, 491);
            this.RINGLabel.Name = "RINGLabel";
            this.RINGLabel.Size = new System.Drawing.Size(34, 16);
            this.RINGLabel.TabIndex = 10;
            this.RINGLabel.Text = "RING";
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.SloganLabel);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Location = new System.Drawing.Point(0, 27);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(660, 71);
            this.panel1.TabIndex = 11;
            // 
            // SloganLabel
            // 
            this.SloganLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.SloganLabel.BackColor = System.Drawing.Color.White;
            this.SloganLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.SloganLabel.Font = new System.Drawing.Font("Arial", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SloganLabel.Location = new System.Drawing.Point(75, 0);
            this.SloganLabel.Margin = new System.Windows.Forms.Padding(0);
            this.SloganLabel.Name = "SloganLabel";
            this.SloganLabel.Size = new System.Drawing.Size(585, 70);
            this.SloganLabel.TabIndex = 4;
            this.SloganLabel.Text = "ElviRio: Be Wireless Device Confident";
            this.SloganLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.SloganLabel.UseCompatibleTextRendering = true;
            this.SloganLabel.Click += new System.EventHandler(this.On_GARBEREX_Logo_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox1.Image = global::ClearTerminal.Properties.Resources.garberex_logo;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(75, 70);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.On_GARBEREX_Logo_Click);
            // 
            // AutoScrollButton
            // 
            this.AutoScrollButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.AutoScrollButton.Image = ((System.Drawing.Image)(resources.GetObject("AutoScrollButton.Image")));
            this.AutoScrollButton.Location = new System.Drawing.Point(628, 487);
            this.AutoScrollButton.Name = "AutoScrollButton";
            this.AutoScrollButton.Size = new System.Drawing.Size(20, 20);
            this.AutoScrollButton.TabIndex = 12;
            this.AutoScrollButton.TabStop = false;
            this.AutoScrollButton.UseVisualStyleBackColor = true;
            this.AutoScrollButton.Click += new System.EventHandler(this.AutoScrollButton_Click);
            // 
            // CommandBox
            // 
            this.CommandBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.CommandBox.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.CommandBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CommandBox.Location = new System.Drawing.Point(0, 457);
            this.CommandBox.Margin = new System.Windows.Forms.Padding(0);
            this.CommandBox.Name = "CommandBox";
            this.CommandBox.Size = new System.Drawing.Size(660, 28);
            this.CommandBox.TabIndex = 1;
            this.CommandBox.TabStop = false;
            this.CommandBox.Enter += new System.EventHandler(this.UI_Item_Entered);
            this.CommandBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.CommandBox_KeyPress);
            this.CommandBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CommandBox_KeyDown);
            // 
            // term
            // 
            this.term.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.term.AutoScroll = true;
            this.term.AutoScrollMinSize = new System.Drawing.Size(10, 18);
            this.term.AutoScrollOnNewData = true;
            this.term.BackColor = System.Drawing.Color.White;
            this.term.ClearType = false;
            this.term.Connected = false;
            this.term.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.term.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.term.ForeColor = System.Drawing.Color.Black;
            this.term.Location = new System.Drawing.Point(0, 98);
            this.term.Margin = new System.Windows.Forms.Padding(0);
            this.term.MinDimensions = new System.Drawing.Size(1, 1);
            this.term.Name = "term";
            this.term.Selection = null;
            this.term.Size = new System.Drawing.Size(660, 356);
            this.term.TabIndex = 0;
            this.term.TabStop = false;
            this.term.Text = "terminalControl1";
            this.term.OnAddTimestamp += new TerminalControl.AddTimestampDelegate(this.term_OnAddTimestamp);
            this.term.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.term_KeyPress);
            this.term.Enter += new System.EventHandler(this.UI_Item_Entered);
            this.term.OnAutoScrollChanged += new TerminalControl.AutoScrollChangedDelegate(this.term_OnAutoScrollChanged);
            this.term.KeyDown += new System.Windows.Forms.KeyEventHandler(this.term_KeyDown);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(660, 510);
            this.Controls.Add(this.AutoScrollButton);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.RINGLabel);
            this.Controls.Add(this.StatusLabel);
            this.Controls.Add(this.CTSLabel);
            this.Controls.Add(this.DSRLabel);
            this.Controls.Add(this.DCDLabel);
            this.Controls.Add(this.CommandBox);
            this.Controls.Add(this.term);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MinimumSize = new System.Drawing.Size(300, 200);
            this.Name = "MainForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "ClearTerminal";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.On_Form_Closing);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
