using System;
using System.IO;
using System.Threading;

namespace ClearTerminal
    {
    /// <summary>
    /// Abstract base class for all file / data transfers. Note that despite the use of the
    /// term "file", this object can be used to "transfer" any available data stream such
    /// as those opened from a byte array in memory.
    /// </summary>
    public abstract class BaseTransfer
        {
        /// <summary>
        /// Constructor. Called by derived classes prior to beginning a transfer.
        /// </summary>
        /// <param name="connection">Connection on which the data should be transfered.</param>
        /// <param name="sourceStream">A stream from which the transfer data is being sent.</param>
        /// <param name="numBytes">The total number of bytes to transfer in this stream.</param>
        /// <param name="dataDesc">Name / description of the data on this stream, i.e. the filename.</param>
        /// <exception cref="ArgumentNullException">Connection or sourceStream is null.</exception>
        public BaseTransfer(BaseConnection connection, Stream sourceStream, int numBytes, string dataDesc)
            {
            // Only the connection and the stream are checked. numBytes and dataDesc are taken as
            // given.
            if (connection == null) throw new ArgumentNullException();
            if (sourceStream == null) throw new ArgumentNullException();

            myConnection = connection;
            dataStream = sourceStream;
            totalSize = numBytes;
            dataDescription = dataDesc;

            // Max block size is at most 1% of the total size, to allow smaller files (i.e. 100 - 1000 bytes)
            // to get decent estimates of the transfer rate.
            maxBlockSize = totalSize / 100;
            // Integer division gives 0 for transfers under 100 bytes, so the block size is raised
            // to 1 to avoid zero-length blocks. Example: 250 bytes gives 2, and 50 bytes gives 0,
            // which becomes 1.
            if (maxBlockSize == 0) maxBlockSize = 1;
            }

        /// <summary>
        /// Returns a description of this transfer. Used in log messages and thread names.
        /// </summary>
        public abstract override string ToString();

        /// <summary>
        /// Begins the transfer.
        /// </summary>
        public void BeginTransfer()
            {
            Logger.sysLog.LogInfo ("Beginning transfer of " + this.ToString());
            // The abort event is never reset in this class. Once a transfer has been aborted or
            // has hit a critical error, it cannot be started again.
            if (abortEvent.WaitOne (0, false))
                throw new InvalidOperationException ("Transfer has already been aborted.");

            transferThread = new Thread (BaseTransferThreadFunction);
            // The thread name uses the derived class's ToString, so ToString must work before the
            // transfer starts.
            transferThread.Name = "TransferThread_" + this.ToString();
            transferThread.Start();
            }
        
        /// <summary>
        /// Aborts the transfer.
        /// </summary>
        public void AbortTransfer()
            {
            Logger.sysLog.LogInfo ("Aborting transfer of " + this.ToString());
            // The abort is only a signal. TransferFunction must watch abortEvent for the Join
            // below to return.
            abortEvent.Set();
            Logger.sysLog.LogInfo ("Waiting for transfer to terminate.");
            // This blocks the caller until the transfer thread ends, if BeginTransfer has created
            // it.
            if (transferThread != null)
                transferThread.Join();
            Logger.sysLog.LogInfo ("Transfer aborted for " + this.ToString());
            InvokeStatusChanged ();
            }

        /// <summary>
        /// The thread upon which the actual file transfer is being processed. The
        /// TransferFunction() of the derived class is called from this thread.
        /// </summary>
        protected void BaseTransferThreadFunction()
            {
            // Any exception from the derived class becomes a CriticalError. Waiters therefore
            // always see an end state rather than a dead thread.
            try
                {
                try
                    {
                    TransferFunction();
                    }
                catch (Exception ex)
                    {
                    Logger.sysLog.LogError("Exception in transfer thread: " + ex.ToString());
                    CriticalError ("Unexpected transfer error");
                    }
                }
            finally
                {
                // The completion event is set in finally, so anyone waiting on
                // TransferCompleteEvent is released on success, on error, and on abort.
                transferCompleteEvent.Set ();
                // The stream passed to the constructor is owned by the transfer and is closed when
                // the thread ends.
                if (dataStream != null)
                    dataStream.Close();
                }
            }
     
        /// <summary>
        /// Derived classes implement the actual file transfer in this function.
        /// It will be invoked on a seperate thread, so any data input / output should be synchronous.
        /// </summary>
        protected abstract void TransferFunction();
        
        /// <summary>
        /// Called by derived classes to indicate a critical error has occured which is to
        /// terminate the transfer, i.e. serial port error or a software logic error.
        /// </summary>
        /// <param name="errString">A string describing the reason for the fatal error.</param>
        protected void CriticalError (string errString)
            {
            // The abort event is set first, so any wait inside the derived transfer that includes
            // abortEvent returns. The status is updated before observers are told.
            abortEvent.Set();
            status = TransferStatusEnum.CompletedWithError;
            lastErrorDescription = errString;
            InvokeStatusChanged ();
            }
        
        /// <summary>
        /// The current (public) status of this transfer.
        /// </summary>
        public TransferStatusEnum Status { get { return status; } }
        
        /// <summary>
        /// An event that can be used to wait for this transfer to complete.
        /// The wait handle will become signaled when the transfer finishes.
        /// </summary>
        public WaitHandle TransferCompleteEvent { get { return transferCompleteEvent; } }
        
        /// <summary>
        /// True if the transfer is complete, successfully or otherwise.
        /// </summary>
        public bool Complete { get { return status == TransferStatusEnum.CompletedOK || status == TransferStatusEnum.CompletedWithError; } }
        
        /// <summary>
        /// The total size in bytes of the file being transfered.
        /// </summary>
        public int TotalSize { get { return totalSize; } }
        
        /// <summary>
        /// The most recently-updated number of bytes that have been transfered so far.
        /// </summary>
        public int TransferredSoFar { get { return transferredSoFar; } }
        
        /// <summary>
        /// The integer percentage of transfer completion, 0-100.
        /// </summary>
        public int PercentageComplete 
            { 
            get 
                {
                // The product is computed as a long so it cannot overflow int. Example: 30,000,000
                // bytes transferred times 100 is beyond int range, and the long result gives 100.
                // The value is then clamped to 0-100. Nothing to send counts as all of it sent.
                int percentage = (TotalSize == 0) ? 100 : (int) (100L * TransferredSoFar / TotalSize);
                if (percentage < 0) percentage = 0;
                if (percentage > 100) percentage = 100;
                return percentage;
                }
            }
        
        /// <summary>
        /// The name of the error checking being used.
        /// </summary>
        public string ErrorChecking { get { return errorChecking; } }
        
        /// <summary>
        /// A description / name of the data being transfered. If this is a file, 
        /// typically this is the name of the file being transfered.
        /// </summary>
        public string DataDescription { get { return dataDescription; } }
        
        /// <summary>
        /// The packet number of the current packet being transfered.
        /// </summary>
        public uint Packet { get { return packet; } }
        
        /// <summary>
        /// Delegate for the OnStatusChanged event. <see cref="OnStatusChanged"/>
        /// </summary>
        public delegate void OnStatusChangedCallback();

        /// <summary>
        /// This event is raised when the status of the transfer changes, i.e. when
        /// it is complete.
        /// </summary>
        public event OnStatusChangedCallback OnStatusChanged;
        
        /// <summary>
        /// Called to invoke the OnStatusChanged event.
        /// </summary>
        protected void InvokeStatusChanged()
            { if (OnStatusChanged != null) OnStatusChanged(); }

        /// <summary>
        /// The total number of non-consecutive errors (i.e. NAKs) that have been made.
        /// </summary>
        public int TotalErrorCount { get { return totalErrorCount; } }
        
        /// <summary>
        /// The number of consecutive errors.
        /// </summary>
        public int ConsecutiveErrorCount { get { return consecutiveErrorCount; } }
        
        /// <summary>
        /// This string contains the most recently set description, if any, of
        /// an error in the transfer.
        /// </summary>
        public string LastErrorDescription { get { return lastErrorDescription; } }
        
        /// <summary>
        /// Indicates the current status of this transfer.
        /// </summary>
        public enum TransferStatusEnum 
            {
            /// <summary>
            /// The transfer has not begun yet.
            /// </summary>
            Pending,

            /// <summary>
            /// The transfer is in progress.
            /// </summary>
            InProgress, 

            /// <summary>
            /// The transfer has completed successfully.
            /// </summary>
            CompletedOK, 

            /// <summary>
            /// The transfer completed with an error.
            /// </summary>
            CompletedWithError
            };

        /// <summary>
        /// Used internally to indicate the current status of this transfer.
        /// </summary>
        protected TransferStatusEnum status;

        /// <summary>
        /// The connection onto which this transfer occurs.
        /// </summary>
        protected BaseConnection myConnection;

        // Total size of file in bytes, number of bytes so far, and last error description.
        /// <summary>
        /// The total size of this file transfer, in bytes.
        /// </summary>
        protected int totalSize;

        /// <summary>
        /// The total number of bytes transfered so far.
        /// </summary>
        protected int transferredSoFar;
        
        /// <summary>
        /// An alphanumeric description of the transfer; typically the filename being transfered.
        /// </summary>
        protected string dataDescription;

        /// <summary>
        /// The transfer thread. BeginTransfer() spawns this thread.
        /// </summary>
        protected Thread transferThread;

        // Signaled when the transfer is complete.
        /// <summary>
        /// A wait handle that will be signaled when the transfer completes.
        /// </summary>
        protected ManualResetEvent transferCompleteEvent = new ManualResetEvent (false);
        
        /// <summary>
        /// Description of the error checking being used on this transfer.
        /// </summary>
        protected string errorChecking = "none";

        /// <summary>
        /// The next packet to be transfered.
        /// </summary>
        protected uint packet = 1;
        
        /// <summary>
        /// The stream from which the data for this transfer is originating.
        /// In the case of a simple "file upload", this will be a stream on the actual file.
        /// </summary>
        protected Stream dataStream;
        
        /// <summary>
        /// The total number of non-consecutive errors that have occurred on this transfer.
        /// </summary>
        protected int totalErrorCount;
        
        /// <summary>
        /// The total number of consecutive errors that have occurred on this transfer.
        /// </summary>
        protected int consecutiveErrorCount;

        /// <summary>
        /// The last error description that was set via the CriticalError() method.
        /// </summary>
        protected string lastErrorDescription = "";

        /// <summary>
        /// A wait handle that is set when an abort is requested. To prevent naive users from
        /// using multiple Set/Reset abort event combinations to attempt to "restart" a server
        /// later (which may hang forever), an Abort request cannot be issued to "restart" this
        /// server.
        /// </summary>
        protected ManualResetEvent abortEvent = new ManualResetEvent(false);
        
        /// <summary>
        /// The maximum number of bytes to include per data block.
        /// </summary>
        protected int maxBlockSize;
        }
    }
