using System;
using System.Text;
using System.Net;									// IPAddress

using System.Net.Sockets;						// UDPClient

using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;

namespace ClearTerminal
{
	public class UDPConnection : BaseConnection 
	{
		public const int MAX_PACKET_LEN = 65536;
		
		private byte[] localTxBuff = new byte[MAX_PACKET_LEN];
		public int localTxBuffLen = 0;
		
		UdpClient udpClient;
		IPEndPoint remoteEndpoint;
		
		
		int localPort;
		int remotePort;
		
		string remoteHostName;
		
		System.Threading.Timer flushTimer;
		int flushTimeout;
		
		public int maxPacketLen;
		
		bool debug;
		
		AsyncCallback packetArrivedCallBack;
		
		UDPControlPanel controlPanel;

		public UDPConnection(ISaveAndRestore storage)
		{
			bool isBad;
			
			localPort = storage.ReadInt("UDPConnection_LocalPort", out isBad);
			if (isBad) {
				throw new Exception("Invalid or missing local port.");
			}
			if (localPort < 0 || localPort > 65535) {
				throw new Exception("Invalid local port.");
			}
			
			remotePort = storage.ReadInt("UDPConnection_RemotePort", out isBad);
			if (isBad) {
				throw new Exception("Invalid or missing remote port.");
			}
			if (remotePort < 0 || remotePort > 65535) {
				throw new Exception("Invalid remote port.");
			}

			maxPacketLen = storage.ReadInt("UDPConnection_MaxPacketLen", out isBad);
			if (isBad) {
				throw new Exception("Invalid or missing max packet length.");
			}
			// maxPacketLen must lie between 1 and MAX_PACKET_LEN, because TxDataBuffer divides by
			// it and localTxBuff is only MAX_PACKET_LEN bytes long.
			if (maxPacketLen < 1 || maxPacketLen > MAX_PACKET_LEN) {
				throw new Exception("Invalid maximum packet length.");
			}

			// A missing or invalid value is ignored here and simply taken as off.
			debug = (storage.ReadInt("UDPConnection_ShowDebug", out isBad) != 0);

			remoteHostName = storage.ReadString("UDPConnection_RemoteHostName");
			if (remoteHostName == "") {
				throw new Exception("Invalid or missing remote host name.");
			}
			
			flushTimeout = storage.ReadInt("UDPConnection_PacketFlushTimeout", out isBad);
			if (isBad) {
				throw new Exception("Invalid or missing packet flush timeout.");
			}
			FinishConstruction();
		}

		public UDPConnection(ParameterList paramList)
		{
			remoteHostName = paramList.GetParam("host");
			// An empty host leaves remotePort at 0 and the connection receive-only.
			if (remoteHostName != "") {
				// A host name is optional (since a connection can be configured to only receive)
				//  but if it is specified, we need a remote port too
				string txPortStr = paramList.GetParam("remotePort");
				if (txPortStr == "") {
					throw new Exception(@"You must specify the remote port with ""remotePort=""");
				}
				remotePort = Int32.Parse(txPortStr);
				if (remotePort < 0 || remotePort > 65535) {
					throw new Exception("Invalid remote port.");
				}
			}
			
			string localPortStr = paramList.GetParam("localPort");
			if (localPortStr == "") {
				// Port 0 lets the system choose any free local port. ToString reports the port
				// that was actually bound while the connection is open.
				localPort = 0;
			} else {
				localPort = Int32.Parse(localPortStr);
			}
			if (localPort < 0 || localPort > 65535) {
				throw new Exception("Invalid local port.");
			}

			string maxPacketLenStr = paramList.GetParam("packetSize");
			if (maxPacketLenStr == "") {
				// With no packetSize given, packets default to 512 bytes.
				maxPacketLen = 512;
			} else {
				maxPacketLen = Int32.Parse(maxPacketLenStr);
				if (maxPacketLen < 1 || maxPacketLen > MAX_PACKET_LEN) {
					throw new Exception("Invalid packet size.");
				}
			}
			
			string flushTimeoutStr = paramList.GetParam("flushTimeout");
			if (flushTimeoutStr == "") {
				flushTimeout = -1;		// No flush timer
			} else {
				flushTimeout = Int32.Parse(flushTimeoutStr);
			}
			
			debug = paramList.GetBoolParam("debug");
			
			FinishConstruction();
		}
		
