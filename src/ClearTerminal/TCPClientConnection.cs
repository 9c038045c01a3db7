/*
 * Opens a TCP client connection to a host and port, optionally wrapped in SSL, and passes received
 * bytes to the base connection. Each of the three constructors gathers the address, port and SSL
 * settings from storage, a parameter list or arguments, then calls FinishConstruction. DriverOpen
 * connects and then either starts an asynchronous SSL handshake, which finishes in
 * OnAuthCompleteCallback, or uses the plain network stream. Both paths call
 * AuthenticationFinished, which starts a read loop that re-arms itself in OnRXDataAvailable.
 * DriverClose disposes the streams and nulls tcpClient, and a pending handshake callback checks
 * for that null.
 */
using System;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Net.Security;
using System.IO;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;

namespace ClearTerminal
{
    public class TCPClientConnection : BaseConnection
    {
        /// <summary>
        /// Size of the single receive buffer; each read delivers at most this many bytes.
        /// </summary>
        private const int RX_BUFF_LEN = 4096;

        /// <summary>
        /// Reused for every read, so its contents are only valid until the next BeginRead.
        /// </summary>
        private byte[] rxBuff = new byte[RX_BUFF_LEN];
        private TcpClient tcpClient;
        public SslStream sslStream;
        /// <summary>
        /// The stream that is actually read and written: the raw network stream, or sslStream once
        /// the handshake has succeeded. It is null before that and after close.
        /// </summary>
        private Stream tcpStream;
        private string address;
        private int port;
        private AsyncCallback rxCallBack;
        /// <summary>
        /// True while the SSL handshake is pending; ToString and the control panel report it.
        /// </summary>
        public bool authenticating;
        public bool SSL;
        private bool validateServerCert;
        private string serverCertName;

        /// <summary>
        /// A missing SSL setting means off and a missing validation setting means on. A missing
        /// address or a bad port throws, and the port must be from 0 to 65535.
        /// </summary>
        public TCPClientConnection(ISaveAndRestore storage)
            : base()
        {
            address = storage.ReadString("TCPClient_Address");
            if (address == null) throw new Exception("Missing server address.");

            bool bad;
            port = storage.ReadInt("TCPClient_Port", out bad);
            if (bad) throw new Exception("Invalid or missing port.");
            if (port < 0 || port > 65535) throw new Exception("Invalid port.");

            int tmp = storage.ReadInt("TCPClient_SSL", out bad);
            if (bad) SSL = false;
            else SSL = (tmp != 0);

            tmp = storage.ReadInt("TCPClient_SSL_ValidateServer", out bad);
            if (bad) validateServerCert = true;
            else validateServerCert = (tmp != 0);

            // This key is spelled the same way in SaveSettingsToStorage; changing one without the
            // other loses the saved server name.
            serverCertName = storage.ReadString("TCPCLlient_SSL_ServerName");
            if (serverCertName == null) serverCertName = "";

            FinishConstruction();
        }
        /// <summary>
        /// An empty host or port value throws, and a non-numeric port makes int.Parse throw a
        /// FormatException.
        /// </summary>
        public TCPClientConnection(ParameterList paramList)
            : base()
        {
            address = paramList.GetParam("host");
            if (address == "")
            {
                throw new Exception("You must specify the host name with \"host=\".");
            }
            string portStr = paramList.GetParam("port");
            if (portStr == "")
            {
                throw new Exception("You must specify the port with \"port=\".");
            }
            this.port = int.Parse(portStr);
            if (port < 0 || port > 65535)
            {
                throw new Exception("Invalid port.");
            }

            this.SSL = paramList.GetBoolParam("SSL");
            this.validateServerCert = paramList.GetBoolParam("ValidateServer");
            this.serverCertName = paramList.GetParam("ServerName");

            FinishConstruction();
        }
        public TCPClientConnection(string address, int port, bool useSsl, string sCertName, bool valCert)
            : base()
        {
            this.address = address;
            this.port = port;

            SSL = useSsl;
            validateServerCert = valCert;
            serverCertName = sCertName;

            FinishConstruction();
        }
        /// <summary>
        /// Defaulting an empty certificate name to the address makes the handshake check the
        /// certificate against the host name. The control panel is created last so that it sees the
        /// final settings.
        /// </summary>
        private void FinishConstruction()
        {
            if (serverCertName == null || serverCertName == "")
                serverCertName = address;

            controlPanel = new TCPClientControlPanel(this);
            controlPanel.UpdatePanel();
        }
        /// <summary>
        /// Runs for each completed read. A count of 0 means the remote end closed the stream; it is
        /// thrown so that, like any other read failure, it is reported through OnReadError and the
        /// loop stops.
        /// </summary>
        private void OnRXDataAvailable(IAsyncResult result)
        {
            // Ends the loop once the connected flag is cleared, so a read that completes after
            // close is ignored.
            if (!connected) return;
            try
            {
                int count = tcpStream.EndRead(result);
                if (count == 0) throw new Exception();
                this.OnDataReceivedFromDriver(rxBuff, count);
                // Re-armed only after the data has been handed on, because the next read
                // overwrites rxBuff.
                tcpStream.BeginRead(rxBuff, 0, RX_BUFF_LEN, rxCallBack, null);
            }
            catch (Exception)
            {
                this.OnReadError(new Exception("The connection has been closed by the remote server."));
            }
        }
        public delegate bool ValidateCertificateDelegate(X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors);
        public ValidateCertificateDelegate ValidateCertificate;
        public SslPolicyErrors lastSslError;
        private string sslRemoteName;
        /// <summary>
        /// Called by SslStream during the handshake. It stores the errors and subject for
        /// SslWarningString and logs any error. With validation off every certificate is accepted;
        /// otherwise ValidateCertificate decides when it is set, and without it only a certificate
        /// with no errors passes.
        /// </summary>
        public bool OnValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            lastSslError = sslPolicyErrors;
            sslRemoteName = certificate.Subject;

