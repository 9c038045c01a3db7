using System;
using System.Threading;

namespace ClearTerminal
    {
    /// <summary>
    /// The base class for all connections. Consumer applications
    /// should wrap this class instead of using it directly.
    /// </summary>
    public abstract class BaseConnection
        {
        /// <summary>
        /// Called by derived classes to initialize the base class.
        /// </summary>
        /// <param name="txBufferLength">Length, in bytes, of the transmit buffer to allocate.</param>
        /// <param name="rxBufferLength">Length, in bytes, of the receive buffer to allocate.</param>
        public BaseConnection(int txBufferLength, int rxBufferLength)
            {
            // Both ring buffers start empty, with the write index at slot zero.
            txMaxBuffLen = txBufferLength;
            txBuffer = new byte[txMaxBuffLen];
            txBytes = txBuffIndex = 0;

            rxMaxBuffLen = rxBufferLength;
            rxBuffer = new byte[rxMaxBuffLen];
            rxBytes = rxBuffIndex = 0;
            }

        /// <summary>
        /// Called by derived classes to initialize the base class
        /// with default buffer sizes.
        /// </summary>
        public BaseConnection() : this(DEFAULT_TX_BUFF_SIZE, DEFAULT_RX_BUFF_SIZE)
            {
            }
        
        /// <summary>
        /// true if this connection is currently connected and ready to send/receive
        /// data; false if not.
        /// </summary>
        public bool Connected 
            { 
            get { return connected; } 
            }
        
        /// <summary>
        /// Controls whether asynchronous recipt of data is inhibited or enabled.
        /// If this property is true, newly-received data will be buffered and
        /// will NOT be passed to the OnDataReceived callback. This can be used
        /// either to pause incoming data, or to use the ReadDataSync() method
        /// instead of an asynchronous data callback.
        /// </summary>
        public bool InhibitAsyncRX 
            { 
            get { return inhibitAsyncRX; }
            set { inhibitAsyncRX = value; }
            }
        
        /// <summary>
        /// Connect to the remote endpoint. Once connected, this method starts a new
        /// thread in which transmit data is written to the connection.
        /// </summary>
        public void Connect()
            {
            if (connected)
                return;

            // Clear any abort signal left by an earlier Disconnect. Otherwise the new writer
            // thread would see it set at once and exit straight away.
            AbortWriterThread.Reset();
            // The writer thread is started before the driver is opened. It only wakes when
            // TXDataAvailable is set, and WriteDataAsync refuses data until connected is true, so
            // it stays idle until the open below finishes.
            writeThread = new Thread (WriterThread);
            writeThread.Name = "Connection_Writer_Thread";
            writeThread.Start();
            
            try
                { DriverOpen(); }
            catch
                {
                // A failed open stops the writer thread again, or it would keep the program alive.
                AbortWriterThread.Set();
                writeThread.Join();
                throw;
                }
            connected = true;
            }

        /// <summary>
        /// Disconnect from the remote endpoint. Terminates the transmit thread and
        /// closes the underlying connection.
        /// </summary>
        public void Disconnect()
            {
            if (!connected)
                return;

            // Tells the writer thread that a DriverWrite exception raised while closing is
            // expected. It is logged as information and does not fire OnFatalError a second time.
            disconnecting = true;

            // Setting the abort event makes WaitAny in WriterThread return 0, which ends its loop.
            // The loop then clears connected and disconnecting.
            AbortWriterThread.Set();

            try
                { DriverClose(); }
            catch (Exception ex)
                { Logger.sysLog.LogError("Exception calling DriverClose(): " + ex.Message); }
            
            // A write error makes the writer thread call Disconnect itself. Joining its own thread
            // would never return, so the join is skipped in that case.
            if (!Thread.CurrentThread.Equals(writeThread))
                writeThread.Join();
            }
        
        /// <summary>
        /// Writes the specified data to the connection. This method does not block, it is 
        /// asynchronous. Returns immediately regardless of whether the data was actually written
        /// or buffered.
        /// </summary>
        /// <param name="data">Data to write to the connection.</param>
        /// <returns>true if the write was accepted (and possibly buffered), false if the TX buffer is full.</returns>
        public bool WriteDataAsync(byte[] data)
            {
            if (!connected)
                return false;

            // Capacity is checked against the whole request, so an async write is all-or-nothing.
            // Example: with an 8-byte buffer holding 6 bytes, a 3-byte write returns false and
            // nothing is queued.
            int NumBytesAtEnd; // This variable represents the number of slots from the write index to the end of the data buffer
            int LengthToEnd;   // This variable indicates how many bytes to write before the end of the data buffer

            // The writer thread reads txBytes and txBuffIndex under this same lock. The copy and
            // the index update must happen together for it to see a consistent ring.
            lock (txBuffLockObj)
                {
                // Bail if sync TX is in progress, to keep the data stream coherent
                if (syncTXinProgress)
                    return false;

                // Bail if we don't have room in the buffer
                else if (txBytes + data.Length > txMaxBuffLen)
                    return false;

                else
                    {
                    // Splits the copy at the physical end of the ring. Example: buffer length 8,
                    // txBuffIndex 6, 5 new bytes. Two bytes go to slots 6-7, three go to slots
                    // 0-2, and the index becomes (6 + 5) % 8 = 3.
                    NumBytesAtEnd = txMaxBuffLen - txBuffIndex;
                    LengthToEnd = (NumBytesAtEnd >= data.Length) ? data.Length : NumBytesAtEnd; // LengthToEnd = MIN (WriteLength, NumBytesAtEnd);

                    int LengthToStart = data.Length - LengthToEnd;

                    Buffer.BlockCopy(data, 0, txBuffer, txBuffIndex, LengthToEnd);
                    // When the data fits before the end, LengthToStart is 0 and this copy does
                    // nothing.
                    Buffer.BlockCopy(data, LengthToEnd, txBuffer, 0, LengthToStart);

                    // The events are switched only on the change from empty to non-empty. Later
                    // writes find TXDataAvailable already set. An empty array leaves both events
                    // as they are.
                    if (data.Length > 0 && txBytes == 0)
                        {
                        TXQueueEmpty.Reset();
                        TXDataAvailable.Set();
                        }

                    txBytes += data.Length;
                    txBuffIndex = (txBuffIndex + data.Length) % txMaxBuffLen;
                    }
                }

            return true;
            }

        /// <summary>
        /// Writes the specified data to the connection, blocking until either the data is sent or
        /// an abort is requested. This method blocks until all the data has buffered and sent,
        /// or until an abort is requested.
        /// </summary>
        /// <param name="data">The data to send to the connection.</param>
        /// <param name="abort">A wait handle which indicates this method should return.</param>
        /// <returns>true if data was successfully sent, false if an abort was requested.</returns>
        public bool WriteDataSync(byte[] data, WaitHandle abort)
            {
            return WriteDataSync (data, data.Length, abort);
            }

        /// <summary>
        /// Writes the specified data to the connection, blocking until either the data is sent or
        /// an abort is requested. This method blocks until all the data has buffered and sent,
        /// or until an abort is requested.
        /// </summary>
        /// <param name="data">The data to send to the connection.</param>
        /// <param name="count">The number of bytes to write.</param>
        /// <param name="abort">A wait handle which indicates this method should return.</param>
        /// <returns>true if data was successfully sent, false if an abort was requested.</returns>
        public bool WriteDataSync(byte[] data, int count, WaitHandle abort)
            {
            if (!connected)
                return false;

            // While this flag is set, WriteDataAsync refuses data. Async bytes cannot be mixed
            // into the middle of the stream this call is feeding.
            syncTXinProgress = true;

            // Index 0 is the abort handle, so WaitAny returning 0 means an abort. The order must
            // stay abort first. Index 2 is set when the connection closes: with no writer thread
            // left, the queue would never empty.
            WaitHandle[] waitHandles = { abort, TXQueueEmpty, AbortWriterThread };
            int numBytesToWrite = count;

            int NumBytesAtEnd; // This variable represents the number of slots from the write index to the end of the data buffer
            int LengthToEnd;   // This variable indicates how many bytes to write before the end of the data buffer

            int bytesThisPass;

            try
                {
                do
                    {
                    // This lock block copies the data into the tx buffer.
                    lock (txBuffLockObj)
                        {
                        // Each pass queues only as much as currently fits in the ring. Example: 64
                        // KB buffer, 10 bytes queued, 100,000 bytes to send. This pass takes
                        // 65,526 bytes and the rest waits for the next pass.
                        bytesThisPass = (txMaxBuffLen - txBytes < numBytesToWrite) ? txMaxBuffLen - txBytes : numBytesToWrite; // bytesThisPass = MIN (txMaxBuffLen - txBytes, numBytesToWrite);

                        NumBytesAtEnd = txMaxBuffLen - txBuffIndex; 
                        LengthToEnd = (NumBytesAtEnd >= bytesThisPass) ? bytesThisPass : NumBytesAtEnd; // LengthToEnd = MIN (WriteLength, NumBytesAtEnd);

                        int LengthToStart = bytesThisPass - LengthToEnd;
                        // Offset into the caller's array of the first byte not yet queued. It
                        // moves forward by bytesThisPass on every pass.
                        int sourceOffset = count - numBytesToWrite;

                        Buffer.BlockCopy(data, sourceOffset, txBuffer, txBuffIndex, LengthToEnd);
                        Buffer.BlockCopy(data, sourceOffset + LengthToEnd, txBuffer, 0, LengthToStart);

                        // bytesThisPass can be 0 if the buffer is still full. In that case nothing is
                        // signalled and the loop waits on TXQueueEmpty again.
                        if (bytesThisPass > 0 && txBytes == 0)
                            {
                            TXQueueEmpty.Reset();
                            TXDataAvailable.Set();
                            }

                        txBytes += bytesThisPass;
                        txBuffIndex = (txBuffIndex + bytesThisPass) % txMaxBuffLen;
                        numBytesToWrite -= bytesThisPass;
                        }
                   
                    // Block until the tx buffer is [temporarily] empty or we get an abort request or
                    // the connection closes.
                    if (WaitHandle.WaitAny(waitHandles) != 1)
                        {
                        Logger.sysLog.LogInfo("Synchronous write cancelled while waiting for the TX buffer to be emptied.");
                        // On the caller's abort, bytes already queued stay in the ring and are
                        // still sent by the writer thread. Only the unqueued remainder is dropped.
                        return false;
                        }
                    }
                while (numBytesToWrite > 0);
                }
            finally
                { syncTXinProgress = false; }

            return true;
            }

        /// <summary>
        /// The thread that is responsible for keep the data in the txBuffer flowing to
        /// the connection. This method wakes up when data is added to the txBuffer, writes it
        /// to the connection, sleeps until the write has completed, and then goes through the loop
        /// again. This continues until the thread is aborted.
        /// </summary>
        protected void WriterThread()
            {
            // The main writer loop.
            Logger.sysLog.LogInfo("Connection writer thread started.");
            // Abort must be index 0, because the loop below ends exactly when WaitAny returns 0.
            WriterThreadWaitArray[0] = AbortWriterThread;
            WriterThreadWaitArray[1] = TXDataAvailable;

            // The writer thread runs until AbortWriterThread is set. Each wake-up sends at most
            // one contiguous run of the ring.
            while (WaitHandle.WaitAny(WriterThreadWaitArray) != 0)
                {
                int LengthToEnd, StartOfData;
                bool writeError = false;

                lock (txBuffLockObj)
                    {
                    // The oldest unsent byte lies txBytes positions behind the write index,
                    // wrapping around. Example: length 8, index 3, 5 bytes queued gives 3 - 5 + 8
                    // = 6.
                    StartOfData = txBuffIndex - txBytes;
                    if (StartOfData < 0)
                        StartOfData += txMaxBuffLen;

                    // After buffer wrap, we may need to write two blocks
                    //
                    // In this case,  LengthToEnd is the bytes up to the end
                    // of the buffer, and the data to be written starts at StartOfData.
                    //
                    // Case 1 (no buffer wrap)
                    // - we want to write the data from StartOfData for length txBytes
                    //
                    // - we need the distance from StartOfData to the end of the buffer
                    //   and compare that to txBytes (or the writeLength)
                    //
                    // Case 2 (buffer wrap occurred)
                    // - we need to write two blocks - write the one to the end,
                    //   and then adjust and write the one at the start.
                    //
                    LengthToEnd = (txMaxBuffLen - StartOfData);
                    // Only the run up to the physical end of the buffer is sent on this pass. In
                    // the example above, slots 6-7 are sent now. TXDataAvailable is still set, so
                    // the next pass sends slots 0-2.
                    if (LengthToEnd >= txBytes)
                        LengthToEnd = txBytes; // Case 1 -  buffer doesn't wrap, we want to write txBytes

                    // Now, LengthToEnd is set correctly for both cases.
                    }

                try
                    {
                    writeError = false;
                    // DriverWrite is called outside the lock, so producers can keep adding data
                    // while the driver is busy. The bytes being sent are not overwritten, because
                    // txBytes still counts them.
                    DriverWrite(txBuffer, StartOfData, LengthToEnd);
                    }
                catch (Exception ex)
                    {
                    // Any write failure drops everything still queued, not just the block that
                    // failed.
                    writeError = true;
                    if (disconnecting)
                        Logger.sysLog.LogInfo("Ignoring DriverWrite() exception because we are closing the connection: " + ex.Message);
                    else
                        {
                        Logger.sysLog.LogError("Exception calling DriverWrite(): " + ex.Message);
                        try
                            { InvokeFatalError(ex); }
                        catch (Exception ex2)
                            { Logger.sysLog.LogError("Exception calling the OnFatalError() callback: " + ex2.Message); }
                        finally
                            { Disconnect(); }
                        }
                    }
                
                // Some serial implementations (i.e. the .Net version)
                // write all the data synchronously, in which case
                // it's been sent and we can now let the data be lost.
                lock (txBuffLockObj)
                    {
                    // Flush the TX buffer
                    if (writeError)
                        txBytes = 0;
                    else
                        txBytes -= LengthToEnd;

                    // if we just wrote the whole buffer
                    // reset the wakeup flag.
                    if (txBytes == 0)
                        {
                        // Resetting TXDataAvailable makes the thread sleep until a producer adds
                        // data. Setting TXQueueEmpty releases any WriteDataSync waiting for the
                        // drain.
                        TXDataAvailable.Reset();
                        TXQueueEmpty.Set();
                        }
                    }

                } // WHILE WaitHandle.WaitAny(..) != 0

            // The writer thread clears these flags itself on exit, so Connected only reports false
            // once sending has really stopped.
            disconnecting = false;
            connected = false;

            Logger.sysLog.LogInfo("Connection writer thread ending, connection closed.");
            }
        
        /// <summary>
        /// Delegate for the OnFatalError event. Called if there is an unrecoverable error.
        /// </summary>
        /// <param name="e">The exception that occurred.</param>
        public delegate void FatalErrorHandler (Exception e);
        
        /// <summary>
        /// Event handler that is called when there is an unrecoverable error. For example,
        /// a network connection loss that could not be recovered from, or when the remote
        /// end terminates the connection. When this event handler is called, the TX and RX
        /// threads of this object are already aborted.
        /// </summary>
        public event FatalErrorHandler OnFatalError;
        
        /// <summary>
        /// Called by derived classes to indicate a fatal read error in the capture thread.
        /// This method will call Disconnect() to terminate all capture threads and close the underlying driver.
        /// </summary>
        /// <param name="ex">The exception which has occurred</param>
        protected void OnReadError(Exception ex)
            {
            // The nested try ensures a throwing OnFatalError handler is logged and Disconnect
            // still runs.
            try
                {
                try
                    { InvokeFatalError(ex); }
                catch (Exception ex2)
                    { Logger.sysLog.LogError(String.Format("Exception in OnReadError: {0}.", ex2.ToString())); }
                }
            finally
                {
                Disconnect();
                }
            }

        /// <summary>
        /// Delegate for the OnDataReceived event. Called as new data is received from the underlying driver.
        /// <see cref="OnDataReceived"/>
        /// </summary>
        /// <param name="data">The newly-receiver data</param>
        /// <param name="count">The number of valid bytes in the data array.</param>
        public delegate void DataReceivedHandler (byte [] data, int count);
        
        /// <summary>
        /// Event handler called when new data has been received from the underlying 
        /// driver. Not called if <see cref="InhibitAsyncRX"/> is true.
        /// Data will still be saved for subsequent reads via the ReadDataSync() method.
        /// </summary>
        public event DataReceivedHandler OnDataReceived;
        
        /// <summary>
        /// Called by derived classes to signal received data.
        /// </summary>
        /// <param name="data">The data that was received.</param>
        /// <param name="count">The number of bytes received.</param>
        protected void OnDataReceivedFromDriver(byte [] data, int count)
            {
            // The driver's receive thread must call this on new data.
            // Store the new data in the RX circular buffer.
            // Signal the waiting thread that new data has arrived.
            // Optionally, call the Async receive callback.
            try
                {
                int NumBytesAtEnd;
                int LengthToEnd;

                lock (rxBuffLockObj)
                    {
                    // Received bytes that do not fit in the free space are not buffered. Example:
                    // 64 KB buffer holding 65,000 bytes, 1,000 bytes arrive. Only 536 are stored.
                    int bytesToStore = (rxMaxBuffLen - rxBytes < count) ? rxMaxBuffLen - rxBytes : count; //bytesToStore = MIN (rxMaxBuffLen - rxBytes, count);

                    if (bytesToStore > 0)
                        {
                        // Check if the received data has to wrap around the buffer
                        NumBytesAtEnd = rxMaxBuffLen - rxBuffIndex;
                        LengthToEnd = (NumBytesAtEnd >= bytesToStore) ? bytesToStore : NumBytesAtEnd; // LengthToEnd = MIN (bytesToStore, NumBytesAtEnd);

                        int LengthToStart = bytesToStore - LengthToEnd;

                        Buffer.BlockCopy(data, 0, rxBuffer, rxBuffIndex, LengthToEnd);
                        Buffer.BlockCopy(data, LengthToEnd, rxBuffer, 0, LengthToStart);

                        //
                        // Set the flag indicating there is data if transition from empty to some data
                        if (rxBytes == 0)
                            RXDataAvailable.Set();

                        // Update the data length, current buffer index for the next write.
                        rxBytes += bytesToStore;
                        rxBuffIndex = (rxBuffIndex + bytesToStore) % rxMaxBuffLen;
                        }
                    }
                
                // Notify via the asynchronous callback.
                if (!inhibitAsyncRX && OnDataReceived != null)
                    OnDataReceived (data, count);
                }
            catch (Exception ex)
                {
                // Exceptions from the copy or from the callback are logged and not passed back.
                // The driver's receive thread keeps running.
                Logger.sysLog.LogError(String.Format("Exception in OnDataReceivedFromDriver: {0}.", ex.ToString()));
                }
            }
        
        /// <summary>
        /// Reads incoming data from the connection. Blocks until data is available, or
        /// an abort is requested.
        /// </summary>
        /// <param name="data">An array into which the new data should be written.</param>
        /// <param name="abort">A wait handle which indicates that this method should return.</param>
        /// <returns>The number of bytes received, or zero if an abort was requested.</returns>
        public int ReadDataSync (byte [] data, WaitHandle abort)
            {
            if (data == null)
                throw new ArgumentNullException();
            else if (data.Length == 0)
                throw new ArgumentException();

            // Abort must stay at index 0. WaitAny returning 0 makes this method return 0.
            WaitHandle[] waitHandles = { abort, RXDataAvailable };
            int count = data.Length;
            
            while(true)
                {
                // Wait for new data to be available.
                if (WaitHandle.WaitAny (waitHandles) == 0)
                    return 0;

                // Copy the data from the rx buffer.
                lock (rxBuffLockObj)
                    {
                    // Can happened after the Waithandle wait had been set, but before the lock is accquired.
                    if (rxBytes > 0)
                        {
                        // Same wrap arithmetic as the writer thread: the oldest unread byte is
                        // rxBytes behind the write index.
                        int startofdata = (rxBuffIndex - rxBytes);
                        if (startofdata < 0)
                            startofdata += rxMaxBuffLen;  // buffer wrap
        
                        if (rxBytes < count)
                            count = rxBytes; // count = MIN (rxBytes, count);

                        // A single call never copies across the end of the ring, so it can return
                        // fewer bytes than are buffered. Example: length 8, data in slots 6-7 and
                        // 0-2, 16-byte array. This call returns 2, and the next call returns 3.
                        int bytesToEnd = (rxMaxBuffLen - startofdata);
                        if (bytesToEnd < count)
                            count = bytesToEnd; // count = MIN (rxMaxBuffLen - startofdata,count);

                        // Copy the data
                        Buffer.BlockCopy(rxBuffer, startofdata, data, 0, count);

                        // Only rxBytes shrinks. The read position is always recomputed from
                        // rxBuffIndex - rxBytes, so no separate read index is kept.
                        rxBytes -= count;
                        
                        // Was this the last of the data?
                        if (rxBytes == 0)
                            RXDataAvailable.Reset();

                        return count;
                        }
                    }
                }
            }
        
        ///<summary>
        /// Clears any incoming data from the internal buffer and discards it.
        ///</summary>
        public void ClearRXBuffer()
            {
            lock (rxBuffLockObj)
                {
                // Both counters are set to zero under the RX lock, so the driver never sees a
                // half-cleared ring.
                rxBuffIndex = 0;
                rxBytes = 0;
                RXDataAvailable.Reset(); 
                }
            }
        
        /// <summary>
        /// This method is called by the driver. Calls the OnFatalError event.
        /// </summary>
        /// <param name="ex">The error that occurred</param>
        public void InvokeFatalError (Exception ex)
            {
            // Notify via the asynchronous callback.
            if (OnFatalError != null)
                OnFatalError (ex);
            }
        
        /// <summary>
        /// Called by derived classes to open the underlying driver.
        /// </summary>
        public abstract void DriverOpen();
        
        /// <summary>
        /// Called by derived classes to close the underlying driver.
        /// </summary>
        public abstract void DriverClose();
        
        /// <summary>
        /// Called by derived classes to write data the the underling driver.
        /// </summary>
        /// <param name="data">The data to write</param>
        /// <param name="offset">The byte offset at which the data to write starts</param>
        /// <param name="length">The number of bytes of data to write</param>
        protected abstract void DriverWrite (byte [] data, int offset, int length);
        
        /// <summary>
        /// Called by the application to get the data save on by the
        /// SaveSettingsToStorage method.
        /// </summary>
        /// <param name="storage">The storage interface to write persistent data to</param>
        public abstract void SaveSettingsToStorage (ISaveAndRestore storage);
        
        /// <summary>
        /// A read-only string that identifies the driver being used.
        /// This should just be a simple identifier like "TCPClient" or "SerialPort".
        /// It is not the full name of the connection being used.
        /// </summary>
        public abstract string DriverID
            {
            // Implementations should return a short driver identifier, not a full connection name.
            get;
            }

        /// <summary>
        /// A panel of connection-specific controls, or null when the connection has none.
        /// </summary>
        public virtual System.Windows.Forms.UserControl ControlPanel
            {
            get { return null; }
            }

        /// <summary>
        /// The menu text for the connection's options dialog, or null when it has none.
        /// </summary>
        public virtual string GetConnectionOptionsDescription()
            {
            return null;
            }

        /// <summary>
        /// Shows the connection's options dialog, if it has one.
        /// </summary>
        public virtual void SetConnectionOptions()
            {
            }

        /// <summary>
        /// The maximum tx buffer size in bytes if the user doesn't specify one.
        /// </summary>
        protected static int DEFAULT_TX_BUFF_SIZE = 65536;

        /// <summary>
        /// The maximum rx buffer size in bytes if the user doesn't specify one.
        /// </summary>
        protected static int DEFAULT_RX_BUFF_SIZE = 65536;

        /// <summary>
        /// The transmit buffer. Derived classes SHOULD USE this buffer if possible
        /// to avoid allocating additional buffers and copying data. This buffer
        /// is a byte array the length specified in the constructor.
        /// </summary>
        protected byte[] txBuffer;

        /// <summary>
        /// The receive buffer. Derived classes SHOULD USE this buffer if possible
        /// to avoid allocating additional buffers and copying data. This buffer
        /// is a byte array the length specified in the constructor.
        /// </summary>
        protected byte[] rxBuffer;

        // This is the number of bytes that are currently in the data 
        // transmit buffer. The maximum is txMaxBuffLen.
        /// <summary>
        /// The number of bytes currently in the transmit buffer.
        /// </summary>
        protected int txBytes;

        /// <summary>
        /// The maximum allowable length of the transmit buffer, in bytes.
        /// </summary>
        protected int txMaxBuffLen;

        // This is the index in the txBuffer
        // where next byte will be written.
        /// <summary>
        /// The index in the transmit buffer where the next byte to
        /// be written by our user will be stored.
        /// </summary>
        protected int txBuffIndex;

        // This is the number of bytes that are currently in the data 
        // receive buffer. The maximum is rxMaxBuffLen.
        /// <summary>
        /// The number of bytes currently in the receive buffer.
        /// </summary>
        protected int rxBytes;

        /// <summary>
        /// The maximum allowable length of the receive buffer, in bytes.
        /// </summary>
        protected int rxMaxBuffLen;

        // This is the index in the rxBuffer
        // where next byte will be written.
        /// <summary>
        /// The index in the receive buffer where the next byte to
        /// be written by the driver will be stored.
        /// </summary>
        protected int rxBuffIndex;
        
        /// <summary>
        /// Lock object to be used when accessing the transmit buffer.
        /// </summary>
        protected Object txBuffLockObj = new Object();

        /// <summary>
        /// Lock object to be used when accessing the receive buffer.
        /// </summary>
        protected Object rxBuffLockObj = new Object();

        // The threads
        /// <summary>
        /// The thread that is responsible for writing data to the connection.
        /// </summary>
        protected Thread writeThread;

        /// <summary>
        /// Is the connection currently connected?
        /// </summary>
        protected bool connected;

        // And the event to wake it up.
        /// <summary>
        /// A wait handle that will be set when the writer thread
        /// should be aborted.
        /// </summary>
        protected ManualResetEvent AbortWriterThread = new ManualResetEvent(false);
        
        /// <summary>
        /// A wait handle that will be set when there is data available in the
        /// transmit buffer to be sent (i.e. transmit buffer is not empty).
        /// </summary>
        protected ManualResetEvent TXDataAvailable = new ManualResetEvent(false);

        /// <summary>
        /// A wait handle that will be set when the transmit buffer has been emptied.
        /// </summary>
        protected ManualResetEvent TXQueueEmpty = new ManualResetEvent (true);

        /// <summary>
        /// A wait handle that will be set when there is data to be read from the
        /// receive buffer.
        /// </summary>
        protected ManualResetEvent RXDataAvailable = new ManualResetEvent (false);
        
        /// <summary>
        /// A cached array of wait handles used in WaitAny calls.
        /// </summary>
        protected WaitHandle[] WriterThreadWaitArray = new WaitHandle[2];
        
        /// <summary>
        /// Used internally to indicate the connection is in the process
        /// of disconnecting, such as when the writer thread should terminate.
        /// </summary>
        protected bool disconnecting;
        
        /// <summary>
        /// Internal flag indicating that a synchronous transfer is in
        /// progress. This prevents the asynchronous transmit from overwriting
        /// data that was queued by the sync transfer.
        /// </summary>
        protected bool syncTXinProgress;

        /// <summary>
        /// A flag that can be used to disable the asynchronous data received
        /// callback. This will cause the RX buffer to grow, but it allows
        /// the main application to "pause" the receipt of data if it is
        /// being overwhelmed.
        /// </summary>
        protected bool inhibitAsyncRX;
        }
    }
