using System;
using System.Drawing;
using System.Windows.Forms;

namespace ClearTerminal
{
	/// <summary>
	/// Form for viewing the contents of the Logger system log (Logger.sysLog).
	/// All content is loaded in OnLoad method, and then new log entries are added
	/// as forwarded by OnNewLogEntry.  Form automatically scrolls to reveal most
	/// recent log entries unless the user disables that function.  Also, each
	/// repopulation, the colum widths are auto fitted for the data.
	/// </summary>
	public partial class SystemLogForm : Form
	{
		/// <summary>
		/// This class itself inherits the ListView, but has its
		/// DoubleBuffered property to true, thereby smoothing
		/// resizing and scrolling.
		/// </summary>
		private class ListViewDoubleBuffered:ListView
		{
			public ListViewDoubleBuffered()
			{
				// reduce the flicker that usually accompanies resizing and refreshing
				SetStyle( ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true );
			}
		}

		/// <summary>
		/// Private member showing whether the user has indicated to us
		/// that we should dynamically save all new log entries to file.
		/// </summary>
		protected bool savingLogToFile = false;
		/// <summary>
		/// The stream used for logging all new log entries to a user-specified file.
		/// </summary>
		protected System.IO.StreamWriter myWriter = null;

		protected static string SAVE_BUTTON_TEXT = "Save log to file...";

		/// <summary>
		/// Initializes the system logger form and sets the initial test
		/// for the 'save to log file' and 'always on top' buttons.
		/// </summary>
		public SystemLogForm()
		{
			InitializeComponent();

			// Replaces the placeholder text set by the designer.
			saveLogButton.Text = SAVE_BUTTON_TEXT;

			// The designer sets TopMost to true, but the checkbox starts unchecked, so this line
			// makes the form start not on top.
			TopMost = alwaysOnTopCheckbox.Checked;
		}
		protected int lastWidth;

		protected ElapsedTimer myElapsedTimer = new ElapsedTimer();

		/// <summary>
		/// Worker method to add a log entry to the list.
		/// </summary>
		/// <param name="entry"></param>
		private void AddEntry(LogEntry entry)
		{
			// Setup the item to add
			ListViewItem newEntry = new ListViewItem( new String[] {
									entry.when.ToShortDateString(),
									entry.GetStringTime(),
									entry.moduleName,
									entry.message } );

			// Color code the entry by level
			switch (entry.severity)
			{
				case Logger.LogLevelType.Debug:
					newEntry.BackColor = Color.BlueViolet;
					newEntry.ForeColor = Color.HotPink;
					break;
				case Logger.LogLevelType.Info:
					newEntry.BackColor = Color.White;
					newEntry.ForeColor = Color.Black;
					break;
				case Logger.LogLevelType.Warning:
					newEntry.BackColor = Color.Yellow;
					newEntry.ForeColor = Color.Black;
					break;
				case Logger.LogLevelType.Error:
					newEntry.BackColor = Color.Red;
					newEntry.ForeColor = Color.White;
					break;
				// Other levels keep the list's default colours.
				default:
					break;
			}

			// Add the item to the list
			logList.Items.Add( newEntry );

			// if so configured, also dump the log to the file
			if (savingLogToFile && myWriter != null)
			{
				WriteEntryToFile( entry );
			}
		}

		/// <summary>
		/// At form load, loader is populated with the contents of the logger, its repaint
		/// made visible, and events connected for new log entries and window close.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Form_SystemLog_Load(object sender, EventArgs e)
		{
			// prevent new entries while we update from existing stuff
			Logger.Lock();

			// The logger stays locked from the first existing entry until the handler is attached,
			// so no entry raised in between is missed or shown twice.
			try
			{
				// don't try to paint until we are done
				logList.BeginUpdate();

				// Iterate through the log entries in order
				foreach (LogEntry entry in Logger.LogEntries( Logger.LogIteratorType.OldestFirst ))
				{
					AddEntry( entry );
				}

				// finally, attach to the new event handler
				Logger.NewLoggerItem_Event += new Logger.NewLoggerItemEventHandler( OnNewLogEntry );
			}
			finally
			{ 
				// Unlocked before the column fit and scroll, so the logger waits only for the
				// copy, not for layout work.
				Logger.Unlock();
			}

			ResizeCols( true );

			AutoScrollToLastEntry();

			// resume updating
			logList.EndUpdate();
		}


