using System.Windows.Forms;
using System.Threading;

namespace ClearTerminal.Plugin
{
    /// <summary>
    /// Facade handed to one plugin at Initialize. Everything it exposes goes through
    /// Program.mainForm.
    /// </summary>
    public class PluginLibrary
    {
        public delegate void DataReceivedHandler(byte[] data);
        
        private IPlugin myPlugin;
        
        /// <summary>
        /// Backing delegate for OnDataReceived. The synchronized add and remove accessors lock on
        /// this instance, so concurrent subscriptions do not lose handlers.
        /// </summary>
        private DataReceivedHandler dataReceived;
        public event DataReceivedHandler OnDataReceived
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                dataReceived += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                dataReceived -= value;
            }
        }

        public Logger log;
        public ErrorUtils err;

        public PluginLibrary(IPlugin plugin)
        {
            myPlugin = plugin;
        }

        public bool Connected
        {
            get { return Program.mainForm.Connected; }
        }

        /// <summary>
        /// Destroys the PluginLibrary instance and notifies the main application to unload the plugin.
        /// </summary>
        public void Terminate()
        {
            // Calls the plugin's Uninitialize and removes it from the manager. Calling it a second
            // time throws, because the plugin is no longer listed.
            PluginManager.UnloadPlugin(myPlugin);
        }

        /// <summary>
        /// Returns the main form which holds the user interface.
        /// </summary>
        public Form ParentForm
        {
            get { return Program.mainForm; }
        }

        /// <summary>
        /// Sends the given data to the terminal. The function blocks until the data
        /// has been actually sent or the operation was aborted.
        /// </summary>
        /// <param name="data">The buffer containing the data to send</param>
        /// <param name="abort">A waitable mutex that will make the function abort when it gets signaled.</param>
        /// <returns>True when the data was succesfully sent, false on error.</returns>
        public bool SendDataSync(byte[] data, WaitHandle abort)
        {
            // When not connected, nothing is written and false is returned.
            if (Program.mainForm.Connected)
                return Program.mainForm.Connection.WriteDataSync(data, abort);
            return false;
        }

        /// <summary>
        /// Sends the given data to the terminal. This function returns immediately.
        /// </summary>
        /// <param name="data">The buffer containing the data to send</param>
        /// <returns></returns>
        public bool SendDataAsync(byte[] data)
        {
            // Same connection check as SendDataSync, without waiting for the write.
            if (Program.mainForm.Connected)
                return Program.mainForm.Connection.WriteDataAsync(data);
            return false;
        }

        /// <summary>
        /// Sends the given ASCII string to the terminal. The function blocks until the data
        /// has been actually sent or the operation was aborted.
        /// </summary>
        /// <param name="data">The ASCII data to send.</param>
        /// <param name="abort">A waitable mutex that will make the function abort when it gets signaled.</param>
        /// <returns>True when the data was succesfully sent, false on error.</returns>
        public bool SendAsciiSync(string data, WaitHandle abort)
        {
            // Encoding.ASCII replaces characters above 0x7F with '?'.
            return SendDataSync(System.Text.Encoding.ASCII.GetBytes(data), abort);
        }

        /// <summary>
        /// Sends the given ASCII string to the terminal. This function returns immediately.
        /// </summary>
        /// <param name="data">The ASCII data to send.</param>
        /// <returns></returns>
        public bool SendAsciiAsync(string data)
        {
            return SendDataAsync(System.Text.Encoding.ASCII.GetBytes(data));
        }

        public TerminalControl Screen
        {
            get { return Program.mainForm.Terminal; }
        }

        /// <summary>
        /// Dispatch incoming data to the plugin
        /// </summary>
        /// <param name="data">Incoming data</param>
        internal void InvokeOnDataReceived(byte[] data)
        {
            // With no subscribers, the data is dropped.
            DataReceivedHandler handler = dataReceived;
            if (handler != null)
                handler(data);
        }
    }
}