		public UDPConnection(int localPort, int remotePort, string remoteHostName, int timerMs, int maxPacketLen, bool debug) 
		{
			this.localPort = localPort;
			this.remotePort = remotePort;
			this.maxPacketLen = maxPacketLen;
			this.debug = debug;
			this.remoteHostName = remoteHostName;
			this.flushTimeout = timerMs;

			FinishConstruction();
		}
		
		void FinishConstruction()
		{
			// The flush timer exists, but doesn't get started
			//  until there's data to be sent
			flushTimer = new System.Threading.Timer(new TimerCallback(OnFlushTimerExpired), null, Timeout.Infinite, Timeout.Infinite);
			
			controlPanel = new UDPControlPanel(this);
		}
		
		
		/// <summary>
		/// A null or empty server makes the connection receive-only, and DriverWrite then drops
		/// outgoing data. The remote port and host name are updated only when an IPv4 address is
		/// found.
		/// </summary>
		public void SetNewTxDestination(int destPort, string destServer)
		{
			if (destServer == null || destServer.Length == 0) {
				remoteEndpoint = null;
				return;
			} else {
				// Name resolution can block, and it throws on hosts that cannot be resolved.
				IPAddress[] ipAddrList = Dns.GetHostAddresses(destServer);
				if (ipAddrList.Length == 0) {
					throw new Exception("Unable to resolve the host name.");
				}
				foreach (IPAddress ipAddr in ipAddrList) {
					// Only use IPv4 addresses
					if (ipAddr.AddressFamily == AddressFamily.InterNetwork) {
						remoteEndpoint = new IPEndPoint(ipAddr, destPort);
							
						// Only change the remote port if we are able to find a suitable host
						//  address to send packets to, otherwise, the information can get out
						//  of sync
						remotePort = destPort;
						remoteHostName = destServer;
						
						// We've found an address we can use, so stop searching
						//  addresses
						return;
					}
				}
				throw new Exception("No IPv4 address found for this host name.");
			}
		}
		
		void OnRxUdpPacket(IAsyncResult result)
		{
			try {
				// EndReceive is skipped after close, since the callback can still fire once the
				// socket has been closed.
				if (!connected) {
					// I hate to do this, but the UdpClient refuses to alert this 
					//  easily when you call udpClient.Close();
					return;
				}
				// Only the first BeginReceive passes an endpoint as state; re-armed receives pass
				// null. EndReceive assigns this ref variable either way.
				IPEndPoint senderEndpoint = (IPEndPoint)result.AsyncState;
				byte[] b = udpClient.EndReceive(result, ref senderEndpoint);
				if (b == null) {
					throw new Exception();
				}
				
				if (debug) {
					DisplayDebug(string.Format("\r\n[RX_UDP_PACKET, {0} bytes, from {1}]\r\n", b.Length, senderEndpoint.ToString()));
				}
				
				OnDataReceivedFromDriver(b, b.Length);
				
				if (debug) {
					DisplayDebug("\r\n[END_UDP_PACKET]\r\n");
				}
				
				// Receiving is re-armed only after the packet has been handed on, so packets are
				// processed one at a time, in order.
				udpClient.BeginReceive(packetArrivedCallBack, null);
			} catch (SocketException e) {
				Logger.sysLog.LogWarning(e.Message);
				// A socket error on one packet is logged and receiving carries on. Only a failure
				// to re-arm is reported as a read error.
				try {
					udpClient.BeginReceive(packetArrivedCallBack, null);
				} catch (Exception e2) {
					OnReadError(e2);
				}
			} catch (Exception e) {
				OnReadError(e);
			}
		}
		
