/*
 * Wraps a serial port as a BaseConnection driver. Its settings come either from an ISaveAndRestore
 * store or from explicit constructor arguments, and both constructors end in FinishConstruction,
 * which sets the timeouts and DTR/RTS behaviour and hooks the port's receive, line-status and
 * read-error events. Incoming bytes are passed to the base class through OnDataReceivedFromDriver,
 * and outgoing bytes go through SendByteArray. SaveSettingsToStorage writes the same keys that the
 * storage constructor reads, so a saved connection can be rebuilt later.
 */
using System;
using JaltaRia;

namespace ClearTerminal
{
	/// <summary>
	/// Connection driver for a serial port.
	/// </summary>
	internal class PelnotixSerialConnection : BaseConnection
	{
		/// <summary>
		/// Created with the instance and configured by whichever constructor runs; it is only
		/// opened later, in DriverOpen.
		/// </summary>
		internal SerialPort port = new SerialPort();
		// Length of a break signal in milliseconds, edited by SerialConnectionOptions.
		internal int breakLength = 100;

		public PelnotixSerialConnection(ISaveAndRestore storage): base()
		{	// Restore settings from storage
			// Only a null port name is rejected here; every other setting is validated through the
			// readError flag that ReadInt reports.
			port.Port = storage.ReadString("Serial_Port");

            if (port.Port == null)
                throw new Exception("Missing port name.");

			bool readError;
            // Each stored integer is cast straight to the port's enum type with no range check, so
            // the store must hold the enum's numeric value, which is exactly what
            // SaveSettingsToStorage writes.
            port.BaudRate = (SerialPort.SerialBaudRate)storage.ReadInt("Serial_Baud", out readError);
            if (readError) 
                throw new Exception("Invalid or missing baud rate.");

            port.DataWidth = (SerialPort.SerialDataWidth)storage.ReadInt("Serial_DataBits", out readError);
            if (readError) 
                throw new Exception("Invalid or missing data bits.");
				 
            port.ParityBits = (SerialPort.SerialParityBits)storage.ReadInt("Serial_Parity", out readError);
            if (readError) 
                throw new Exception("Invalid or missing parity bits.");
				
            port.StopBits = (SerialPort.SerialStopBits)storage.ReadInt("Serial_StopBits", out readError);
            if (readError) 
                throw new Exception("Invalid or missing stop bits.");
				
			port.HardwareFlowControl = (SerialPort.SerialHardwareFlowControl)storage.ReadInt("Serial_HWFlowControl", out readError);
            if (readError) 
                throw new Exception("Invalid or missing HW flow control.");
				
			port.SoftwareFlowControl = (SerialPort.SerialSoftwareFlowControl)storage.ReadInt("Serial_SWFlowControl", out readError);
            if (readError) 
                throw new Exception("Invalid or missing SW flow control.");

			// Shared tail of both constructors; without it no handlers would be attached and
			// received data, pin changes and read errors would never reach this class.
			FinishConstruction();
		}

		public PelnotixSerialConnection
			(
			string name,
			SerialPort.SerialBaudRate       baud,
			SerialPort.SerialDataWidth      dataBits,
			SerialPort.SerialStopBits       stopBits,
			SerialPort.SerialParityBits     parity,
			SerialPort.SerialHardwareFlowControl hwFlowControl,
			SerialPort.SerialSoftwareFlowControl swFlowControl
			)
		{
			port.Port = name;
			port.BaudRate = baud;
			port.DataWidth = dataBits;
			port.StopBits = stopBits;
			port.ParityBits = parity;
			port.HardwareFlowControl = hwFlowControl;
			port.SoftwareFlowControl = swFlowControl;	

			FinishConstruction();
		}

		/// <summary>
		/// Do whatever things we should do after we've set everything in port
		/// </summary>
		protected void FinishConstruction() 
		{
			// Both write timeouts are zero. Reads use a 1 ms interval timeout and a 16 ms total
			// constant with a zero multiplier, so a read's total wait does not grow with the
			// number of bytes requested.
			port.WriteTotalTimeoutConstant   = 0;
			port.WriteTotalTimeoutMultiplier = 0;

			port.ReadIntervalTimeout         = 1;
			port.ReadTotalTimeoutConstant    = 16;
			port.ReadTotalTimeoutMultiplier  = 0;

			// DTR and RTS are asserted as soon as the port opens.
			port.EnableDTROnOpen = true;
			port.EnableRTSOnOpen = true;
			port.Received += new DataEventHandler(OnSerialDataReceived);
			port.LineStatusChanged += new LineStatusEventHandler(OnSerialPinChanged);
			port.OnReadError += new ReadErrorHandler(OnSerialReadError);
		}

		public override void DriverOpen()
		{
			// Open reports failure by returning false, so it is turned into an exception here;
			// success is logged with the port name.
			if (!port.Open())
				throw new Exception("Unable to open the COM port.");

			Logger.sysLog.LogInfo(string.Format("Opened {0}.", port.Port));
		}

		/*****************************************
		Passes read errors from the serial port on to the connection.
        *****************************************/
		private void OnSerialReadError(Exception ex)
		{
			// Port no longer exists...
			OnReadError(ex);
		}
	