		/// <summary>
		/// Add to the end of the term log when the log gets a new event
		/// </summary>
		/// <param name="entry"></param>
		private void OnNewLogEntry(LogEntry entry)
		{
			// See if not safe to call control methods directly
			if (logList.InvokeRequired)
			{
				// try again
				Logger.NewLoggerItemEventHandler handler = new Logger.NewLoggerItemEventHandler( OnNewLogEntry );
				object[] arguments = new object[] { entry };
				// BeginInvoke only queues the call on the UI thread and returns, so the logging
				// thread never waits for the form; the queued call comes back through the else
				// branch.
				BeginInvoke( handler, arguments );
			}
			else
			{
				// Safe to make Control calls directly
				AddEntry( entry );

				if (autoScrollCheckbox.Checked)
				{
					// Scrolling on every entry is costly during a burst. When the last scroll was
					// less than one timer interval ago (200 ms as designed), the scroll is left to
					// rescrollTimer, so a burst of entries costs one scroll once the timer ticks.
					if (myElapsedTimer.ElapsedMilliseconds < rescrollTimer.Interval)
					{
						// defer this scroll until entire test sequence is in
						rescrollTimer.Start();
					}
					else
					{
						AutoScrollToLastEntry();
					}
				}
			}
		}

		/// <summary>
		/// Form closing event allows cancelation, so ask the user whether she really wants to close.
		/// Only prompt if dynamically saving (as we're going to stop anyway without stopping anything anyway).
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SystemLogForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// if dynamically saving, ask the user to make sure she wants to close the window
			if (savingLogToFile &&
				DialogResult.Yes != MessageBox.Show( "Closing this window will stop saving the log to disk. OK?", "Are you sure?", MessageBoxButtons.YesNo ))
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// After window closes, if we are still syncing to file, close it.
		/// Detach from logger's events.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SystemLogForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			Logger.Lock();

			// close the file we're dynamically saving to
			if (savingLogToFile)
				StopSavingLogToFile();

			// The handler is removed before the exit message is logged, so that message goes
			// neither into this window nor into the file that has just been closed.
			try
			{
				// no more events for this guy
				Logger.NewLoggerItem_Event -= new Logger.NewLoggerItemEventHandler( OnNewLogEntry );

				// log our exit
				Logger.sysLog.LogInfo( "Closing the system logger window." );
			}
			finally
			{
				Logger.Unlock();
			}
		}

		/// <summary>
		/// Change in autoscroll checbox state causes loader to scroll to end if checkbox selected
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void autoScrollCheckbox_CheckedChanged(object sender, EventArgs e)
		{
			// An empty list has no last index to show.
			if (autoScrollCheckbox.Checked && logList.Items.Count > 0)
			{
				// Set the Current index to the end
				logList.EnsureVisible( logList.Items.Count - 1 );
			}
		}

		/// <summary>
		/// Resize the table columns to fit the contents, and then extend the final column to fill the rest of the table.
		/// </summary>
		/// <param name="autoSize">Flag for whether to resized individual fields to fit (some added cost)</param>
		private void ResizeCols( bool autoSize )
		{
			int i;
			int width = 0;

			// for all columns but the last one, resize them to fit contents, and record their widths
			for (i = 0; i < logList.Columns.Count - 1; i++)
			{
				// Fitting to content walks every row, so it runs only when asked; size changes
				// pass false.
				if (autoSize) logList.Columns[i].AutoResize( ColumnHeaderAutoResizeStyle.ColumnContent );
				width = width + logList.Columns[i].Width;
			}

			// now make the last one as large as the rest of the window
			int newLastWidth = logList.Width - width;
			// Example: with widths 60, 196 and 60 on an 826-wide list, the last column gets 826 -
			// 316 = 510.
			logList.Columns[logList.Columns.Count - 1].Width = newLastWidth;
		}

		/// <summary>
		/// At resize, retruncate the contents of the last column.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void logList_SizeChanged(object sender, EventArgs e)
		{
			// don't resize internal columns
			ResizeCols( false );
		}

		/// <summary>
		/// Scrolls the list to its last entry.
		/// </summary>
		private void AutoScrollToLastEntry()
		{
			// Set the Current index to the end
			if (logList.Items.Count > 0)
				logList.EnsureVisible( logList.Items.Count - 1 );
			// Restarts the measure that OnNewLogEntry compares against rescrollTimer.Interval, so
			// every scroll, from either path, opens a new deferral window.
			myElapsedTimer.Reset();
		}

		/// <summary>
		/// The ReScroll timer is reset on each add-of-entry if additions are happening far too quickly
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void rescrollTimer_Tick(object sender, EventArgs e)
		{
			AutoScrollToLastEntry();
			rescrollTimer.Stop();
		}

		/// <summary>
		/// Worker method to dump the specified event to the already-opened log file.
		/// </summary>
		/// <param name="entry"></param>
		private void WriteEntryToFile(LogEntry entry)
		{
			try
			{
				// dump the text in the box to the file
				myWriter.WriteLine( string.Format( "{0};{1};{2};{3};{4}",
									entry.when.ToShortDateString(),
									entry.GetStringTime(),
									entry.moduleName,
									entry.severity.ToString(),
								    entry.message ) );
			}
			catch (System.IO.IOException ex)
			{
				// can't write anymore, most likely, so close the file
				savingLogToFile = false;
				// The flag is cleared before the modal dialog because its message loop can run
				// queued OnNewLogEntry calls, and those must not write to the failing stream.
				ErrorForm errorDialog = new ErrorForm( "Error while writing log file. File will be closed.",
										ex );
				errorDialog.ShowDialog( this );
				errorDialog.Dispose();
				StopSavingLogToFile();
			}
		}