		void DisplayDebug(string str)
		{
			// Debug markers are fed into the received data stream, so they show up inline with the
			// packet contents.
			byte[] b = Encoding.ASCII.GetBytes(str);
			OnDataReceivedFromDriver(b, b.Length);
		}
		
		
		
		public override void DriverOpen()
		{
			IPEndPoint localEndpoint = new IPEndPoint(IPAddress.Any, localPort);
				
			udpClient = new UdpClient(localEndpoint);
				
			// The destination is resolved after the socket is bound, so a name that cannot be
			// resolved closes udpClient again before the error goes on.
			try {
				SetNewTxDestination(remotePort, remoteHostName); 
			} catch {
				udpClient.Close();
				throw;
			}
			
			// Data left over from an earlier session is discarded.
			localTxBuffLen = 0;
			packetArrivedCallBack = new AsyncCallback(OnRxUdpPacket);
			udpClient.BeginReceive(packetArrivedCallBack, localEndpoint);
			
			controlPanel.UpdateTxBuff();
			controlPanel.Visible = true;
			
			Logger.sysLog.LogInfo("Opened " + ToString());
		}

		public override void DriverClose()
		{
			// A pending flush would otherwise send on the closed client.
			flushTimer.Change(Timeout.Infinite, Timeout.Infinite);
			udpClient.Close();
			controlPanel.Visible = false;
			Logger.sysLog.LogInfo("Closed UDP connection.");
		}

		public override string ToString()
		{
			string retVal;
			
			if (udpClient != null && connected) {
				IPEndPoint ep = (System.Net.IPEndPoint)udpClient.Client.LocalEndPoint;
				retVal = string.Format("UDP: Listening on {0}, ", ep.Port);
			} else {
				retVal = string.Format("UDP: Listening on {0}, ", localPort);
			}

			if (remoteEndpoint != null) {
				retVal += string.Format("remote host: {0}", remoteEndpoint.ToString());
			} else {
				retVal += "Receive-Only";
			}
			
			if (!connected) {
				retVal += " (Closed)";
			}
			
			return retVal;
		}

		protected override void DriverWrite(byte[] data, int offset, int length)
		{
			if (remoteEndpoint == null) {
				return;
			}
			// The flush timer calls TxDataBuffer on a thread-pool thread, so the buffer and its
			// length are guarded by locking the buffer array itself.
			Monitor.Enter(localTxBuff);
			try {
				do {
					// How much room is left in our tempWrite buffer
					int destLeft = localTxBuff.Length - localTxBuffLen;
					
					// Each pass copies no more than the free space in localTxBuff. TxDataBuffer
					// then sends full packets to free room, which lets a write larger than the
					// buffer pass through in several rounds.
					int chunkSize = (destLeft > length ? length : destLeft);

					Buffer.BlockCopy(data, offset, localTxBuff, localTxBuffLen, chunkSize);
					localTxBuffLen += chunkSize;
					
					offset += chunkSize;
					length -= chunkSize;
					
					// This runs under the same lock. Monitor is reentrant, so the nested Enter in
					// TxDataBuffer does not block this thread.
					TxDataBuffer(false);
				} while (length > 0);
				
				// Because local size changed, update the display
				controlPanel.UpdateTxBuff();
				
				// Each write restarts the one-shot timer, so a partial packet goes out
				// flushTimeout ms after the last write. A negative value leaves the remainder
				// buffered until it fills a packet.
				if (flushTimeout > 0) {
					flushTimer.Change(flushTimeout, Timeout.Infinite);
				} else if (flushTimeout == 0) {
					// If the flush time is 0, don't bother scheduling
					//  the flush timer, we want to send data NOW!
					OnFlushTimerExpired(null);
				}
			} finally {
				Monitor.Exit(localTxBuff);
			}
		}
		
