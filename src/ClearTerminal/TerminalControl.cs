/*
 * Displays a byte stream as terminal text in a scrollable WinForms control, keeping every line in
 * a fixed-length ring of TerminalLineEntry slots. Write splits incoming bytes into printable runs
 * and control bytes. WriteRaw stores each run at the cursor in the current palette style and wraps
 * it at the virtual width, while control bytes move the cursor. CursorLF appends lines and, once
 * the ring is full, moves lineOrigin past the oldest line. OnPaint turns client pixels into screen
 * rows counted from lineOrigin, maps those rows to ring slots, and draws each line as runs of
 * same-styled text. Selection, search and double-click store ring slots, so CursorLF and
 * MaxBufferLines adjust or clear the selection when lines are dropped or moved.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text;

namespace ClearTerminal
{
	/// <summary>
	/// Ring invariant: numLines counts filled slots, lineOrigin is the slot of the oldest line and
	/// lastLineIndex the newest, so screen row r lives in slot (r + lineOrigin) % maxBufferLines.
	/// While numLines is below maxBufferLines, lineOrigin stays 0 and lastLineIndex equals numLines
	/// - 1.
	/// </summary>
	public class TerminalControl : ScrollableControl
	{
		/// <summary>
		/// Palette slot for selected text, one past the entries 0 through 255 that SetStyle and the
		/// palette accessors accept; stylePalette has room for it.
		/// </summary>
		public const int				SELECTED_STYLE_INDEX = 0x100;

		protected bool					clearTypeEnabled = false;
		/// <summary>
		/// Pixel size of one character cell, set by the Font setter; it stays 0 until a font passes
		/// the monospace check, which OnSizeChanged tests before dividing by it.
		/// </summary>
		protected int					fontWidth;
		protected int					fontHeight;
		/// <summary>
		/// Ring of line slots, maxBufferLines long; a slot stays null until a line is created in
		/// it.
		/// </summary>
		protected TerminalLineEntry[]	buff;
		internal int					numLines;
		internal int					lineOrigin;
		internal int					lastLineIndex;
		internal int					maxBufferLines;
		protected int					physRows;
		protected int					physCols;
		/// <summary>
		/// Cursor column and ring slot, not a screen row; CursorPos converts the slot to a row of
		/// the virtual screen.
		/// </summary>
		internal int					cursorPhysX;
		internal int					cursorPhysY;
		protected bool					updatesSuspended   = false;
		protected bool					autoScrollOnUpdatesResumed = false;
		/// <summary>
		/// minRows and minCols are floors set through MinDimensions; virtRows and virtCols are the
		/// terminal size in cells, which OnSizeChanged sets to the physical size raised to those
		/// floors.
		/// </summary>
		protected int					minRows			 = 1;
		protected int					minCols			 = 1;
		protected int					virtRows		 = 1;
		protected int					virtCols		 = 1;
		protected bool					autoScrollEnabled = true;
		protected TextFormatFlags		formatFlags;
		protected Style[]				stylePalette	  = new Style[SELECTED_STYLE_INDEX + 1];
		/// <summary>
		/// Style given to newly written bytes; 15 is foreground 15 on background 0 in the palette
		/// CreateANSIColorPalette builds, that is white on black.
		/// </summary>
		protected int					currentStyleIndex = 15;
		/// <summary>
		/// Style painted on rows with no line and given to lines created above the bottom of the
		/// virtual screen.
		/// </summary>
		protected int					screenClearStyle;
		/// <summary>
		/// Reused by Write(byte) so a single byte needs no new array.
		/// </summary>
		protected byte[]				singleByteArray	 = new byte[1];
		public bool						LineWrap = true;
		/// <summary>
		/// True after a line feed, so the next printable data or line feed starts a new line and
		/// may raise OnAddTimestamp.
		/// </summary>
		protected bool					lastDataWasLF = true;
		protected bool					connected = false;
		/// <summary>
		/// Selection endpoints are ring slots, not screen rows, with the start before the end.
		/// </summary>
		protected SelectionInfo			selection;
		protected SearchInfo			searchInfo;
		/// <summary>
		/// Set while the left button is held; the start row is a screen row counted from
		/// lineOrigin, not a slot.
		/// </summary>
		protected bool					mouseTracking;
		protected int					mouseStartRow;
		protected int					mouseStartCol;
		protected char[]				wordDelimiters;

		public TerminalControl()
		{
			formatFlags = TextFormatFlags.NoPrefix | TextFormatFlags.NoClipping | TextFormatFlags.NoPadding;
			// The palette comes first: setting Font can create the handle, which reads ForeColor.
			CreateANSIColorPalette();
			Font = new Font(FontFamily.GenericMonospace, 12, FontStyle.Regular, GraphicsUnit.Point);
			CreateCharMap();
			SelectionStyle = new Style(Color.White, Color.DodgerBlue);
			// numLines must be 1 before MaxBufferLines is set, because the setter returns without
			// allocating while numLines is 0, as it does during the Font assignment above. buff[0]
			// can only be filled after that setter has allocated the array.
			numLines = 1;
			MaxBufferLines = 1000000;
			buff[0] = new TerminalLineEntry(currentStyleIndex);
			screenClearStyle = currentStyleIndex;
			CreateWordDelimiters();
			Cursor = Cursors.IBeam;
			InitializeComponent();
		}
		
		/// <summary>
		/// Fills the static charMap shared by every TerminalLineEntry. Bytes 32 through 127 show as
		/// themselves and every other byte as a space, so control bytes stored through WriteRaw,
		/// and the zero bytes of unwritten cells, draw blank.
		/// </summary>
		protected void CreateCharMap()
		{
			for (int i=0;i<TerminalLineEntry.charMap.Length;i++)
			{
				if (i >= 32 && i < 128)
				{
					TerminalLineEntry.charMap[i] = (byte)i;	// 1:1 mapping but... with one exception.
				}
				else
				{
					TerminalLineEntry.charMap[i] = (byte)' ';
				}
			}
			TerminalLineEntry.charMap[0x15] = (byte)'-';	// A favorite simulated-but-not-supported character in 
															// BBS games - the "crossed out" character for the Latin-1 character set
															// (code point 0xD7).
		}
		
		/// <summary>
		/// The array length must match what is filled: the 33 codes 0 through 0x20 (control
		/// characters and space), then '=' and 0x7f. DoubleClick passes it to IndexOfAny and
		/// LastIndexOfAny.
		/// </summary>
		protected void CreateWordDelimiters()
		{
			// Double-clicking selects a word, which is delineated by these characters.
			// Ideally this should also take into account style changes.
			int i;
			int j = 0;
			
			wordDelimiters = new char[35];			// Initial space, ctrl chars, and punctuation.
			
			for (i = 0; i <= 0x20; i++)
			{
				wordDelimiters[j] = (char)i;
				j++;
			}
			
			wordDelimiters[j] = '=';
			j++;
			
			wordDelimiters[j] = (char)0x7f;
			j++;
		}
				
		/// <summary>
		/// Wires the mouse handlers that build selections; it runs last in the constructor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();

			this.DoubleClick += new System.EventHandler(TerminalControl_DoubleClick);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(TerminalControl_MouseMove);
			this.MouseDown += new MouseEventHandler(TerminalControl_MouseDown);
			this.MouseUp += new MouseEventHandler(TerminalControl_MouseUp);
			
			this.ResumeLayout(false);
		}
		
		public bool Search(string str, SearchInfo.SearchType type, SearchInfo.SearchDirection direction)
		{
			// Will return the first match starting at the top of the visible client window in the given direction.
			// If a search fails, call SearchNext() to search in the same direction from the failed location.
			// Will return false on search failure or str is null or zero-length.
			int row = 0;
			int col = 0;
			int bottomRow = 0;
			int rightCol = 0;
			
			if (str == null || str.Length <= 0)
			{
				return false;
			}
			searchInfo = new SearchInfo();
			searchInfo.type = type;
			searchInfo.direction = direction;
			searchInfo.searchStr = str;
			// ClientPointToBuffer adds the scroll offset, so both corners come back as screen rows
			// counted from lineOrigin; the lines below turn them into ring slots.
			ClientPointToBuffer(0, 0, out row, out col);
			ClientPointToBuffer(ClientSize.Width, ClientSize.Height, out bottomRow, out rightCol);
			row = (row + lineOrigin) % maxBufferLines;
			// The bottom row is clamped before mapping, so a client area taller than the buffer
			// cannot map past the last screen row.
			if (bottomRow >= maxBufferLines)
			{
				bottomRow = maxBufferLines - 1;
			}
			bottomRow = (bottomRow + lineOrigin) % maxBufferLines;
			
			// ForwardFromBeginning takes the default branch: it starts at the oldest line and
			// continues as a plain Forward search. BackwardFromEnd likewise starts at the newest
			// line and continues as Backward.
			switch(direction)
			{
				case SearchInfo.SearchDirection.Forward:
					searchInfo.startRow = row;
					searchInfo.startCol = col;
				break;
				
				case SearchInfo.SearchDirection.Backward:
					if (bottomRow >= numLines)
					{
						bottomRow = numLines - 1;
					}
					searchInfo.startRow = bottomRow;
					searchInfo.startCol = buff[searchInfo.startRow].Length - 1;
					if (searchInfo.startCol < 0)
					{
						searchInfo.startCol = 0;
					}
				break;
				
				case SearchInfo.SearchDirection.BackwardFromEnd:
					searchInfo.startRow = (lineOrigin + numLines - 1) % numLines;
					searchInfo.startCol = buff[searchInfo.startRow].Length - 1;
					if (searchInfo.startCol < 0)
					{
						searchInfo.startCol = 0;
					}
					searchInfo.direction = SearchInfo.SearchDirection.Backward;
				break;
				
				default:
					searchInfo.startRow = lineOrigin;
					searchInfo.startCol = 0;
					searchInfo.direction = SearchInfo.SearchDirection.Forward;
				break;
			}
			
			// These final clamps keep the starting point inside a filled slot; on an empty line
			// startCol ends at 0.
			if (searchInfo.startRow >= numLines)
			{
				searchInfo.startRow = numLines - 1;
			}
			
			if (buff[searchInfo.startRow] == null)
			{
				return false;
			}
			
			if (searchInfo.startCol >= buff[searchInfo.startRow].Length)
			{
				searchInfo.startCol = buff[searchInfo.startRow].Length - 1;
			}
			if (searchInfo.startCol < 0)
			{
				searchInfo.startCol = 0;
			}
			
			// cursorRow and cursorCol are where SearchNext resumes, while startRow and startCol
			// keep the origin of the search.
			searchInfo.cursorCol = searchInfo.startCol;
			searchInfo.cursorRow = searchInfo.startRow;
			return SearchNext();
		}
		
		public void ScrollToEnd()
		{
			// The control limits the position to its scroll range, so Int32.MaxValue lands on the
			// last row. Any explicit scroll here turns auto-scroll off, which raises
			// OnAutoScrollChanged.
			AutoScrollPosition = new Point(0, Int32.MaxValue);
			AutoScrollOnNewData = false;
		}
		
		public void ScrollToBeginning()
		{
			AutoScrollPosition = new Point(0, 0);
			AutoScrollOnNewData = false;
		}
		
		public void ScrollByPage(bool forward)
		{
			// True: page forwards; false: page backwards.
			int y;
			Point p = AutoScrollPosition;
			
			// AutoScrollPosition reads back negative but is set with positive offsets, so the
			// current offset is negated first. Example: read as (0, -320) with a 400-pixel client,
			// paging forward sets 720.
			y = -p.Y;
			y += forward? ClientRectangle.Height : -ClientRectangle.Height;
			AutoScrollPosition = new Point(AutoScrollPosition.X, y);
			AutoScrollOnNewData = false;
		}
		
		protected void AutoScrollToSelection()
		{
			// auto-scrolls to the selection if the selection is not visible; does nothing otherwise.
			if (selection == null)
			{
				return;
			}
			
			// The target is the middle column of the selection and the screen row of its first
			// line. The slot is converted back to a row counted from lineOrigin, adding numLines
			// when the slot lies before the origin in the ring.
			int targetX = (selection.startCol + selection.endCol) / 2;
			int targetY = selection.startRow - lineOrigin;
			if (targetY < 0)
			{
				targetY += numLines;
			}
			
			int upperLeftPhysRow;
			int upperLeftPhysCol;
			int lowerRightPhysRow;
			int lowerRightPhysCol;
			
			ClientPointToBuffer(0, 0, out upperLeftPhysRow, out upperLeftPhysCol);
			ClientPointToBuffer(ClientRectangle.Width - 1, ClientRectangle.Height - 1, out lowerRightPhysRow, out lowerRightPhysCol);
			
			// The comparisons are strict, so a target on the first or last visible row or column
			// counts as not visible and is re-centred.
			if (targetY > upperLeftPhysRow && targetY < lowerRightPhysRow && targetX > upperLeftPhysCol && targetX < lowerRightPhysCol)
			{
				return;		// We don't need to scroll. The selection is visible.
			}
			
			// Example: target row 500 with fontHeight 16 and a 400-pixel client scrolls to y =
			// 8000 - 200 = 7800, which puts the match mid-screen.
			int clientXCoord = targetX * fontWidth;
			int clientYCoord = targetY * fontHeight;
			
			AutoScrollPosition = new Point(clientXCoord - ClientRectangle.Width / 2, clientYCoord - ClientRectangle.Height / 2);
			AutoScrollOnNewData = false;
		}
		
		public bool SearchNext()
		{
			// Continues the most recent search.
			// Returns false on failure or that we're out of search-able data, true otherwise.
			if (searchInfo == null)
			{
				return false;
			}
			
			// A missing line at the resume slot ends the search and rewinds the resume point to
			// slot 0.
			if (buff[searchInfo.cursorRow] == null)
			{
				searchInfo.cursorRow = 0;
				searchInfo.cursorCol = 0;
				return false;
			}
			
			StringComparison comparison;
			string lineText;
			int foundIndex;
			int counter = 0;
			ElapsedTimer elapsed = new ElapsedTimer();
			
			// Any type other than CaseSensitive, IgnoreCase included, compares ordinally without
			// regard to case.
			switch(searchInfo.type)
			{
				case SearchInfo.SearchType.CaseSensitive:
					comparison = StringComparison.Ordinal;
				break;
				
				default:
					comparison = StringComparison.OrdinalIgnoreCase;
				break;
			}
			
			while(true)
			{
				// infinite search - we'll check break conditions at the end of the loop.
				lineText = buff[searchInfo.cursorRow].ToString();
				
				switch(searchInfo.direction)
				{
					case SearchInfo.SearchDirection.Forward:
						if (searchInfo.cursorCol < lineText.Length)
						{
							foundIndex = lineText.IndexOf(searchInfo.searchStr, searchInfo.cursorCol, comparison);
						}
						else
						{
							foundIndex = -1;		// never found.
						}
						
						if (foundIndex >= 0)	// Found it.
						{
							selection = new SelectionInfo(searchInfo.cursorRow, foundIndex, searchInfo.cursorRow, 
															foundIndex + searchInfo.searchStr.Length - 1);
							// Resuming one column past the match start lets the next call find a
							// later or overlapping match on the same line.
							searchInfo.cursorCol = foundIndex + 1;
							AutoScrollToSelection();
							Invalidate();
							return true;
						}
						else
						{
							// Try next row.
							int nextRow = (searchInfo.cursorRow + 1) % numLines;
							if (nextRow != lineOrigin)
							{
								searchInfo.cursorRow = nextRow;
								searchInfo.cursorCol = 0;
							}
							else
							{
								return false;		// No match in the visible lines.
							}
						}
						
					break;
					
					case SearchInfo.SearchDirection.Backward:
						if (lineText.Length > 0 && searchInfo.cursorCol >= 0)
						{
							foundIndex = lineText.LastIndexOf(searchInfo.searchStr, searchInfo.cursorCol, comparison);
						}
						else
						{
							foundIndex = -1;	// Never found.
						}
						
						if (foundIndex >= 0)	// Found it.
						{
							selection = new SelectionInfo(searchInfo.cursorRow, foundIndex, searchInfo.cursorRow, 
															foundIndex + searchInfo.searchStr.Length - 1);
							// Resumes one column before the match start. After a match at column 0
							// this is -1, so the next call skips the rest of the line and moves to
							// the row above.
							searchInfo.cursorCol = foundIndex - 1;
							AutoScrollToSelection();
							Invalidate();
							return true;
						}
						else
						{
							// Check the row above.
							if (searchInfo.cursorRow == lineOrigin)
							{
								// We're at the top of the buffer.
								return false;		// No match found in the entire search area.
							}
							
							// Steps up through the ring, from slot 0 to slot numLines - 1, and
							// resumes at that line's last cell.
							searchInfo.cursorRow--;
							if (searchInfo.cursorRow < 0)
							{
								searchInfo.cursorRow += numLines;
							}
							searchInfo.cursorCol = buff[searchInfo.cursorRow].Length - 1;
							if (searchInfo.startCol < 0)
							{
								searchInfo.startCol = 0;
							}
						}
					break;

					default:		// programming error
						return false;
				}				
				
				// Every 10,000 rows the elapsed time is checked. Once more than 5000 ms have
				// passed, the user is asked whether to continue, and the question can come back
				// every 10,000 rows after that.
				counter++;
				if (counter > 10000)
				{
					// We don't want a search to run forever.
					if (elapsed.ElapsedMilliseconds > 5000 && (MessageBox.Show("The search is taking a long time. Would you like to continue searching?",
								"Lengthy Search...", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No))
					{
						return false;
					}
					
					counter = 0;
				}
			}
		}
		
		protected override void OnGotFocus(EventArgs e)
		{
			// Focus switches DrawCursor between a filled block and an outline, so the cursor cell
			// is repainted.
			InvalidateCursor();
			base.OnGotFocus(e);
		}

		// Every typed character is the terminal's, so no plain letter is taken as a menu mnemonic;
		// Alt+letter and the shortcut keys come as no typed character and still reach the menus.
		protected override bool IsInputChar(char charCode)
		{
			return true;
		}

		
		[Description("Minimum dimensions in rows and cols.")]
		[Category("Values")]
		[Browsable(true)]
		public Size MinDimensions
		{
			get
			{
				return new Size(minCols, minRows);
			}
			set
			{
				// Each dimension is raised to at least 1, then the virtual size and the buffer
				// length are raised so that neither is below the new minimum. Physical rows and
				// columns are only recomputed by the next OnSizeChanged.
				if (value.Width < 1)
				{
					value.Width = 1;
				}
				if (value.Height < 1)
				{
					value.Height = 1;
				}
				minRows = value.Height;
				minCols = value.Width;
				if (virtRows < minRows)
				{
					virtRows = minRows;
				}
				if (virtCols < minCols)
				{
					virtCols = minCols;
				}
				if (MaxBufferLines < minRows)
				{
					MaxBufferLines = minRows;
				}
				AdjustScrollBars();
			}
		}
		
		[Description("Enables or disables Cleartype font rendering")]
		[Category("Values")]
		[DefaultValue(true)]
		[Browsable(true)]
		public bool ClearType
		{
			// Clear type speed if left enabled is slow and ugly when there's a lot of
			// activity on a terminal connection.
			// However, it's fast and beautiful if scrolling, etc. while no data is coming in.
			// Can select or disable cleartype behavior.
			get
			{
				return clearTypeEnabled;
			}
			
			set
			{
				// Only OnPaint reads this, and the setter does not invalidate, so the change shows
				// at the next repaint.
				clearTypeEnabled = value;
			}
		}
		
		[Description("Maximum number of lines in the backbuffer")]
		[Category("Values")]
		[DefaultValue(1000000)]
		[Browsable(true)]
		public int MaxBufferLines
		{
			get
			{
				return maxBufferLines;
			}
			
			set
			{
				// The buffer can never be shorter than the virtual screen.
				if (value < virtRows)
				{
					value = virtRows;
				}
			
				// clipBufferToInt32 may lower the value so that the scroll height, lines times
				// fontHeight, fits in an int. If that drops it below virtRows, the font is too
				// tall and the setter throws.
				int newNumLines = clipBufferToInt32(value);
				
				if (newNumLines < virtRows)
				{
					throw new InvalidOperationException("The font is too large for the number of virtual rows requested.");
				}
				
				if (newNumLines == maxBufferLines)		// We're not changing it after all.
				{
					return;
				}

				if (numLines == 0)		// If the control hasn't initialized yet.
				{
					return;
				}
				
				// Copying walks backward from the newest slot, so the kept lines land in order
				// from index 0 and lineOrigin can be reset to 0.
				TerminalLineEntry[] newBuff = new TerminalLineEntry[newNumLines];
				selection = null;		// Clear selection.
				
				int i;		// Number of lines left to copy.
				int j;		// The last line in the OLD array.
				j = lastLineIndex;
				
				if (numLines <= newNumLines)
				{
					// We can save everything.
					i = numLines;
					lastLineIndex = numLines - 1;
					
					// Example: old length 5, lineOrigin 3, cursor in slot 1. The cursor line is 5
					// - (3 - 1) = 3 lines after the oldest line, and that becomes its new slot.
					if (cursorPhysY < lineOrigin)
					{
						cursorPhysY = maxBufferLines - (lineOrigin - cursorPhysY);
					}
					else
					{
						cursorPhysY -= lineOrigin;
					}
				}
				else
				{
					// We can't save everything; keep the newest lines.
					i = newNumLines;
					numLines = newNumLines;
					lastLineIndex = newNumLines - 1;
					cursorPhysY = newNumLines - 1;
				}
				
				// buff is null when this runs from the constructor, so nothing is copied.
				while (buff != null && i > 0)
				{
					i--;
					newBuff[i] = buff[j];
					j--;
					
					if (j < 0)
					{
						j = maxBufferLines - 1;
					}
				}
				
				lineOrigin = 0;
				buff = newBuff;
				maxBufferLines = newNumLines;
				AdjustScrollBars();
				Invalidate();
			}
			
		}

		
		public Size PhysSize
		{
			get
			{
				return new Size(physCols, physRows);
			}
		}
		
		public Size VirtualSize
		{
			get
			{
				return new Size(virtCols, virtRows);
			}
		}
		
		/// <summary>
		/// Gives the cursor as a column and a row of the virtual screen, 0 at its top and virtRows
		/// - 1 at its bottom. Example: virtRows 24, bottom slot 99, cursor slot 90 gives dy 9 and Y
		/// 14. A negative Y means the cursor is above the virtual screen.
		/// </summary>
		public Point CursorPos
		{
			get
			{
				int dy = (physRowOfBottomOfVirtualScreen() - cursorPhysY);
				if (dy < 0)
				{
					dy += maxBufferLines;
				}
				return new Point(cursorPhysX, virtRows - dy - 1);
			}
		}
		
		public void ClearBuffer()
		{
			int i;
			
			// Slots 0 to numLines - 1 hold every line: lineOrigin is 0 while the ring fills, and
			// numLines equals maxBufferLines once it is full. The ring length itself is kept.
			for(i = 0; i < numLines; i++)
			{
				buff[i] = null;
			}

			numLines = 1;
			buff[0] = new TerminalLineEntry(currentStyleIndex);
			screenClearStyle = currentStyleIndex;
			cursorPhysY = cursorPhysX = 0;
			lineOrigin = 0;
			lastLineIndex = 0;
			selection = null;
			AdjustScrollBars();
			AutoScrollToEndOfData();
			Invalidate();
		}
		
		public void SuspendUIUpdates()
		{
			// While suspended, AdjustScrollBars, InvalidateCursor and ScrollVirtualScreenDown do
			// nothing, and AutoScrollToEndOfData only records that a scroll is owed.
			// ResumeUIUpdates catches up with one scroll-bar update, the owed scroll and a full
			// repaint.
			updatesSuspended = true;
			autoScrollOnUpdatesResumed = false;
		}

		
		public void ResumeUIUpdates()
		{
			updatesSuspended = false;
			AdjustScrollBars();
			if (autoScrollOnUpdatesResumed)
			{
				AutoScrollToEndOfData();
			}
			Invalidate();
		}


		public void CursorUp()
		{
			// The cursor stops at the top row of the virtual screen; the slot index wraps from 0
			// to the last slot of the ring.
			if (CursorPos.Y <= 0)
			{
				return;
			}
			
			InvalidateCursor();
			cursorPhysY--;
			if (cursorPhysY < 0)
			{
				cursorPhysY = maxBufferLines - 1;
			}
			InvalidateCursor();
		}
		
		protected bool CheckTimestamp()
		{
			// False: no timestamp written, or we're unable to write timestamps; true: timestamp written
			if (lastDataWasLF)
			{
				// Cleared before OnAddTimestamp is raised, so text the handler writes through
				// Write does not raise it again.
				lastDataWasLF = false;

				if (OnAddTimestamp != null)
				{
					// A timestamp starts at column 0, so the cursor goes there first.
					if (cursorPhysX != 0)
					{
						CursorCR();
					}
					OnAddTimestamp();
					return true;
				}
			}
			
			return false;
		}

		public void CursorLF()
		{
			InvalidateCursor();

			// A line feed right after another line feed still gets a timestamp on the empty line;
			// the CR returns the cursor to column 0 after the handler's text.
			if (CheckTimestamp())
			{
				CursorCR();
			}
			
			lastDataWasLF = true;
			
			// If the cursor is above the newest line, it moves down one slot and no line is added.
			if (cursorPhysY != lastLineIndex)
			{
				cursorPhysY++;
				if (cursorPhysY == maxBufferLines)
				{
					cursorPhysY = 0;
				}
				InvalidateCursor();
				return;
			}
			else
			{
				// This is read before lastLineIndex changes. While there are fewer lines than
				// virtRows, the bottom of the virtual screen lies below the newest line, so a line
				// added there gets screenClearStyle; once the screen is full, new lines get the
				// current style.
				bool cursorOnBottomRow = (CursorPos.Y == (virtRows - 1));
				lastLineIndex++;
				if (lastLineIndex == maxBufferLines)
				{
					lastLineIndex = 0;
				}
				// The ring is full: the new newest slot holds the oldest line, which is dropped by
				// moving lineOrigin on one slot and giving the slot a fresh entry.
				if (lastLineIndex == lineOrigin)
				{
					int toDeleteIndex = lineOrigin;
					lineOrigin = (lineOrigin + 1) % maxBufferLines;
					
					// We've lost a visible line. Update the visible text selection if necessary.
					if (selection != null)
					{
						// A selection that ends on the dropped line disappears; one that starts
						// there is moved to column 0 of the new oldest line.
						if (selection.endRow == toDeleteIndex)
						{
							// Clear the selection.
							selection = null;
						}
						else if (selection.startRow == toDeleteIndex)
						{
							selection.startRow = lineOrigin;
							selection.startCol = 0;
						}
					}
					
					// A search resuming on the dropped line resumes at the new oldest line
					// instead.
					if (searchInfo != null && searchInfo.cursorRow == toDeleteIndex)
					{
						searchInfo.cursorRow = lineOrigin;
						searchInfo.cursorCol = 0;
					}
					
					buff[lastLineIndex] = new TerminalLineEntry(currentStyleIndex);
				}
				cursorPhysY++;
				if (cursorPhysY == maxBufferLines)
				{
					cursorPhysY = 0;
				}
				// numLines only grows until it reaches maxBufferLines; after that, every line feed
				// on the newest line reuses a slot.
				if (numLines < maxBufferLines)
				{
					numLines++;
					if (buff[cursorPhysY] == null)
					{
						buff[cursorPhysY] = new TerminalLineEntry( !cursorOnBottomRow? screenClearStyle : currentStyleIndex);
					}
					AdjustScrollBars();
				}
				ScrollVirtualScreenDown();
				InvalidateCursor();
			}
			AutoScrollToEndOfData();
		}

		public void CursorForward()
		{
			// The cursor stops at the last column, virtCols - 1.
			if (cursorPhysX >= (virtCols - 1))
			{
				return;
			}
			InvalidateCursor();
			cursorPhysX++;
			InvalidateCursor();
		}

		public void CursorBack()
		{
			if (cursorPhysX == 0)
			{
				return;
			}
			InvalidateCursor();
			cursorPhysX--;
			InvalidateCursor();
		}

		public void CursorCR()
		{
			InvalidateCursor();
			cursorPhysX = 0;
			InvalidateCursor();
		}

		public void CursorCRLF()
		{
			// The old cursor cell is repainted before the column changes; CursorLF repaints the
			// new cell.
			InvalidateCursor();
			cursorPhysX = 0;
			CursorLF();
		}

		protected void MoveCursorToPhysicalPosition(int x, int y)
		{
			InvalidateCursor();
			cursorPhysX = x;
			cursorPhysY = y;
			InvalidateCursor();
		}
		
		protected int clipBufferToInt32(int proposed)
		{
			// what if the font is too big?
			ulong product = ((ulong)fontHeight) * ((ulong)proposed);
			if (product <= (ulong)Int32.MaxValue)
			{
				return proposed;
			}
				
			return Int32.MaxValue / fontHeight;
		}

		
		protected void AutoScrollToEndOfData()
		{
			// Scrolls so the last physRows lines fill the client area. Example: 100 lines, 24
			// visible rows and fontHeight 16 set the offset to 76 * 16 = 1216. With fewer lines
			// than rows it scrolls to the top.
			if (!autoScrollEnabled)
			{
				return;
			}
			
			if (updatesSuspended)
			{
				autoScrollOnUpdatesResumed = true;
				return;
			}
			
			if (numLines < physRows)
			{
				AutoScrollPosition = new Point(0, 0);
				return;
			}
			AutoScrollPosition = new Point(0, (numLines - physRows) * fontHeight);
		}
		
		
		/// <summary>
		/// Slot of the virtual screen's bottom row. With fewer lines than virtRows, the screen is
		/// taken to start at slot 0, so its bottom is slot virtRows - 1 even though that slot is
		/// not yet filled.
		/// </summary>
		internal int physRowOfBottomOfVirtualScreen()
		{
			if (numLines < virtRows)
			{
				return virtRows - 1;
			}
			
			return lastLineIndex;
		}
		
		public Style GetStylePaletteEntry(int paletteIndex)
		{
			// Only entries 0 through 255 are reachable here; the selection entry is read and set
			// through SelectionStyle.
			if (paletteIndex < 0 || paletteIndex > SELECTED_STYLE_INDEX - 1)
			{
				throw new ArgumentOutOfRangeException("paletteIndex");
			}
			return stylePalette[paletteIndex];
		}
		
		public void SetStylePaletteEntry(int paletteIndex, Style newStyle)
		{
			if (paletteIndex < 0 || paletteIndex > SELECTED_STYLE_INDEX - 1)
			{
				throw new ArgumentOutOfRangeException("paletteIndex");
			}
			SetStylePaletteEntryInternal(paletteIndex, newStyle);
		}
		
		protected void SetStylePaletteEntryInternal(int paletteIndex, Style newStyle)
		{
			if (newStyle == null)
			{
				throw new ArgumentNullException("newStyle");
			}
			
			// The palette owns its entries: the Style being replaced is disposed, even if the
			// caller still holds it.
			if (stylePalette[paletteIndex] != null)
			{
				stylePalette[paletteIndex].Dispose();
			}
			
			stylePalette[paletteIndex] = newStyle;
			Invalidate();
		}	
		
		public Style SelectionStyle
		{
			get
			{
				return stylePalette[SELECTED_STYLE_INDEX];
			}
			
			set
			{
				SetStylePaletteEntryInternal(SELECTED_STYLE_INDEX, value);
			}
		}
		
		public void SetStyle(int paletteIndex)
		{
			// set the style that will be used for future WriteData operations.
			if (currentStyleIndex == paletteIndex)
			{
				return;
			}
			
			if (paletteIndex < 0 || paletteIndex > SELECTED_STYLE_INDEX - 1)
			{
				throw new ArgumentOutOfRangeException("paletteIndex");
			}
			
			currentStyleIndex = paletteIndex;
		}
		
		/// <summary>
		/// Stores bytes as they are, with no control-character handling and no timestamp, so
		/// control bytes go into the line and draw through charMap.
		/// </summary>
		protected void WriteRaw(byte[] data, int startIndex, int length)
		{
			int i = 0;
			
			// while because we might have to wrap data to the next line.
			do
			{
				int numBytesToCopy = length - i;
				int maxCharInLine;
			
				if (LineWrap)
				{
					// With wrapping on, a chunk is at most the cells left on the line. Example:
					// virtCols 80, cursor at column 75 and 10 bytes: 5 fill the line, the cursor
					// moves to column 0 of the next line, and the other 5 follow.
					maxCharInLine = virtCols - cursorPhysX;
				}
				else
				{
					maxCharInLine = int.MaxValue;
				}
			
				if (numBytesToCopy > maxCharInLine)
				{
					numBytesToCopy = maxCharInLine;
				}
				
				buff[cursorPhysY].InsertData(currentStyleIndex, cursorPhysX, data, i + startIndex, numBytesToCopy);
				InvalidateCells(cursorPhysY, cursorPhysX, numBytesToCopy);
				
				if (numBytesToCopy == maxCharInLine)
				{
					// OnPaint uses the line's default style to fill the cells past the end of its
					// text.
					buff[cursorPhysY].defaultStyle = currentStyleIndex;		// Give it a default style - the one that put it over the top.
					CursorCRLF();
					// A wrap is not a real line feed, so the next data must not start a
					// timestamped line.
					lastDataWasLF = false;
				}
				else
				{
					MoveCursorToPhysicalPosition(cursorPhysX + numBytesToCopy, cursorPhysY);
				}
				i += numBytesToCopy;
			}
			while (i < length);
		}
		
		public void WriteRaw(byte[] data)
		{
			WriteRaw(data, 0, data.Length);
		}

		public void WriteRaw(string data)
		{
			// Encoding.ASCII turns each non-ASCII character into '?'.
			WriteRaw(Encoding.ASCII.GetBytes(data));
		}
				
		protected void ProcessControlCharacter(byte b)
		{
			// Bytes with no case here, 0x7f among them, change nothing; 0x09 has its own empty
			// case.
			switch(b)
			{
				case 0x10:
					CursorUp();
				break;
				
				case 0x01:
					CursorCR();
				break;

				case 0x02:
					CursorBack();
				break;
				
				case 0x06:
					CursorForward();
				break;
				
				case 0x08:		// 0x7f should not ever get here - it's passed to TerminalLineEntry.InsertData().
					CursorBack();
				break;
				
				case 0x09:
				break;

				case 0x0A:
					CursorLF();
				break;
				
				case 0x0D:
					CursorCR();
				break;
				
				default:
				break;
			}
		}
		
		protected bool IsControlCharacter(byte b)
		{
			// 0x15 counts as printable, so it is stored and drawn as '-' through charMap; every
			// other byte below 0x20, and 0x7f, is a control byte.
			if (b == 0x15)		// ASCII-EXT code for a character used on BBS's (sic) as a character.
			{
				return false;
			}
			return (b < 0x20 || b == 0x7f);
		}
		
		public void Write(byte[] data)
		{
			Write(data, data.Length);
		}

		public void Write(byte[] data, int count)
		{
			Write(data, 0, count);
		}
		
		/// <summary>
		/// Splits the range into runs of printable bytes, each written with one WriteRaw call, and
		/// control bytes, each handled as it is reached, keeping their order. Example: "ab\r\ncd"
		/// writes "ab", performs CR and then LF, and writes "cd" after the loop.
		/// </summary>
		public void Write(byte[] data, int offset, int count)
		{
			if (count <= 0)
			{
				return;
			}
			
			if (count + offset > data.Length)
			{
				throw new ArgumentException();
			}
			
			int rangeStart = offset;
			int i = offset;
			
			do
			{
				if (IsControlCharacter(data[i]))
				{
					if (i != rangeStart)
					{
						CheckTimestamp();
						WriteRaw(data, rangeStart, i - rangeStart);
					}
					ProcessControlCharacter(data[i]);
					rangeStart = i + 1;
				}
				i++;
			}
			while (i < (count + offset));
			if (rangeStart < i)
			{
				CheckTimestamp();
				WriteRaw(data, rangeStart, i - rangeStart);
			}
		}
		
		public void Write(byte data)
		{
			// A control byte is handled without CheckTimestamp, as in the multi-byte Write.
			if (IsControlCharacter(data))
			{
				ProcessControlCharacter(data);
				return;
			}
			
			CheckTimestamp();
			singleByteArray[0] = data;
			WriteRaw(singleByteArray, 0, 1);
		}

		public void Write(string data)
		{
			Write(Encoding.ASCII.GetBytes(data));
		}
		
		public void WriteLine(string data)
		{
			Write(Encoding.ASCII.GetBytes(data));
			CursorCRLF();
		}
		
		protected void ClientPointToBuffer(int clientX, int clientY, out int row, out int col)
		{
			// AutoScrollPosition is negative when scrolled, so subtracting it adds the scroll
			// offset. Example: scrolled 160 pixels with fontHeight 16, clientY 40 gives row (40 +
			// 160) / 16 = 12, a screen row counted from lineOrigin.
			clientX -= AutoScrollPosition.X;
			clientY -= AutoScrollPosition.Y;
			col = clientX / fontWidth;
			row = clientY / fontHeight;
		}


		protected override void OnPaint(PaintEventArgs pe)
		{
			Graphics g = pe.Graphics;
			int row, leftCol, topRow;
			Point p = new Point();
			
			if (clearTypeEnabled)
			{
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
			}
			else
			{
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixel;
			}
			// The clip rectangle's corners give the first and last screen rows and columns to
			// redraw.
			ClientPointToBuffer(pe.ClipRectangle.Left, pe.ClipRectangle.Top, out topRow, out leftCol);
			int bottomRow;
			int rightCol;
			ClientPointToBuffer(pe.ClipRectangle.Right, pe.ClipRectangle.Bottom, out bottomRow, out rightCol);
			
			for (row = topRow; row <= bottomRow; row++)
			{
				p.Y = fontHeight * row + AutoScrollPosition.Y;
				// Maps the screen row into the ring buffer. physRow < numLines below skips slots that
				// were never filled.
				int physRow = (row + lineOrigin) % maxBufferLines;
				
				// find char/style pairs in the line.
				if ((physRow < numLines) && (row < maxBufferLines) && (buff[physRow] != null))
				{
					// Taken from the line's default style; it fills the rest of the row after the
					// last cell.
					Style lineEndBackStyle = stylePalette[buff[physRow].defaultStyle];
					if (leftCol < buff[physRow].dataLength)
					{
						int lastIndexToRetrieve;
						// Only existing cells are requested: from the first clipped column to the
						// smaller of the last clipped column and the last cell.
						if (rightCol < (buff[physRow].dataLength - 1))
						{
							lastIndexToRetrieve = rightCol;
						}
						else
						{
							lastIndexToRetrieve = buff[physRow].dataLength - 1;
						}
						
						int[] lineStyles;
						string[] lineChars;
						int numStringsToDraw;

						// The cells come back as runs of equal style, with the selection style
						// already substituted, and each run is drawn from its starting column.
						numStringsToDraw = buff[physRow].GetStringDataWithStyle(leftCol, lastIndexToRetrieve, selection,
															GetLineSelectionStatus(physRow), out lineStyles, out lineChars);

						int charCounter = leftCol;
						for (int charsToDrawIndex = 0; charsToDrawIndex < numStringsToDraw; charsToDrawIndex++)
						{

							p.X = fontWidth * charCounter + AutoScrollPosition.X;
							// DrawText also fills the background color on Windows; Mono does not, so
							// the cells are filled first.
							g.FillRectangle(stylePalette[lineStyles[charsToDrawIndex]].BackBrush, p.X, p.Y, fontWidth * lineChars[charsToDrawIndex].Length, fontHeight);
							TextRenderer.DrawText(g, lineChars[charsToDrawIndex], Font,
									p, stylePalette[lineStyles[charsToDrawIndex]].ForeColor,
									stylePalette[lineStyles[charsToDrawIndex]].BackColor,
									formatFlags);
							charCounter += lineChars[charsToDrawIndex].Length;
						}
					}
					p.X = fontWidth * buff[physRow].dataLength  + AutoScrollPosition.X;
					if (p.X < ClientSize.Width)
					{
						g.FillRectangle(lineEndBackStyle.BackBrush, p.X, p.Y, ClientSize.Width - p.X, fontHeight);
					}
				}
				else
				{
					// Rows with no line to show are painted in screenClearStyle.
					g.FillRectangle(stylePalette[screenClearStyle].BackBrush, 0, p.Y, ClientSize.Width, fontHeight);
				}
				
				// Draw the cursor if it's in this row and we're in the visible portion.
				if (Enabled && (physRow == cursorPhysY) && (leftCol <= cursorPhysX) && (cursorPhysX <= rightCol) && (row < maxBufferLines))
				{
					p.X = fontWidth * cursorPhysX + AutoScrollPosition.X;
					DrawCursor(g, buff[physRow].StyleAt(cursorPhysX), buff[physRow].CharAt(cursorPhysX), p.X, p.Y);
				}
			}
		}
		
		protected void DrawCursor(Graphics g, int charStyle, char c, int x, int y)
		{
			// This routine will draw black or white in a contrasting mode near, at, or outside the virtual
			// display.

			if (!connected)
			{
				return;
			}
			
			Style s = stylePalette[charStyle];
			// Each channel is inverted by XOR with 0xff so the cursor contrasts with its cell.
			// Example: foreground (0xbb, 0xbb, 0xbb) becomes (0x44, 0x44, 0x44).
			Color cursorForeColor = Color.FromArgb(s.ForeColor.R ^ 0xff, s.ForeColor.G ^ 0xff, s.ForeColor.B ^ 0xff);
			Color cursorBackColor = Color.FromArgb(s.BackColor.R ^ 0xff, s.BackColor.G ^ 0xff, s.BackColor.B ^ 0xff);
			
			// With focus, the cell is drawn as a solid inverted block with its character; without
			// focus, only an outline is drawn.
			if (Focused)
			{
				using (Brush b = new SolidBrush(cursorBackColor))
				{
					g.FillRectangle(b, x, y, fontWidth, fontHeight);
				}
				TextRenderer.DrawText(g, c.ToString(), Font, new Point(x, y), cursorForeColor, cursorBackColor,
							formatFlags);
				return;
			}
			
			Pen p = new Pen(cursorBackColor);
			using (p)
			{
				// At column 0 the outline starts at x, not x - 1, so it stays inside the client
				// area. InvalidateCells widens its rectangle by a pixel on each side to cover the
				// wider outline.
				if (x == 0)
				{
					g.DrawRectangle(p, x, y, fontWidth, fontHeight - 1);
				}
				else
				{
					g.DrawRectangle(p, x-1, y, fontWidth+1, fontHeight-1);
				}
			}
		}
		
		/// <summary>
		/// OnPaint paints the background of every row it redraws, whether text, line tail or blank
		/// row, so no erase is needed first.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			// Do nothing.		// to prevent clipping
		}
		
		
		public override Color BackColor
		{
			get
			{
				// BackColor and ForeColor read and write the palette entry of the current style,
				// so changing them also recolours cells already written in that style.
				return stylePalette[currentStyleIndex].BackColor;
			}
			
			set
			{
				stylePalette[currentStyleIndex].BackColor = value;
				base.BackColor = value;
				Invalidate();
			}
		}

		
		public override Color ForeColor
		{
			get
			{
				return stylePalette[currentStyleIndex].ForeColor;			
			}

			set
			{
				stylePalette[currentStyleIndex].ForeColor = value;
				base.ForeColor = value;
				Invalidate();
			}
		}
		
		
		
		public override Font Font
		{
			get
			{
				return base.Font;
			}
			
			set
			{
				if (value.Equals(Font))
				{
					return;
				}

				// Test to see if it's a valid monospaced font:
				Size oneSize = new Size(int.MaxValue, int.MaxValue);
				using (Graphics g = CreateGraphics())
				{
					Size sz = TextRenderer.MeasureText(g, " ", value, oneSize, formatFlags);
					
					for(int i = 33; i < 127; i++)
					{
						Size tempSz = TextRenderer.MeasureText(g, Convert.ToChar(i).ToString(), value, oneSize, formatFlags);
						if (sz != tempSz)
						{
							return;
						}
					}
					
					fontWidth = sz.Width;
					fontHeight = sz.Height;
					base.Font = value;
					// Reassigning the same length reruns clipBufferToInt32 against the new
					// fontHeight, which shrinks the buffer if the scroll height would no longer
					// fit.
					MaxBufferLines = maxBufferLines;
					AdjustScrollBars();
					// OnSizeChanged recomputes rows and columns from the new cell size.
					OnSizeChanged(null);
					Invalidate();
				}
			}
		}

		protected Color GetANSIColorEntry(int i)
		{
			// Indices 0 through 7 use the levels 0 and 0xbb, and 8 through 15 use 0x55 and 0xff;
			// bit 0 turns on red, bit 1 green and bit 2 blue. Example: 9 is (0xff, 0x55, 0x55) and
			// 6 is (0, 0xbb, 0xbb). Any other index throws.
			int c0 = 0x00;
			int c1 = 0x55;
			int c2 = 0xbb;
			int c3 = 0xff;
			switch(i)
			{
					case 0:
						return Color.FromArgb(c0, c0, c0);

					case 1:
						return Color.FromArgb(c2, c0, c0);

					case 2:
						return Color.FromArgb(c0, c2, c0);

					case 3:
						return Color.FromArgb(c2, c2, c0);

					case 4:
						return Color.FromArgb(c0, c0, c2);

					case 5:
						return Color.FromArgb(c2, c0, c2);

					case 6:
						return Color.FromArgb(c0, c2, c2);

					case 7:
						return Color.FromArgb(c2, c2, c2);

					case 8:
						return Color.FromArgb(c1, c1, c1);

					case 9:
						return Color.FromArgb(c3, c1, c1);

					case 10:
						return Color.FromArgb(c1, c3, c1);

					case 11:
						return Color.FromArgb(c3, c3, c1);

					case 12:
						return Color.FromArgb(c1, c1, c3);

					case 13:
						return Color.FromArgb(c3, c1, c3);

					case 14:
						return Color.FromArgb(c1, c3, c3);

					case 15:
						return Color.FromArgb(c3, c3, c3);

					default:
					break;
			}
			throw new ArgumentOutOfRangeException();
		}
		
		public void CreateANSIColorPalette()
		{
			// Example: entry 0x1F has foreground 15, (0xff, 0xff, 0xff), on background 1, (0xbb,
			// 0, 0). The loop stops before SELECTED_STYLE_INDEX, so the selection entry is left
			// alone.
			for (int i=0; i<SELECTED_STYLE_INDEX; i++)
			{
				// high four bits -> background color; low four bits -> foreground color.
				stylePalette[i] = new Style(GetANSIColorEntry(i % 16), GetANSIColorEntry(i / 16));
			}
		}
		
		protected override void OnSizeChanged(EventArgs e)
		{
			// A zero-size client (for example while minimized) is ignored so that rows and columns
			// do not drop to 0. So is a resize before the font has been measured (Mono resizes the
			// control while the first Font assignment creates its handle).
			if ((ClientSize.Width == 0 && ClientSize.Height == 0) || fontWidth == 0)
			{
				return;
			}
			
			// Only whole cells count: a 645-pixel-wide client with fontWidth 8 gives 80 columns.
			physCols = ClientSize.Width / fontWidth;
			physRows = ClientSize.Height / fontHeight;
			
			if (physCols < minCols)
			{
				virtCols = minCols;
			}
			else
			{
				virtCols = physCols;
			}
			
			if (physRows >= minRows)
			{
				virtRows = physRows;
			}
			else
			{
				virtRows = minRows;
			}
			
			// The buffer grows so that a taller control can always be filled with lines.
			if (physRows > maxBufferLines)
			{
				MaxBufferLines = physRows;		// Adjust the buffer to accomdate the new height of the control.
			}
			
			// If the virtual screen got shorter, the cursor can sit above it with a negative Y;
			// line feeds move it down, adding lines when needed, until it is inside.
			while(CursorPos.Y < 0)				// No empty lines at the bottom.
			{
				CursorLF();
			}
			
			while(CursorPos.X >= virtCols)		// Adjust the cursor position.
			{
				CursorBack();
			}
			
			AutoScrollToEndOfData();
			base.OnSizeChanged(e);
		}

		public bool AutoScrollOnNewData
		{
			get
			{
				return autoScrollEnabled;
			}
			set
			{
				// The event is raised before the field changes, so a handler reading this property
				// still sees the old value.
				if (OnAutoScrollChanged != null)
				{
					OnAutoScrollChanged(value);
				}
				autoScrollEnabled = value;
				if (autoScrollEnabled)
				{
					AutoScrollToEndOfData();
				}
			}
		}

		protected void AdjustScrollBars()
		{
			if (updatesSuspended)
			{
				return;
			}

			int rowsToScroll;
			if (numLines >= minRows)		// Maintains blank lines at the top to always fill the screen.
			{
				rowsToScroll = numLines;
			}
			else
			{
				rowsToScroll = minRows;
			}
			// The width covers only minCols columns. The height is rows times fontHeight, the
			// product that clipBufferToInt32 keeps within an int.
			AutoScrollMinSize = new Size(minCols * fontWidth, rowsToScroll * fontHeight);
		}
		
		protected void InvalidateCursor()
		{
			if (updatesSuspended)
			{
				return;
			}
			InvalidateCells(cursorPhysY, cursorPhysX, 1);
		}
		
		protected void InvalidateCells(int row, int col, int numCells)
		{
			// The slot becomes a screen row counted from lineOrigin, then client pixels with the
			// scroll offset added. Example: slot 2 with lineOrigin 8 in a ring of 10 is screen row
			// 4. The rectangle is a pixel wider on each side so that the unfocused cursor outline,
			// drawn from x - 1, is repainted.
			int r = row - lineOrigin;
			
			if (r < 0)
			{
				r += maxBufferLines;
			}
			
			Invalidate(new Rectangle(col * fontWidth + AutoScrollPosition.X - 1, 
							r * fontHeight + AutoScrollPosition.Y, numCells * fontWidth + 2, fontHeight));
		}
		
				
		protected void ScrollVirtualScreenDown()
		{
			if (updatesSuspended)
			{
				return;
			}
			
			// With auto-scroll off and the ring full, each new line drops the oldest and moves all
			// text up one row, so the offset shrinks by one row to keep the same text on screen.
			// Example: read as -800 with fontHeight 16, it is set to 784. If less than one row is
			// scrolled, nothing changes.
			if (!autoScrollEnabled)
			{
				// Keep the visible text in place.
				if (numLines == maxBufferLines)
				{
					Point p = AutoScrollPosition;
					if ((p.Y + fontHeight) < 0)
					{
						p.Y = -fontHeight - p.Y;
						AutoScrollPosition = p;
					}				
				}
			}
			
			Invalidate();
		}
		
		
		protected override void OnLostFocus(EventArgs e)
		{
			InvalidateCursor();
			base.OnLostFocus(e);
		}
		
		public TerminalControlDebugData DebugData
		{
			get
			{
				// A new object is created on every read.
				return new TerminalControlDebugData(this);
			}
		}
		
		public bool Connected
		{
			// This is a hint to the control for display purposes: For example,
			// we may wish to draw the cursor insert mode only if there's an
			// active connection.
			get
			{
				return connected;
			}
			set
			{
				if (connected == value)
				{
					return;
				}
				
				// Here only DrawCursor reads this: no cursor is drawn while disconnected.
				connected = value;
				Invalidate();
			}
		}

		public string GetSelectedText()
		{
			// Return the current selection as a string, or null if there's no selection.
			if (selection == null)
			{
				return null;
			}
			
			// Slots become positions counted from lineOrigin to get the number of lines the
			// selection spans.
			int startIndex = selection.startRow - lineOrigin;
			if (startIndex < 0)
			{
				startIndex += numLines;
			}
			
			int endIndex = selection.endRow - lineOrigin;
			if (endIndex < 0)
			{
				endIndex += numLines;
			}
			
			int length = endIndex - startIndex + 1;
			
			if (length <= 0)
			{
				return null;
			}
			
			StringBuilder sb = new StringBuilder();
			// Lines are joined with CRLF: the first from startCol to its end, the middle lines
			// whole, and the last from column 0 to endCol. Middle slots wrap through the ring with
			// % maxBufferLines.
			if (selection.startRow != selection.endRow)
			{
				sb.Append(buff[selection.startRow].ToString(selection.startCol, buff[selection.startRow].Length - 1));
				for (int i = 1; i < length - 1; i++)
				{
					sb.Append("\r\n");
					sb.Append(buff[(selection.startRow + i) % maxBufferLines].ToString());
				}
				sb.Append("\r\n");
				sb.Append(buff[selection.endRow].ToString(0, selection.endCol));
			}
			else
			{
				sb.Append(buff[selection.startRow].ToString(selection.startCol, selection.endCol));
			}
			return sb.ToString();
		}

		public int NumLines
		{
			get
			{
				return numLines;
			}
		}
		
		public string GetLineDataAt(int index)
		{
			// Returns the string for the visible line at index.
			if (index < 0 || index >= numLines)
			{
				throw new IndexOutOfRangeException();
			}
			
			// The index counts from the oldest line, so 0 is the top of the scrollback.
			int lDex = (lineOrigin + index) % maxBufferLines;
			if (buff[lDex] == null)
			{
				return string.Empty;
			}
			return buff[lDex].ToString();
		}

		//  Using event because not all scrolling is done via user interaction.
		//  OnScroll doesn't work in all cases (e.g., auto-scroll).
		public delegate void AutoScrollChangedDelegate(bool enabled);
		
		public event AutoScrollChangedDelegate OnAutoScrollChanged;
		
		protected override void OnScroll(ScrollEventArgs se)
		{
			// A vertical scroll while auto-scroll is on turns it off, so new data no longer pulls
			// the view to the end.
			if (autoScrollEnabled && se.ScrollOrientation == ScrollOrientation.VerticalScroll)
			{
				AutoScrollOnNewData = false;
			}
			base.OnScroll(se);
		}
		
		
		
		protected SelectionInfo.LineSelectedStatus GetLineSelectionStatus(int whichPhysRow)
		{
			if (selection == null)
			{
				return SelectionInfo.LineSelectedStatus.None;
			}
			if (whichPhysRow == selection.startRow && whichPhysRow == selection.endRow)
			{
				return SelectionInfo.LineSelectedStatus.PartialBoth;
			}
			else
			{
				if (whichPhysRow == selection.startRow)
				{
					return SelectionInfo.LineSelectedStatus.PartialStart;
				}
				else
				{
					if (whichPhysRow == selection.endRow)
					{
						return SelectionInfo.LineSelectedStatus.PartialEnd;
					}
				}
			}
			
			// Other rows are compared as positions counted from lineOrigin, so a selection that
			// wraps past the end of the ring still orders correctly. Only rows strictly between
			// the start and end rows are Full.
			int lDex = whichPhysRow - lineOrigin;
			if (lDex < 0)
			{
				lDex += numLines;
			}
			
			int lStart = selection.startRow - lineOrigin;
			if (lStart < 0)
			{
				lStart += numLines;
			}
			
			int lEnd = selection.endRow - lineOrigin;
			if (lEnd < 0)
			{
				lEnd += numLines;
			}

			if (lDex <= lStart || lDex >= lEnd)
			{
				return SelectionInfo.LineSelectedStatus.None;
			}
			
			return SelectionInfo.LineSelectedStatus.Full;
		}
		
		public SelectionInfo Selection
		{
			get
			{
				return selection;
			}
			set
			{
				selection = value;
				Invalidate();
			}
		}
		
		public void SelectAll()
		{
			// int.MaxValue as the end column is trimmed by ClipSelection to the last cell of the
			// newest line.
			selection = new SelectionInfo(lineOrigin, 0, (lineOrigin + numLines - 1) % maxBufferLines, int.MaxValue);
			ClipSelection();
			Invalidate();
		}

		
		private void TerminalControl_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
			{
				return;
			}
			
			Focus();	// Need this to start processing key events.
			
			if (selection != null)
			{
				selection = null;
			}
			
			int row;
			int col;
			ClientPointToBuffer(e.X, e.Y, out row, out col);
			// From here MouseMove rebuilds the selection on every move until MouseUp ends
			// tracking.
			mouseTracking = true;
			mouseStartCol = col;
			mouseStartRow = row;		// No need for lineOrigin adjustment here because we clear the selection.
			Invalidate();				// And I'm being sloppy for the simple case of clearing the selection.
		}
		
		private void TerminalControl_MouseMove(object sender, MouseEventArgs e)
		{
			int currentRow;
			int currentCol;
			int mouseX;
			int mouseY;
			mouseX = e.X;
			mouseY = e.Y;
			
			if (!mouseTracking)
			{
				return;
			}
			
			// The point is clamped to the client area. Above the top it also jumps to column 0, so
			// dragging up past the edge selects to the start of the top row.
			if (mouseY > ClientRectangle.Height)
			{
				mouseY = ClientRectangle.Height - 1;
			}
			else
			{
				if (mouseY < 0)
				{
					mouseY = 0;
					mouseX = 0;
				}
			}
			
			if (mouseX > ClientRectangle.Width)
			{
				mouseX = ClientRectangle.Width - 1;
			}
			else
			{
				if (mouseX < 0)
				{
					mouseX = 0;
				}
			}
			
			ClientPointToBuffer(mouseX, mouseY, out currentRow, out currentCol);
			if (currentRow >= maxBufferLines)
			{
				currentRow = maxBufferLines - 1;
			}
			
			// Start and end are swapped as needed so the selection runs from the earlier position
			// to the later one; the screen rows then become slots.
			if (mouseStartRow < currentRow)
			{
				selection = new SelectionInfo( (mouseStartRow + lineOrigin) % maxBufferLines, 
												mouseStartCol, 
												(currentRow + lineOrigin) % maxBufferLines, currentCol);
			}
			else
			{
				if (mouseStartRow > currentRow)
				{
					selection = new SelectionInfo( (currentRow + lineOrigin) % maxBufferLines,
													currentCol,
													(mouseStartRow + lineOrigin) % maxBufferLines,
													mouseStartCol);
				}
				else	// Selection ends up on the same row.
				{
					int normalizedRow = (currentRow + lineOrigin) % maxBufferLines;
					if (mouseStartCol < currentCol)
					{
						selection = new SelectionInfo(normalizedRow, mouseStartCol, normalizedRow, currentCol);
					}
					else
					{
						selection = new SelectionInfo(normalizedRow, currentCol, normalizedRow, mouseStartCol);
					}
				}
			}
			Invalidate();
		}
		
		protected void ClipSelection()
		{
			if (selection == null)
			{
				return;
			}
			
			// Tests to see if a selection lies completely outside of the buffer, and clears it if it is.
			// Otherwise, it clips the selection to the buffer.
			
			if (selection.startRow >= numLines || buff[selection.startRow] == null)
			{
				selection = null;
				return;
			}
			
			// A start past the end of its line moves to column 0 of the next line, unless the
			// selection covers only that line, in which case it is cleared.
			if (selection.startCol >= buff[selection.startRow].Length)
			{
				if (selection.startRow >= numLines || selection.startRow == selection.endRow)
				{
					selection = null;
					return;
				}
				selection.startCol = 0;
				selection.startRow = (selection.startRow + 1) % numLines;
			}
			
			if (selection.endRow >= numLines)
			{
				selection.endRow = numLines - 1;
			}
			
			if (buff[selection.endRow] == null)
			{
				selection = null;
				return;
			}
			if (selection.endCol >= buff[selection.endRow].Length)
			{
				selection.endCol = buff[selection.endRow].Length - 1;
			}
		}
		
		private void TerminalControl_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
			{
				return;
			}
			mouseTracking = false;
			ClipSelection();
			Invalidate();
		}
		
		private void TerminalControl_DoubleClick(object sender, EventArgs e)
		{
			// Any exception inside is caught and dropped, and the selection is left as far as it
			// got.
			try
			{
				// Double-click selects a word.
				int row, col;
				Point mousePos = PointToClient(Control.MousePosition);
				ClientPointToBuffer(mousePos.X, mousePos.Y, out row, out col);
				
				if (row >= numLines)
				{
					return;
				}
				// The screen row becomes a buffer index, as in MouseMove.
				row = (row + lineOrigin) % maxBufferLines;
				if (buff[row] == null)
				{
					return;
				}
				if (col >= buff[row].Length)
				{
					return;
				}
				
				selection = new SelectionInfo(row, col, row, col);

				string s = buff[row].ToString();
				// Example: line "foo bar=baz", click on column 5. The next delimiter is '=' at 7,
				// so endCol is 6; the previous one is the space at 3, so startCol is 4; the word
				// selected is "bar".
				int delimiterIndex = s.IndexOfAny(wordDelimiters, col);
				
				if (delimiterIndex == -1)
				{
					selection.endCol = buff[row].Length - 1;
				}
				else
				{
					selection.endCol = delimiterIndex - 1;
				}
				if (selection.endCol < 0)
				{
					selection.endCol = 0;
				}
				
				delimiterIndex = s.LastIndexOfAny(wordDelimiters, col);
				
				if (delimiterIndex == -1)
				{
					selection.startCol = 0;
				}
				else
				{
					selection.startCol = delimiterIndex + 1;
				}
				
				if (selection.startCol >= buff[row].Length)
				{
					selection.startCol = buff[row].Length - 1;
				}
				
				Invalidate();
			}
			catch
			{
			}
		}
		
		
		
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// to toggle AutoscrollOnNewData
			if (autoScrollEnabled)
			{
				// Wheel scrolling turns auto-scroll off, just as the scroll bar does in OnScroll.
				AutoScrollOnNewData = false;
			}
			base.OnMouseWheel(e);
		}
		
		public void ScrollWithMouse(MouseEventArgs e)
		{
			// For clients to access OnMouseWheel
			OnMouseWheel(e);
		}
		
		//  Delegates and events for timestamping:
		public delegate void AddTimestampDelegate();
		
		public event AddTimestampDelegate OnAddTimestamp;

		/// <summary>
		/// Holds one line as parallel arrays of byte values and palette indices, one per cell. The
		/// arrays can be longer than dataLength, the count of cells in use. Indices are stored as
		/// bytes, so only 0 through 255 fit; the selection style is never stored, only substituted
		/// while drawing.
		/// </summary>
		protected class TerminalLineEntry
		{
			protected byte[] data;
			protected byte[] styleData;
			public int dataLength;
			/// <summary>
			/// Slack added when a line grows, so a few more cells can be written without
			/// reallocating.
			/// </summary>
			public static int dataGrowIncrement = 10;
			public int defaultStyle;		// Default style for this line, in case ALL characters present - nothing to override them.
			
			/// <summary>
			/// Scratch buffer shared by every line entry, used to map bytes through charMap before
			/// encoding; it is indexed by column and regrown when too short.
			/// </summary>
			protected static byte[] tempBuffer = new byte[dataGrowIncrement];
			
			// a 256-byte array that maps raw bytes to displayable characters.
			public static byte[] charMap = new byte[256];
			
			public TerminalLineEntry(int defaultStyle)
			{
				this.defaultStyle = defaultStyle;
			}
			
			public int Length
			{
				get
				{
					if (data != null)
						return dataLength;
					else
						return 0;
				}
			}
			
			/// <summary>
			/// Overwrites count cells starting at destIndex, without shifting the cells after them,
			/// and lengthens the line if the write reaches past its end. Skipped cells keep byte 0,
			/// drawn as a space, in the line's default style. Example: on an empty line, 2 bytes at
			/// column 3 give 5 cells, of which 0 to 2 are blank.
			/// </summary>
			public void InsertData(int style, int destIndex, byte[] newData, int bStart, int count)
			{
				int newSize = destIndex + count;
				if (newSize < dataLength)
				{
					newSize = dataLength;
				}
				
				if (data == null)
				{
					data = new byte[newSize];
					styleData = new byte[newSize];
					for (int i = 0; i < destIndex; i++)
					{
						styleData[i] = (byte) defaultStyle;
					}
					dataLength = data.Length;
				}
				
				if (data.Length < newSize)
				{
					byte[] tempData = data;
					byte[] tempStyleData = styleData;
					// The arrays grow to newSize plus dataGrowIncrement, and the new style cells
					// start in the default style.
					data = new byte[newSize + dataGrowIncrement];
					styleData = new byte[newSize + dataGrowIncrement];
					Buffer.BlockCopy(tempData, 0, data, 0, tempData.Length);
					Buffer.BlockCopy(tempStyleData, 0, styleData, 0, tempStyleData.Length);
					for (int i = tempStyleData.Length; i < styleData.Length; i++)
					{
						styleData[i] = (byte) defaultStyle;
					}
				}
				
				dataLength = newSize;
				Buffer.BlockCopy( newData, bStart, data, destIndex, count);
				for (int i = 0; i < count; i++)
				{
					styleData[destIndex + i] = (byte) style;
				}
			}

			public char CharAt(int col)
			{
				// Past the end of the line a space is returned, which is what the cursor shows
				// when it sits beyond the text.
				if (data == null || col >= dataLength)
				{
					return ' ';
				}
				return (char)data[col];	// Can't pass nulls
			}
			
			public int StyleAt(int col)
			{
				// Can't change these to unsafe arrays because we're dealing with aggregates.
				if (data == null || col >= dataLength)
				{
					return defaultStyle;
				}
				return styleData[col];
			}
			
			public int GetStringDataWithStyle(int startIndex, int endIndex, SelectionInfo selection,
													SelectionInfo.LineSelectedStatus selectionStatus,
													out int[] outStyleData, out string[] outStrData)
			{
				// Splits cells startIndex through endIndex into runs of equal effective style and
				// returns the run count, with each run's style and text in the out arrays. One
				// pass counts the runs to size the arrays and a second pass fills them. Example:
				// styles 15, 15, 31, 31, 15 on cells 0 to 4 give 3 runs.
				int l = endIndex - startIndex + 1;
				int stringsToReturn = 1;
				
				// A range outside the data gives 0 runs and null arrays; OnPaint only asks for
				// cells that exist.
				if (data == null || l <= 0 || endIndex >= dataLength)
				{
					// Shouldn't happen, but...
					outStyleData = null;
					outStrData = null;
					return 0;
				}
				
				// First, find out how many "styled strings" we'll return:
				int i;
				int style;
				style = GetStyleOfChar(startIndex, selection, selectionStatus);
				for (i = startIndex + 1; i <= endIndex; i++)
				{
					int newStyle = GetStyleOfChar(i, selection, selectionStatus);
					if (newStyle != style)
					{
						stringsToReturn++;
						style = newStyle;
					}
				}
				
				// Now fill in strings if necessary:
				outStyleData = new int[stringsToReturn];
				outStrData = new string[stringsToReturn];
				
				if (tempBuffer.Length <= endIndex)		// Unlikely, but...
				{
					tempBuffer = new byte[endIndex + 1];
				}

				style = GetStyleOfChar(startIndex, selection, selectionStatus);
				int rangeStart = startIndex;		// start of the range with currentStyle
				int j = 0;		// index into outStyleData, outStrData
				
				for (i = startIndex; i <= endIndex; i++)
				{
					int newStyle = GetStyleOfChar(i, selection, selectionStatus);
					if (newStyle != style)
					{
						outStyleData[j] = style;
						outStrData[j] = Encoding.ASCII.GetString(tempBuffer, rangeStart, i - rangeStart);
						style = newStyle;
						j++;
						rangeStart = i;
					}
					// The cell is mapped after the style check, so the run just closed, rangeStart
					// to i - 1, was complete when it was encoded.
					tempBuffer[i] = charMap[data[i]];
				}
				if (rangeStart <= endIndex)
				{
					outStyleData[j] = style;
					outStrData[j] = Encoding.ASCII.GetString(tempBuffer, rangeStart, endIndex - rangeStart + 1);
					j++;
				}
				return j;
			}
			
			protected int GetStyleOfChar(int index, SelectionInfo selection, SelectionInfo.LineSelectedStatus selStatus)
			{
				// Selected cells get SELECTED_STYLE_INDEX: from startCol onward on the start row,
				// up to endCol on the end row, between both bounds on a single-row selection, and
				// every cell of a row between them.
				switch(selStatus)
				{
					default:
					case SelectionInfo.LineSelectedStatus.None:
						return styleData[index];
					
					case SelectionInfo.LineSelectedStatus.Full:
						return SELECTED_STYLE_INDEX;
						
					case SelectionInfo.LineSelectedStatus.PartialStart:
						if (index >= selection.startCol)
						{
							return SELECTED_STYLE_INDEX;
						}
						else
						{
							return styleData[index];
						}
					case SelectionInfo.LineSelectedStatus.PartialEnd:
						if (index <= selection.endCol)
						{
							return SELECTED_STYLE_INDEX;
						}
						else
						{
							return styleData[index];
						}
					case SelectionInfo.LineSelectedStatus.PartialBoth:
						if (index >= selection.startCol && index <= selection.endCol)
						{
							return SELECTED_STYLE_INDEX;
						}
						else
						{
							return styleData[index];
						}
				}
			}
			

			public string ToString(int startIndex, int endIndex)
			{
				// An empty or inverted range gives an empty string. Positions past the stored
				// array become spaces, and bytes go through charMap, so control bytes read as
				// spaces too.
				int l = (endIndex - startIndex + 1);
				
				if (data == null || l <= 0)
				{
					return string.Empty;
				}

				if (tempBuffer.Length < l)
				{
					tempBuffer = new byte[l];
				}
				
				int i;
				int tempIndex = 0;
				
				for (i = startIndex; i <= endIndex; i++)
				{
					if (i < data.Length)
					{
						tempBuffer[tempIndex] = charMap[data[i]];
					}
					else
					{
						tempBuffer[tempIndex] = (byte) ' ';
					}
					tempIndex++;
				}
				return Encoding.ASCII.GetString(tempBuffer, 0, l);
			}
			
			public string ToString(int startIndex)
			{
				return ToString(startIndex, dataLength - 1);
			}
			
			public override string ToString()
			{
				return ToString(0, dataLength - 1);
			}
		}

		/// <summary>
		/// State kept between Search and SearchNext: the origin of the search, the resume point as
		/// a ring slot and column, and the text and options.
		/// </summary>
		public class SearchInfo
		{
			public int		startRow;
			public int		startCol;
			public int		cursorCol;
			public int		cursorRow;
			public SearchDirection direction;
			public SearchType type;
			public string	searchStr;
			
			public enum SearchDirection
			{
				Forward,
				Backward,
				ForwardFromBeginning,
				BackwardFromEnd
			};
			
			public enum SearchType
			{
				CaseSensitive,
				IgnoreCase
			};
		}
	}

}