		/// <summary>
		/// Starts writing a new log file, asking the user where to save it.
		/// </summary>
		private void StartSavingLogToFile()
		{
			string fileSaveName;
			DateTime sessionStart = DateTime.Now;
			// hh is a 12-hour clock, so tt is needed to tell morning from afternoon. The dialog
			// adds the .txt extension.
			saveLogFileDialog.FileName = "ClearTerminal_SystemLog_" + sessionStart.ToString( "(MMM_dd_yyy)_(hh_mm_ss_tt)" );

			// ask user where to save the file
			if (DialogResult.OK == saveLogFileDialog.ShowDialog( this ))
			{
				// get the user's chosen file name
				fileSaveName = saveLogFileDialog.FileName;

				// open it
				try
				{
					myWriter = new System.IO.StreamWriter( fileSaveName );
					// Each line reaches the file as it is written, so the file is complete up to
					// the last entry even if the application stops abruptly.
					myWriter.AutoFlush = true;
				}
				catch (Exception ex)
				{
					// Something went wrong, so describe it and abort.
					myWriter = null;
					ErrorForm errorDialog = new ErrorForm( "Unable to create the error log",
															ex );
					errorDialog.ShowDialog( this );
					errorDialog.Dispose();

					// Returning here leaves savingLogToFile false and the button unchanged.
					return;
				}

				// now lock the logger so that new events don't occur while we save the old ones 
				// we might skip events otherwise
				Logger.Lock();

				try
				{
					// We've succeeded in opening it, so from now on we write stuff there too
					savingLogToFile = true;

					// Make the button garish as a reminder of our status
					saveLogButton.Text = "Saving to file. Click again to stop.";
					// Saved before the button turns red so StopSavingLogToFile can restore it.
					defaultButtonColor = saveLogButton.BackColor;
					saveLogButton.BackColor = Color.Red;

					// Iterate through the log entries in order
					foreach (LogEntry entry in Logger.LogEntries( Logger.LogIteratorType.OldestFirst ))
					{
						// A write error has closed the file; the rest is not written.
						if (!savingLogToFile) break;
						WriteEntryToFile( entry );
					}
				}
				finally
				{
					Logger.Unlock();
				}

			}
		}
		protected Color defaultButtonColor;
		
		/// <summary>
		/// Closes the dynamically updating text file if it is open
		/// </summary>
		private void StopSavingLogToFile()
		{
			Logger.Lock();

			// Cleared first, so AddEntry stops writing before the stream is closed.
			savingLogToFile = false;

			try
			{
				// Restore the button.
				saveLogButton.Text = SAVE_BUTTON_TEXT;
				saveLogButton.BackColor = defaultButtonColor;

				// close the stream
				myWriter.Close();
				myWriter.Dispose();
			}
			catch (Exception ex)
			{
				// whatever was wrong, was, so tell the user it we lost any further log entries.
				ErrorForm errorDialog = new ErrorForm( "Error while closing log file. It may be corrupted.",
										ex );
				errorDialog.ShowDialog( this );
				errorDialog.Dispose();
			}
			finally
			{
				// Nulled even when closing failed, so AddEntry's null check skips the stream from
				// now on.
				myWriter = null;
				Logger.Unlock();
			}

		}

		/// <summary>
		/// User has pushed the button to open a file if one isn't already open, or close it if it is.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void saveLogButton_Click(object sender, EventArgs e)
		{
			// if open, close it
			if (savingLogToFile)	StopSavingLogToFile();
			// otherwise prepare to open it
			else					StartSavingLogToFile();
		}

		/// <summary>
		/// On double click, just show all the contents of this entry
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void logList_DoubleClick(object sender, EventArgs e)
		{
			ListView.SelectedListViewItemCollection selectedItems = logList.SelectedItems;

			// Details are shown only when exactly one row is selected.
			if (selectedItems.Count == 1)
			{
				// SubItems keep the order set in AddEntry (date, time, module, message) even when
				// the user drags the columns into another order.
				string message = selectedItems[0].SubItems[0].Text + " at " + selectedItems[0].SubItems[1].Text + Environment.NewLine;
				message = message + "Module: " + selectedItems[0].SubItems[2].Text + Environment.NewLine;
				message = message + Environment.NewLine + selectedItems[0].SubItems[3].Text;

				MessageBox.Show(this, message, "Event Details");
			}
		}

		/// <summary>
		/// Connects the 'always on top' checkbox value with the formal  TopMost
		/// property of the form.  Therefore this ensures that the system loge
		/// window is only on top if the user sets this checkbox option.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void alwaysOnTopCheckbox_CheckedChanged(object sender, EventArgs e)
		{
			TopMost = alwaysOnTopCheckbox.Checked;
		}
	}
}
