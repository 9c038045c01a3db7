using System;

namespace JaltaRia
{
  /// <summary>
  /// An event object which is passed to the EventHandler when the status of a connection changes
  /// </summary>
  public class ConnectionEventArgs : System.EventArgs
  {
    /// <summary>
    /// Set once in the constructor with no setter, so the port name cannot change after the event
    /// is raised.
    /// </summary>
    private string m_Port;

    /// <summary>The port for the connection in question</summary>
    public string Port
    {
      get { return m_Port; }
    }
    /// <summary>Create the event object</summary>
    /// <param name="port">The port for the connection in question</param>
    public ConnectionEventArgs(string port)
    {
      m_Port = port;
    }
  }
}
