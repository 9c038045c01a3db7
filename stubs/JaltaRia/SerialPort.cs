// A stand-in for the vendor's serial-port library (JaltaRia.SerialPort): opens the device node as a byte stream.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace JaltaRia
{
    /// <summary>
    /// Serial port over the named device node (e.g. /dev/ttyUSB0 or a pty). The line settings and
    /// time-outs are kept in the properties only; the device is used as it is.
    /// </summary>
    public class SerialPort
    {
        public enum SerialBaudRate
        {
            br110 = 110, br300 = 300, br600 = 600, br1200 = 1200, br1800 = 1800, br2400 = 2400,
            br4800 = 4800, br9600 = 9600, br14400 = 14400, br19200 = 19200, br38400 = 38400,
            br57600 = 57600, br115200 = 115200, br128000 = 128000, br230400 = 230400,
            br256000 = 256000, br460800 = 460800, br921600 = 921600
        }
        public enum SerialDataWidth { dw5Bits = 5, dw6Bits = 6, dw7Bits = 7, dw8Bits = 8 }
        public enum SerialParityBits { pbNone = 0, pbOdd, pbEven, pbMark, pbSpace }
        public enum SerialStopBits { sb1Bit = 0, sb1_5Bits, sb2Bits }
        public enum SerialHardwareFlowControl { hfcNone = 0, hfNone = 0, hfRTSCTS = 1 }
        public enum SerialSoftwareFlowControl { sfcNone = 0, sfNone = 0, sfXONXOFF = 1 }

        // Win32 modem status bits (MS_*_ON), as LineStatus reports them.
        private const ulong MS_CTS_ON = 0x10, MS_DSR_ON = 0x20, MS_RING_ON = 0x40, MS_RLSD_ON = 0x80;
        // How long the reader waits for data before it looks again whether Close was called.
        private const int PollMilliseconds = 50;

        public string Port { get; set; }
        public SerialBaudRate BaudRate { get; set; } = SerialBaudRate.br115200;
        public SerialDataWidth DataWidth { get; set; } = SerialDataWidth.dw8Bits;
        public SerialParityBits ParityBits { get; set; }
        public SerialStopBits StopBits { get; set; }
        public SerialHardwareFlowControl HardwareFlowControl { get; set; }
        public SerialSoftwareFlowControl SoftwareFlowControl { get; set; }
        public int ReadIntervalTimeout { get; set; }
        public int ReadTotalTimeoutConstant { get; set; }
        public int ReadTotalTimeoutMultiplier { get; set; }
        public int WriteTotalTimeoutConstant { get; set; }
        public int WriteTotalTimeoutMultiplier { get; set; }
        public bool EnableDTROnOpen { get; set; }
        public bool EnableRTSOnOpen { get; set; }

        public event DataEventHandler Received;
#pragma warning disable 67
        /// <summary>Never raised: the stand-in reads no modem lines.</summary>
        public event LineStatusEventHandler LineStatusChanged;
#pragma warning restore 67
        public event ReadErrorHandler OnReadError;

        // Separate streams for each direction, since a FileStream is not safe for a reader and a
        // writer on two threads.
        private FileStream readStream, writeStream;
        private Thread reader;
        private volatile bool closing;

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd { public int fd; public short events; public short revents; }
        [DllImport("libc", SetLastError = true)]
        private static extern int poll(ref PollFd fd, UIntPtr nfds, int timeout);

        /// <summary>The port name while the port is open, else null.</summary>
        public string ConnectedTo { get { return readStream != null ? Port : null; } }

        /// <summary>Modem line bits (MS_*_ON). Always 0: a pty has no modem lines.</summary>
        public ulong LineStatus { get { return 0; } }

        public static bool GetCD(ulong lineStatus) { return (lineStatus & MS_RLSD_ON) != 0; }
        public static bool GetDSR(ulong lineStatus) { return (lineStatus & MS_DSR_ON) != 0; }
        public static bool GetCTS(ulong lineStatus) { return (lineStatus & MS_CTS_ON) != 0; }
        public static bool GetRING(ulong lineStatus) { return (lineStatus & MS_RING_ON) != 0; }

        /// <summary>
        /// Opens the device and starts the reader thread. Returns false, without throwing, when
        /// the device cannot be opened.
        /// </summary>
        public bool Open()
        {
            if (readStream != null)
                return true;
            try
            {
                // Buffer size 1: no buffering on .NET; Mono keeps a small buffer, so writes flush.
                readStream = new FileStream(Port, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
                writeStream = new FileStream(Port, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            }
            catch (Exception)
            {
                Close();
                return false;
            }
            closing = false;
            reader = new Thread(ReaderThread);
            reader.Name = "SerialPort_Reader_Thread";
            reader.IsBackground = true;
            reader.Start();
            return true;
        }

        /// <summary>
        /// Stops the reader (within one poll interval) and closes the device. OnReadError is not
        /// raised for a port closed this way.
        /// </summary>
        public void Close()
        {
            closing = true;
            // Close may come from the reader itself, through an OnReadError handler.
            if (reader != null && reader != Thread.CurrentThread)
                reader.Join();
            reader = null;
            if (readStream != null)
                readStream.Dispose();
            if (writeStream != null)
                writeStream.Dispose();
            readStream = writeStream = null;
        }

        /// <summary>Writes the bytes and returns the count written (0 on failure).</summary>
        public int SendByteArray(byte[] data, int offset, int length)
        {
            FileStream stream = writeStream;
            if (stream == null)
                return 0;
            try
            {
                stream.Write(data, offset, length);
                stream.Flush();
                return length;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        private void ReaderThread()
        {
            FileStream stream = readStream;
            byte[] buffer = new byte[4096];
            // Closing the stream does not wake a blocked read under Mono, so the reader only
            // reads once poll says there is data (POLLIN) or a hang-up to report.
            PollFd pfd = new PollFd { fd = (int)stream.SafeFileHandle.DangerousGetHandle(), events = 1 };
            try
            {
                while (!closing)
                {
                    pfd.revents = 0;
                    int ready = poll(ref pfd, (UIntPtr)1, PollMilliseconds);
                    if (ready < 0 && Marshal.GetLastWin32Error() != 4)      // 4 = EINTR
                        throw new IOException("poll failed on " + Port + ".");
                    if (ready <= 0 || closing)
                        continue;
                    int count = stream.Read(buffer, 0, buffer.Length);
                    if (count <= 0)
                        throw new IOException(Port + " has gone away.");
                    DataEventHandler handler = Received;
                    if (handler != null)
                        handler(this, new DataEventArgs(buffer, count));
                }
            }
            catch (Exception ex)
            {
                ReadErrorHandler handler = OnReadError;
                if (!closing && handler != null)
                    handler(ex);
            }
        }
    }
}