		/*****************************************
		This is how to take action on when the DSR/DCD/CTS/RING lines change.
		*****************************************/
		public delegate void OnPinChangedHandler();
		/// <summary>
		/// Raised with no arguments; subscribers call GetPinStatus to read the current state of the
		/// lines.
		/// </summary>
		public event OnPinChangedHandler OnPinChanged;
		public void GetPinStatus(out bool DSR, out bool DCD, out bool CTS, out bool RING)
		{
			// A single LineStatus read gives one snapshot, so all four flags reflect the same
			// moment; each helper extracts one line from it.
			ulong pins = port.LineStatus;
            DCD = SerialPort.GetCD(pins);
            DSR = SerialPort.GetDSR(pins);
            CTS = SerialPort.GetCTS(pins);
            RING = SerialPort.GetRING(pins);
		}
		protected void OnSerialPinChanged(Object sender, LineStatusEventArgs e)
		{
			// Checked for null because nothing may have subscribed when the port reports a change.
			if (OnPinChanged != null)
				OnPinChanged();
		}

		/*****************************************
		The port must get shut down when the Terminal window is closed.
		*****************************************/
		public override void DriverClose()
		{
			// The close is logged only after port.Close returns without throwing.
			port.Close();
			Logger.sysLog.LogInfo(string.Format("Closed {0}.", port.Port));
		}

		/*****************************************
		This is what the window caption will say if you don't override
		it...  The main window is caption is set to "App.Name -
		TerminalWindow.Title".
		*****************************************/
		public override string ToString()
		{
			// "?" remains for any stop-bit or parity value not matched by the switches below; flow
			// is always overwritten.
			string flow = "?", parity = "?", stopBits = "?";

            switch (port.StopBits)
            {          
                case SerialPort.SerialStopBits.sb1Bit:
                    stopBits = "1";
                    break;
                case SerialPort.SerialStopBits.sb1_5Bits:
                    stopBits = "1.5";
                    break;
                case SerialPort.SerialStopBits.sb2Bits:
                    stopBits = "2";
                    break;
            }
            switch (port.ParityBits)
            {
                case SerialPort.SerialParityBits.pbNone:
                    parity = "N";
                    break;
                case SerialPort.SerialParityBits.pbEven:
                    parity = "E";
                    break;
                case SerialPort.SerialParityBits.pbMark:
                    parity = "M";
                    break;
                case SerialPort.SerialParityBits.pbOdd:
                    parity = "O";
                    break;
                case SerialPort.SerialParityBits.pbSpace:
                    parity = "S";
                    break;
            }
            // Four combinations: RTS/CTS, RTS/CTS + XON/XOFF, XON/XOFF alone, or an empty string
            // when neither kind of flow control is set.
            if (port.HardwareFlowControl != SerialPort.SerialHardwareFlowControl.hfcNone)
            {
                flow = port.SoftwareFlowControl == SerialPort.SerialSoftwareFlowControl.sfcNone ? "RTS/CTS" : "RTS/CTS + XON/XOFF";
            }
            else
            {
                flow = port.SoftwareFlowControl == SerialPort.SerialSoftwareFlowControl.sfcNone ? "" : "XON/XOFF";
            }

			// Example: port COM1 whose baud and data-width enums cast to 9600 and 8, no parity, 1
			// stop bit, RTS/CTS only and ConnectedTo set gives "COM1: 9600-8-N-1 RTS/CTS". With no
			// flow control, the text ends in a trailing space, followed by " (not connected)" when
			// ConnectedTo is null.
			return string.Format("{0}: {1}-{2}-{3}-{4} {5}{6}", 
                                 port.Port,
				                 (int)port.BaudRate,
				                 (int)port.DataWidth,
				                 parity,
				                 stopBits, 
				                 flow, 
				                 port.ConnectedTo == null ? " (not connected)" : "");
		}


		/*****************************************
		This is how any data to be transmitted gets sent to the remote computer.
		*****************************************/
		protected override void DriverWrite(byte[] data, int offset, int length)
		{		
            // SendByteArray returns the count actually sent, so a partial send is treated the same
            // as a failed one and throws.
            if (port.SendByteArray(data, offset, length) != length)
                throw new Exception("Failed to transmit.");
		}
		
		/*****************************************
		This method will be called from a worker thread whenever data is received.
		*****************************************/
		protected void OnSerialDataReceived(Object sender, DataEventArgs e)
		{	// Put the data back in the queue to be processed by the terminal.
            // Only the first e.dataLength bytes of e.Buffer are valid, so the length is passed
            // along with the buffer.
            OnDataReceivedFromDriver(e.Buffer, e.dataLength); 
		}

		/*****************************************
		Saves the current settings to the storage device, so they can be restored later.
		*****************************************/
		public override void SaveSettingsToStorage(ISaveAndRestore storage)
		{
            // The key names and integer casts must stay in step with the storage constructor, or a
            // saved connection will fail to restore.
            storage.SetKeyValue("Serial_Port", port.Port);
            storage.SetKeyValue("Serial_Baud", (int)port.BaudRate);
            storage.SetKeyValue("Serial_DataBits", (int)port.DataWidth);
            storage.SetKeyValue("Serial_Parity", (int)port.ParityBits);
            storage.SetKeyValue("Serial_StopBits", (int)port.StopBits);
            storage.SetKeyValue("Serial_HWFlowControl", (int)port.HardwareFlowControl);
            storage.SetKeyValue("Serial_SWFlowControl", (int)port.SoftwareFlowControl);
        }

		/// <summary>
		/// Delegates to the static property so the ID can be compared without an instance of the
		/// driver.
		/// </summary>
		public override string DriverID { get { return StaticDriverID; } }
		public static string StaticDriverID { get { return "SERIAL_PORT"; } }
	}
}
