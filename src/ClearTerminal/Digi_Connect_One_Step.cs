/*
 * Collects several independent terminal helpers: setting name constants with save-category bit
 * flags, a threaded raw binary transfer, a number formatter that uses metric prefixes, a ring
 * buffer that matches sent bytes against their echo, and a background check that copies values
 * from a downloaded version file into the registry. The transfer takes its stream, connection,
 * counters and abort event from its base class and reports progress through status-change calls.
 * The updater signals a public event when its thread finishes, and callers read its success flag
 * after that event is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Security.Principal;
using System.Diagnostics.Contracts;


namespace ClearTerminal
{
    /// <summary>
    /// Holds only constants: string names for stored settings and bit flags that choose which
    /// categories of settings to save.
    /// </summary>
    internal class Settings
    {
        public const string MAX_COMMAND_HISTORY = "MaxCommandHistory";
        public const string FG_COLOR = "ForegroundColor";
        public const string BG_COLOR = "BackgroundColor";
        public const string COMMAND_COLOR = "CommandColor";
        public const string SELECTION_FG_COLOR = "SelectionForegroundColor";
        public const string SELECTION_BG_COLOR = "SelectionBackgroundColor";
        public const string FONT_NAME = "FontName";
        public const string FONT_SIZE = "FontSize";
        public const string FONT_STYLE = "FontStyle";
        public const string TIMESTAMP_MODE = "TimestampMode";
        public const string DISPLAY_MODE = "DisplayMode";
        public const string LINEWRAPPING = "LineWrapping";
        public const string BUFFER_LINES = "BufferLines";
        public const string MIN_VIRTUAL_ROWS = "MinVirtualRows";
        public const string MIN_VIRTUAL_COLS = "MinVirtualCols";
        public const string COMMAND_HISTORY_BASE = "CommandHistory_";
        public const string CONNECTION_TYPE = "ConnectionType";
        /// <summary>
        /// Each flag takes its own bit, so categories can be combined with OR and tested with AND.
        /// </summary>
        public const UInt32 SAVE_HISTORY = 1 << 0;
        public const UInt32 SAVE_CONNECTION = 1 << 1;
        public const UInt32 SAVE_FONT = 1 << 2;
        public const UInt32 SAVE_COLORS = 1 << 3;
        public const UInt32 SAVE_OTHERS = 1 << 4;
        /// <summary>
        /// Comes to 0x1D: every category except the connection bit (0x02); SAVE_ALL below is 0x1F.
        /// </summary>
        public const UInt32 SAVE_ALL_BUT_CONNECTION = SAVE_HISTORY | SAVE_FONT | SAVE_COLORS | SAVE_OTHERS;
        public const UInt32 SAVE_ALL = SAVE_HISTORY | SAVE_CONNECTION | SAVE_FONT | SAVE_COLORS | SAVE_OTHERS;
    }; // internal class Settings
} // namespace ClearTerminal

namespace ClearTerminal
{
    #region RawBinaryTransfer
    // Transfers a block of raw binary with no additional formatting
    internal class RawBinaryTransfer : BaseTransfer
    {
        private const int MAX_BLOCK_SIZE = 4096;

        public RawBinaryTransfer(BaseConnection connection, Stream sourceStream, int numBytes, string dataDesc)
            : base(connection, sourceStream, numBytes, dataDesc)
        {
        }

        #region Base transfer method
        protected override void TransferFunction()
        {
            // This is running on a thread


            byte[] dataBlock;
            // Each block is the smaller of the base-class block limit and 4096 bytes.
            if (maxBlockSize > MAX_BLOCK_SIZE)
                dataBlock = new byte[MAX_BLOCK_SIZE];
            else
                dataBlock = new byte[maxBlockSize];


            status = TransferStatusEnum.InProgress;
            InvokeStatusChanged();

            // A short read is still sent and counted, so the loop keeps going until the running
            // total reaches totalSize.
            do
            {
                // read a block from the file and send it
                int actualCount = dataStream.Read(dataBlock, 0, dataBlock.Length);
                if (actualCount > 0)
                {
                    // The write blocks until it finishes and is given the abort event; a false
                    // result ends the transfer with an error, and status never becomes
                    // CompletedOK.
                    if (!myConnection.WriteDataSync(dataBlock, actualCount, abortEvent))
                    {
                        CriticalError("Transfer aborted");
                        return;
                    }
                    transferredSoFar += actualCount;
                    packet++;
                }
                else
                {
                    // A read that returns zero bytes before totalSize is reached means the stream
                    // ended early.
                    CriticalError("Ran out of data to transfer");
                    return;
                }

                // Raised after every block so listeners can track transferredSoFar and packet.
                InvokeStatusChanged();
            }
            while (transferredSoFar < totalSize);


            // we're done
            status = TransferStatusEnum.CompletedOK;
            InvokeStatusChanged();
        }

        public override string ToString()
        {
            return "raw binary transfer";
        }
        #endregion

    } // internal class RawBinaryTransfer
    #endregion

    #region MetricFormatter
    public static class MetricFormatter
    {
        private static string[] posUnits = { "", "k", "M", "G", "T", "P", "E", "Z", "Y" };
        private static string[] negUnits = { "m", "u", "n", "p", "f", "a", "z", "y" };

        /// <summary>
        /// Scales the value to a power of 1000 and appends its prefix. For example, 12345 with 3
        /// figures gives exp 4, then 3-1-1 = 1 decimal, then exp/3 = 1, giving "12.3 k". Values of
        /// 0 or less figures are treated as 1, and negative inputs use their magnitude to find the
        /// exponent.
        /// </summary>
        public static string Format(double d, int sigFigs)
        {
            if (sigFigs <= 0)
            {
                sigFigs = 1;
            }

            int exp;
            if (d == 0.0)
            {
                exp = 0;
            }
            else if (d > 0)
            {
                // exp is the decimal exponent of the leading digit, e.g. 4 for 12345.
                exp = (int)Math.Floor(Math.Log10(d));
            }
            else
            {
                exp = (int)Math.Floor(Math.Log10(-d));
            }



            int digits;
            double resDouble;
            if (exp >= 0)
            {
                // The leading digits above the prefix boundary (exp % 3 + 1) use up significant
                // figures, and the rest become decimals.
                digits = sigFigs - 1 - (exp % 3);
                if (digits < 0)
                    digits = 0;
                string format = "{0:N" + digits + "} ";

                // move up to nearest "3"
                exp /= 3;


                resDouble = d / Math.Pow(10, exp * 3);
                if (exp < posUnits.Length)
                {
                    return String.Format(format + posUnits[exp], resDouble);
                }

            }
            else
            {
                // Worked example: 0.00456 with 3 figures gives exp -3, so 3 + 2 - 3 = 2 decimals.
                digits = sigFigs + ((-exp - 1) % 3) - 3;
                if (digits < 0)
                    digits = 0;
                string format = "{0:N" + digits + "} ";

                // C# integer division truncates toward zero, so exp -3 or -2 becomes 0, which
                // selects "m", and -4 becomes -1, which selects "u".
                exp = (1 + exp) / 3;


                // Multiplies by 1000 more than the group power, so 0.00456 becomes 4.56 and prints
                // as "4.56 m".
                resDouble = d / Math.Pow(10, exp * 3 - 3);

                exp *= -1;

                if (exp < negUnits.Length)
                {
                    return String.Format(format + negUnits[exp], resDouble);
                }
            }

            // Reached when the prefix index goes past either table; the plain value is printed in
            // general format with no prefix.
            return String.Format("{0:G" + sigFigs + "} ", d);
        }
    }
    #endregion

    #region UnechoedChars
    // stores up to 4K characters that are transmitted but not yet echoed
    internal class UnechoedChars
    {
        private const int BUFFER_LENGTH = 4096;
        /// <summary>
        /// Circular buffer: writeIndex is the next free slot, and numBytes counts the stored bytes
        /// ending just before it.
        /// </summary>
        byte[] buff = new byte[BUFFER_LENGTH];
        int numBytes = 0;
        int writeIndex = 0;
        // adds new data to the buffer
        public void AddData(byte[] data)
        {
            // Bytes beyond free space are not stored.
            int howMuchFits = BUFFER_LENGTH - numBytes;
            if (howMuchFits > data.Length)
            {
                howMuchFits = data.Length;
            }
            // A copy that passes the end of the array is split. For example, writeIndex 4090 with
            // 10 bytes copies 6 bytes to the end and 4 bytes to the start, then writeIndex becomes
            // 4.
            int wrap = BUFFER_LENGTH - writeIndex;
            int firstPart = wrap >= howMuchFits ? howMuchFits : wrap;
            int lastPart = howMuchFits - firstPart;
            System.Buffer.BlockCopy(data, 0, buff, writeIndex, firstPart);
            System.Buffer.BlockCopy(data, firstPart, buff, 0, lastPart);
            numBytes += howMuchFits;
            writeIndex = (writeIndex + howMuchFits) % BUFFER_LENGTH;
        }

        // compare data with unechoed chars
        // returns the number of matching chars
        public int CompareData(byte[] data, int count)
        {
            // Only as many bytes as are both supplied and pending can be compared.
            int compareCount = count < numBytes ? count : numBytes;
            int match = 0;
            // Steps back from the write position to reach the oldest pending byte, wrapping below
            // zero.
            int readIndex = writeIndex - numBytes;
            if (readIndex < 0)
                readIndex += BUFFER_LENGTH;
            for (int i = 0; i < compareCount; i++)
            {
                if (data[i] != buff[(readIndex + i) % BUFFER_LENGTH])
                {
                    break;
                }
                match++;
            }
            // Matched bytes count as echoed and are removed from the front.
            numBytes -= match;
            // did we get a different echo or an error?
            if (match != compareCount)
            {
                // Any mismatch discards everything still pending. For example, pending "abc"
                // against "abX" returns 2 and leaves the buffer empty.
                numBytes = 0;
            }
            return match;
        }

    } // internal class UnechoedChars
    #endregion

    #region WebUpdater
    // Used to check check for an updated version of the application
    internal class WebUpdater
    {
        private const string VERSION_URL = "http://www.elvirio.com/index.php?q=system/files/ClearTerminalVersion.txt";

        protected System.Threading.Thread updateThread;
        public System.Threading.ManualResetEvent UpdateCompleteEvent;
        public bool CompletedOK = false;

        /*
         * Fetches a version file from the web site and parses it looking for
         *  "Version: x.x"
         *  "Tag: xxxxxxxxxxxxx"
         * It will update the corresponding registry values as it finds them
         */
        public void BeginUpdate()
        {
            // The event is created before the thread starts because the thread's finally block
            // sets it.
            UpdateCompleteEvent = new System.Threading.ManualResetEvent(false);

            updateThread = new System.Threading.Thread(UpdateThread);
            updateThread.Name = "WebUpdateThread";
            updateThread.Start();
        }

        /// <summary>
        /// Runs on the worker thread. Any failure is logged and clears CompletedOK, and the finally
        /// block sets the event in every case, so a waiter always wakes.
        /// </summary>
        protected void UpdateThread()
        {
            try
            {
                try
                {
                    Logger.sysLog.LogInfo("Checking for latest updates.");

                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(VERSION_URL);
                    using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                    {
                        StreamReader readStream = new StreamReader(resp.GetResponseStream());

                        string data;
                        // Every line is tested against all three tags, and a value that appears
                        // later overwrites an earlier one.
                        while ((data = readStream.ReadLine()) != null)
                        {
                            ProcessEntry(data, "Version:", RegistryIO.REG_LATEST_VERSION);
                            ProcessEntry(data, "Tag:", "GARBEREXSlogan");
                            ProcessEntry(data, "ClearTerminalURL:", RegistryIO.REG_CLEARTERMINAL_URL);
                        }
                    }
                    CompletedOK = true;

                    Logger.sysLog.LogInfo("Check complete.");

                }
                catch (Exception ex)
                {
                    Logger.sysLog.LogWarning("Failed to check for the latest updates: " + ex.ToString());
                    CompletedOK = false;
                }
            }
            finally
            {
                UpdateCompleteEvent.Set();
            }

        }

        /// <summary>
        /// Matches the tag case-insensitively after trimming the line, then stores the trimmed
        /// rest. For example, "  version:  2.1 " stores "2.1". A failed registry write is logged
        /// but does not change CompletedOK.
        /// </summary>
        protected void ProcessEntry(string data, string tag, string registryName)
        {
            data = data.Trim();
            if (data.StartsWith(tag, StringComparison.OrdinalIgnoreCase))
            {
                data = data.Remove(0, tag.Length);
                data = data.Trim();
                if (!Program.GARBEREXReg.SetKeyValue(registryName, data))
                {
                    Logger.sysLog.LogWarning("Failed to update the registry key " + registryName);
                }
            }
        }

    } // internal class WebUpdater
    #endregion
}
