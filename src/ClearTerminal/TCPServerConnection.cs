#region Includes

using System;
using System.IO;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Net.Security;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Security.Cryptography;


#endregion

namespace ClearTerminal
{
    /// <summary>
    /// The Clear TCPServerConnection class, which inherits BaseConnection.  This class represents
    /// a TCP/IP server connection. Clear Terminal version 2.0 feature request #2.
    /// </summary>
	public class TCPServerConnection : BaseConnection
	{
		#region Private Declarations

		/// <summary>
		/// Each read fills at most this many bytes, so a larger burst from the client reaches the
		/// terminal in several blocks.
		/// </summary>
		private const int RX_BUFF_LEN = 4096;
		private TcpListener tcpListener;
		public SslStream sslStream;
		private TcpClient tcpClient;
		private Stream tcpStream;
		private int port;
		private byte [] rxBuff = new byte [RX_BUFF_LEN];
		private AsyncCallback rxCallBack;
		private AsyncCallback connectCallBack;
		private string certFileName;
		private string certPassWord;
		public X509Certificate2 certificate;
		public bool authenticating;
		private TCPServerControlPanel controlPanel;

		#endregion
        #region Construction
        /// <summary>
        /// Construction with settings storage interface.
        /// </summary>
        /// <param name="storage">the settings storage interface.</param>
        public TCPServerConnection (ISaveAndRestore storage)
        {
            bool bad;
            // The port must be stored as a whole number from 0 to 65535. A missing or unreadable
            // value stops construction.
            port = storage.ReadInt ("TCPServer_Port", out bad);
            if (bad)
                throw new Exception ("Invalid or missing port.");
            if (port < 0 || port > 0xFFFF)
                throw new Exception ("Invalid port.");
                    certFileName = storage.ReadString ("TCP_Server_Certificate");
                    // A null or empty certificate name means plain TCP, and no password is read.
                    if (!string.IsNullOrEmpty (certFileName))
                    {
                        certPassWord = storage.ReadString ("TCP_Server_Password");
                        LoadCertificate ();
                    }
            FinishConstruction ();
        }

		public TCPServerConnection (ParameterList paramList)
		{
			// Obtain the port to which to listen.
			string param = paramList.GetParam ("port");
			// An empty "port" value is rejected here. A non-numeric one makes int.Parse throw.
			if (param == "")
				throw (new Exception ("You must specify the port with \"port=\"."));
			port = int.Parse (param);
			if (port < 0 || port > 0xFFFF)
				throw (new Exception ("Invalid port."));

			// Retrieve the certificate file, if applicable.
			certFileName = paramList.GetParam ("certificate");
			// Here an empty string, not null, means no certificate. So plain TCP comes from
			// omitting the parameter.
			if (certFileName != "")
			{
				// Retrieve the certificate password.
				certPassWord = paramList.GetParam ("password");

				// Read the certificate.
				LoadCertificate ();
			}
            FinishConstruction ();
        }

		public TCPServerConnection (int port, string serverCert, string certPass)
		{
			// Read the parameters.
			this.port = port;
			this.certFileName = serverCert;
			this.certPassWord = certPass;

			// Load the certificate, if applicable.
			if (serverCert != null)
				LoadCertificate ();
            // The control panel is built last so that it sees the loaded certificate and the final
            // port.
            FinishConstruction ();
		}

        private void FinishConstruction ()
        {
            controlPanel = new TCPServerControlPanel (this);
            controlPanel.UpdatePanel ();
        }        
            
        /// <summary>
        /// A bad file or password surfaces as a general Exception wrapping the
        /// CryptographicException. Other failures, such as a missing file, pass through unwrapped.
        /// </summary>
        public void LoadCertificate ()
		{
			// Read the certificate.
			try
			{
				certificate = new X509Certificate2 (certFileName, certPassWord);
				Logger.sysLog.LogInfo (string.Format ("Loaded certificate {0}\r\n{1}", certFileName, certificate.ToString ()));
			}
			catch (CryptographicException e)
			{
				throw (new Exception ("Failed to load the certificate.", e));
			}
		}

		/// <summary>
		/// The link uses SSL exactly when a certificate has been loaded.
		/// </summary>
		public bool SSL
		{
			get
			{
				return (certificate != null);
			}
		}
		#endregion

		#region TCP/IP Operation