		public void TxDataBuffer(bool flush)
		{
			// This can happen if somebody flushes an unassigned UDP connection with
			//  an active flush timer
			if (remoteEndpoint == null) {
				return;
			}
			
			Monitor.Enter(localTxBuff);
			try {
				// Only whole packets of exactly maxPacketLen bytes go out here. For example, with
				// 1300 bytes buffered and maxPacketLen 512, two packets are sent and 276 bytes
				// stay behind.
				int fullTxCount = localTxBuffLen / maxPacketLen;
				int i;
				
				// Send all the full packets
				for (i = 0; i < fullTxCount; i++) {
					// We need to shift the remaining data down in the buffer (again).
					//  We could also just create something that wrapped over the edges
					//  of the buffer, but let's keep it simple now.
					if (i > 0) {
						// Packet i sits at offset i * maxPacketLen; it is copied to the front so
						// Send can always start at index 0. Only the array position moves.
						// localTxBuffLen already counts just the unsent bytes.
						Buffer.BlockCopy(localTxBuff, i * maxPacketLen, localTxBuff, 0, maxPacketLen);
					}

					udpClient.Send(localTxBuff, maxPacketLen, remoteEndpoint);
					localTxBuffLen -= maxPacketLen;
				}
				
				// We need to shift the remaining data down in the buffer.
				//  We could also just create something that wrapped over the edges
				//  of the buffer, but let's keep it simple now.
				Buffer.BlockCopy(localTxBuff, fullTxCount * maxPacketLen, localTxBuff, 0, localTxBuffLen);
				
				// Send out a fractional packet, too
				if (flush) {
					// A flush sends whatever is left, even below maxPacketLen. Called through
					// OnFlushTimerExpired it never sends an empty packet, because that method
					// returns early when nothing is buffered.
					udpClient.Send(localTxBuff, localTxBuffLen, remoteEndpoint);
					localTxBuffLen = 0;
				}
			} finally {
				Monitor.Exit(localTxBuff);
			}
		}
		
		void OnFlushTimerExpired(object context)
		{
			if (localTxBuffLen == 0) {
				// Nothing to send
				return;
			}
			TxDataBuffer(true);
			
			// Because local size changed, update the display
			controlPanel.UpdateTxBuff();
		}
		
		
		public override void SaveSettingsToStorage(ISaveAndRestore storage)
		{
			storage.SetKeyValue("UDPConnection_LocalPort", localPort);
			storage.SetKeyValue("UDPConnection_RemotePort", remotePort);
			storage.SetKeyValue("UDPConnection_MaxPacketLen", maxPacketLen);
			storage.SetKeyValue("UDPConnection_ShowDebug", (debug ? 1 : 0));
			storage.SetKeyValue("UDPConnection_RemoteHostName", remoteHostName);
			storage.SetKeyValue("UDPConnection_PacketFlushTimeout", flushTimeout);
		}
		
		public override string DriverID 
		{ 
			get {
				return StaticDriverID;
			}
		}
		
		public static string StaticDriverID {
			get {
				return "UDP";
			}
		}
		
		public override string GetConnectionOptionsDescription()
		{
			return "Set &Options for UDP Connection";
		}

		public override void SetConnectionOptions()
		{
			using (UdpConnectionOptions options = new UdpConnectionOptions(this)) {
				options.remotePort = remotePort;
				options.remoteHostName = remoteHostName;
				options.flushTime = flushTimeout;
				options.debug = debug;
				options.flushLen = maxPacketLen;
				
				if (options.ShowDialog(Program.mainForm) != DialogResult.OK) {
					return;
				}
				
				// Changing maxPacketLen does not send right away. Any full packets in the buffer
				// go out on the next write or flush.
				maxPacketLen = options.flushLen;
				debug = options.debug;
				flushTimeout = options.flushTime;
				
				// Because local size might change, update the display
				controlPanel.UpdateTxBuff();
				
				// While no remote endpoint is set, the panel is kept read-only.
				controlPanel.ReadOnly = (remoteEndpoint == null);
			}
			Program.mainForm.UpdateScreen();
		}
		
		public override UserControl ControlPanel {
			get { return controlPanel; }
		}
	}
}