            if (sslPolicyErrors != SslPolicyErrors.None)
            {
                Logger.sysLog.LogWarning(String.Format("Certificate error: {0}", sslPolicyErrors));
            }
            if (!validateServerCert) return true;
            if (ValidateCertificate != null)
            {
                return ValidateCertificate(certificate, chain, sslPolicyErrors);
            }
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Starts the receive loop; it runs once the plain stream is ready or after a successful
        /// handshake.
        /// </summary>
        void AuthenticationFinished()
        {
            rxCallBack = new AsyncCallback(OnRXDataAvailable);
            tcpStream.BeginRead(rxBuff, 0, RX_BUFF_LEN, rxCallBack, null);
            Logger.sysLog.LogInfo(String.Format("Opened {0}", this.ToString()));
        }

        /// <summary>
        /// Returns early if DriverClose has already nulled tcpClient, and sends a failed handshake
        /// to OnReadError. The finally block clears authenticating and refreshes the screen and
        /// panel on success and failure alike.
        /// </summary>
        private void OnAuthCompleteCallback(IAsyncResult result)
        {
            try
            {
                if (tcpClient == null)
                {
                    // The connection must have been closed before we could finish.
                    return;
                }
                sslStream.EndAuthenticateAsClient(result);
                // Reads and writes go through sslStream only from here on; until then tcpStream is
                // null and DriverWrite drops data.
                tcpStream = sslStream;
                AuthenticationFinished();
            }
            catch (Exception ex)
            {
                OnReadError(ex);
            }
            finally
            {
                authenticating = false;
                Program.mainForm.UpdateScreen();
                controlPanel.UpdatePanel();
            }
        }
        public override void DriverOpen()
        {
            // This TcpClient constructor connects synchronously and throws if the host cannot be
            // reached, so DriverOpen fails before any stream exists.
            tcpClient = new System.Net.Sockets.TcpClient(address, port);
            if (SSL)
            {
                // Passing false means the SslStream closes the network stream when it is disposed;
                // certificate checks go through OnValidateServerCertificate.
                sslStream = new SslStream(tcpClient.GetStream(), false, OnValidateServerCertificate, null);
                // Set and shown before the handshake begins so that the UI reports the pending
                // state.
                authenticating = true;
                Program.mainForm.UpdateScreen();
                controlPanel.UpdatePanel();

                sslStream.BeginAuthenticateAsClient(serverCertName, new AsyncCallback(OnAuthCompleteCallback), null);
            }
            else
            {
                tcpStream = tcpClient.GetStream();
                AuthenticationFinished();
            }
        }
        /// <summary>
        /// tcpStream may be the same object as sslStream. Each is disposed only if it is set and
        /// then nulled, so a repeated close leaves them alone.
        /// </summary>
        public override void DriverClose()
        {
            if (sslStream != null)
            {
                sslStream.Dispose();
                sslStream = null;
            }
            if (tcpStream != null)
            {
                tcpStream.Dispose();
                tcpStream = null;
            }
            if (tcpClient != null)
            {
                tcpClient.Close();
                tcpClient = null;
            }
            controlPanel.UpdatePanel();
            Logger.sysLog.LogInfo("Closed TCP/IP client connection.");
        }
        public override string ToString()
        {
            if (authenticating) return string.Format("Authenticating SSL to {0}: {1}", address, port);
            return string.Format("{0}{1}: {2} ({3})", (SSL) ? "(SSL) " : "", address, port, (tcpClient == null) ? "not connected" : "connected");
        }
        protected override void DriverWrite(byte[] data, int offset, int length)
        {
            // Writes are dropped while no stream is ready, for example during the SSL handshake or
            // after close.
            if (tcpStream != null) tcpStream.Write(data, offset, length);
        }
        public override void SaveSettingsToStorage(ISaveAndRestore storage)
        {
            storage.SetKeyValue("TCPClient_Address", address);
            storage.SetKeyValue("TCPClient_Port", port);
            storage.SetKeyValue("TCPClient_SSL", SSL ? 1 : 0);
            storage.SetKeyValue("TCPCLlient_SSL_ServerName", serverCertName);
            storage.SetKeyValue("TCPClient_SSL_ValidateServer", validateServerCert ? 1 : 0);
        }
        public override string DriverID { get { return StaticDriverID; } }
        TCPClientControlPanel controlPanel;
        public static string StaticDriverID { get { return "TCP_CLIENT"; } }
        public override UserControl ControlPanel
        {
            get { return controlPanel; }
        }
        /// <summary>
        /// Describes the last certificate check, adding one sentence for each error flag that is
        /// set.
        /// </summary>
        public string SslWarningString()
        {
            String str = "";

            if (lastSslError == SslPolicyErrors.None)
            {
                return "The certificate is validated.";
            }
            if ((lastSslError & SslPolicyErrors.RemoteCertificateChainErrors) != 0)
            {
                str += " Error with the certificate chain.";
            }
            if ((lastSslError & SslPolicyErrors.RemoteCertificateNameMismatch) != 0)
            {
                // The first three characters of the recorded subject are dropped before it is
                // shown.
                str += String.Format(" The server name \"{0}\" does not match the certificate name \"{1}\".", address,
                    sslRemoteName.Remove(0,3));
            }
            if ((lastSslError & SslPolicyErrors.RemoteCertificateNotAvailable) != 0)
            {
                str += " The remote certificate was not available.";
            }
            return str;
        }
    }
}
