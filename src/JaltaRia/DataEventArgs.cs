using System;

namespace JaltaRia
{
  /// <summary>
  /// An event object which is passed to the EventHandler when when a byte is received on the serial port
  /// </summary>
  public class DataEventArgs : System.EventArgs
  {
    /// <summary>
    /// Only the first dataLength bytes are valid; the array may be longer than the data received.
    /// </summary>
    private byte[] m_Buffer;

    /// <summary>
    /// Identifies the buffer that contains the byte received.
    /// </summary>
    public byte[] Buffer
    {
      get { return m_Buffer; }
    }

    /// <summary>number of valid bytes in buffer</summary>
    public int dataLength;

    /// <summary>Create the event object</summary>
    /// <param name="bufferArray">Identifies the buffer that contains the byte received</param>
    /// <param name="dataLength">Number of received bytes in buffer</param>
    public DataEventArgs(byte[] bufferArray, int dataLength)
    {
      // The array is stored as given rather than copied, so later writes to it by the sender show
      // through Buffer.
      m_Buffer = bufferArray;
      this.dataLength = dataLength;
    }//end DataEventArgs(byte[] bufferArray, int dataLength)

  }//end class: DataEventArgs
}//end namespace
