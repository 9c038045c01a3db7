using System;

namespace JaltaRia
{
  /// <summary>
  /// An event object which is passed to the EventHandler when the modem line status changes
  /// </summary>
  public class LineStatusEventArgs : System.EventArgs
  {
    /// <summary>
    /// Kept as the raw bitmask; testing individual modem control lines is left to the handler.
    /// </summary>
    private ulong m_LineStatus;

    /// <summary>The modem line status bitmask for checking the status of different modem control lines</summary>
    public ulong LineStatus
    {
      get { return m_LineStatus; }
    }
    /// <summary>Create the event object</summary>
    /// <param name="lineStatus">The modem line status bitmask for checking the status of different modem control lines</param>
    public LineStatusEventArgs(ulong lineStatus)
    {
      m_LineStatus = lineStatus;
    }
  }
}
