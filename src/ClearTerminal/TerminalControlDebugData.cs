/*
 * Exposes read-only debugging views of a TerminalControl's internal buffer and cursor state; every
 * property reads the wrapped control live when accessed, so no value is cached.
 */
using System.Drawing;
using System.Windows.Forms;

using JaltaRia;


namespace ClearTerminal
{
  /// <summary>
  /// Stuff to debug the terminal control
  /// </summary>
  public class TerminalControlDebugData
  {
    protected TerminalControl myTerm;

    public TerminalControlDebugData(TerminalControl whichTerm)
    {
      myTerm = whichTerm;
    }

    public int LineOrigin
    {
      get { return myTerm.lineOrigin; }
    }

    public int NumLines
    {
      get { return myTerm.numLines; }
    }

    public int LastLineIndex
    {
      get { return myTerm.lastLineIndex; }
    }

    public int MaxBufferLines
    {
      get { return myTerm.maxBufferLines; }
    }

    public int ScreenBottomIndex
    {
      // Unlike the other properties, this calls a method on the control rather than reading a
      // field.
      get { return myTerm.physRowOfBottomOfVirtualScreen(); }
    }

    public Point PhysicalCursor
    {
      get { return new Point(myTerm.cursorPhysX, myTerm.cursorPhysY); }
    }
  }
}