		private void OnConnect (IAsyncResult result)
		{
			// Any failure in accepting the client or setting up its stream is swallowed. The
			// connection is then left without a client stream until it is closed or reopened.
			try
			{
				// Get the TCP client object.
				tcpClient = tcpListener.EndAcceptTcpClient (result);
				
				// Prepare to read incoming data.
				rxCallBack = new AsyncCallback (OnRXDataAvailable);
				
				// Stop listening for any other connections.
				tcpListener.Stop ();
				
				// Check if SSL is wanted.
				if (SSL)
				{
					// Create the SSL stream.
					sslStream = new SslStream (tcpClient.GetStream (), false);
				
					// Indicate that we're authenticating.
					authenticating = true;
					// Both displays are refreshed before the handshake starts so the user sees the
					// "Authenticating" state while it blocks.
					Program.mainForm.UpdateScreen ();
					controlPanel.UpdatePanel ();
				
					// Attempt to authenticate.
					try
					{
						// Start the SSL authentication.
						sslStream.AuthenticateAsServer (
							certificate,
							false,
							SslProtocols.Tls|SslProtocols.Tls11|SslProtocols.Tls12,
							true);
							
						// We're officially connected.
						tcpStream = sslStream;
					}
					catch
					{
						// Abandon the SSL stream.
						sslStream = null;
						
						// If we are still supposed to be connected (user hasn't invoked DriverClose),
						// go back to listening for another connection request.
						if (connected)
							BeginListening ();
					}
					finally
					{
						// We're no longer authenticating.
						authenticating = false;
					}
					// Done dealing with authentication.
					Program.mainForm.UpdateScreen ();
					// After a failed handshake, tcpStream is still null here. BeginRead then
					// throws and is caught by the outer catch.
					controlPanel.UpdatePanel ();
				}
				else	// Not SSL.

					// We're officially connected.
					tcpStream = tcpClient.GetStream ();
				
				// Begin the TCP/IP receive operations.
				tcpStream.BeginRead (rxBuff, 0, RX_BUFF_LEN, rxCallBack, null);
				
				// Log the success.
				Logger.sysLog.LogInfo (string.Format ("Connected to {0}", tcpClient.Client.RemoteEndPoint.ToString ()));
				
				// Good time to update the screen.
				Program.mainForm.UpdateScreen ();
				controlPanel.UpdatePanel ();
			}
			catch
			{
				// Fall out.       
			}
		}
		/// <summary>
		/// This runs on a pool thread for each completed read and schedules the next read itself. A
		/// zero-length read means the client closed, and it is handled like an error.
		/// </summary>
		private void OnRXDataAvailable (IAsyncResult result)
		{
			try
			{
				// Find out how many bytes we got.
				int len = tcpStream.EndRead (result);
				// A zero byte count means the peer shut the connection. Throwing here sends it
				// down the re-listen path.
				if (len == 0)
					throw (new Exception());
				
				// Pass the block of data to base class.
				OnDataReceivedFromDriver (rxBuff, len);
				
				// Prepare to receive next block.
				tcpStream.BeginRead (rxBuff, 0, RX_BUFF_LEN, rxCallBack, null);
			}
			catch
			{
				// Check if we're still supposed to be connected.
				if (connected)
				{
					// Re-open the server for future connections.
					BeginListening ();
				}

				// Indicate that we're done.
				Program.mainForm.UpdateScreen ();
			}
		}
		/// <summary>
		/// This must close any previous client and listener first. Otherwise the new listener could
		/// fail to bind the port, or an old stream would stay open.
		/// </summary>
		private void BeginListening ()
		{
			// Make sure there aren't any server sockets still running.
			DriverClose ();
			
			// Listen on the dedicated port.
			tcpListener = new TcpListener (IPAddress.Any, port);
			
			// Prepare a callback function.
			connectCallBack = new AsyncCallback (OnConnect);
			
			// Start the TCP/IP server.
			tcpListener.Start ();
			
			// Wait asynchronously for connections.
			tcpListener.BeginAcceptTcpClient (connectCallBack, null);
		}
		public override void DriverOpen ()
		{
			// Open the server connection.
			BeginListening ();
			
			// Log it.
			Logger.sysLog.LogInfo (string.Format ("Opened {0}", ToString ()));
		}
		/// <summary>
		/// The streams are closed before the client and the listener, and each field is set to
		/// null, so a repeated call is harmless.
		/// </summary>
		public override void DriverClose ()
		{
			// Close the client socket.
			if (tcpStream != null)
			{
				tcpStream.Close ();
				tcpStream = null;
			}
			
			// Close the SSL stream.
			if (sslStream != null)
			{
				sslStream.Close ();
				sslStream = null;
			}
			
			// Close the TCP/IP client.
			if (tcpClient != null)
			{
				tcpClient.Close ();
				tcpClient = null;
			}
			
			// Close the TCP/IP server.
			if (tcpListener != null)
			{
				tcpListener.Stop ();
				tcpListener = null;
			}
			controlPanel.UpdatePanel ();			
			// Log the closing.
			Logger.sysLog.LogInfo ("Closed TCP/IP server connection.");
		}
		public override string ToString ()
		{
			// The status is chosen in order: closed, then authenticating, then waiting for a
			// client, then connected.
			if (tcpListener == null)
				return string.Format ("TCP {0} Server on port {1}, closed", SSL?"SSL":"", port);
			else if (authenticating)
				return string.Format ("Authenticating SSL on port {0}...", port);
			else if (tcpStream == null)
				return string.Format ("Awaiting {0} connection on port {1}...", (SSL?"SSL":""), port);
			else
				return string.Format ("Connected to {0} on local port {1}{2}", 
					tcpClient.Client.RemoteEndPoint.ToString (),
					port,
					SSL?" (SSL)":"");
		}
		/// <summary>
		/// Data typed while no client is connected is silently dropped.
		/// </summary>
		protected override void DriverWrite (byte [] data, int offset, int length)
		{
			if (tcpStream != null)
				tcpStream.Write (data, offset, length);
		}
		public override void SaveSettingsToStorage (ISaveAndRestore storage)
		{
			// These keys must match the ones read by the storage constructor.
			storage.SetKeyValue ("TCPServer_Port", port);
			storage.SetKeyValue ("TCP_Server_Certificate", certFileName);
			storage.SetKeyValue ("TCP_Server_Password", certPassWord);
		}
		#endregion
		#region Published Properties

		public override string DriverID
		{
			get
			{
				return StaticDriverID;
			}
		}
		public static string StaticDriverID
		{
			get
			{
				return "TCP_SERVER";
			}
		}
        public override UserControl ControlPanel
        {
            get
            {
                return controlPanel;
            }
        }

		#endregion
	}
}
