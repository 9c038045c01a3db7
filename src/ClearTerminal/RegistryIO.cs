using System;
using Microsoft.Win32;

namespace ClearTerminal
    {
    /// <summary>
    /// This class defines the Registry based persistent storage interface.
    /// </summary>
    internal class RegistryIO : ISaveAndRestore
        {
        #region Registry KeyNames

        /// <summary>
        /// The name of the REG_SZ value that contains the 'current' CCX slogan.
        /// </summary>
        public const string REG_CCX_SLOGAN = "CCXSlogan";

        /// <summary>
        /// The name of the REG_SZ value that contains the version of the current
        /// available software version as of the last time the Internet was checked for
        /// a new software version.
        /// </summary>
        public const string REG_LATEST_VERSION = "LatestVersion";

        /// <summary>
        /// The name of the REG_SZ value containing the last version string we reminded user about
        /// </summary>
        public const string REG_LAST_REMINDED_VERSION = "LastRemindedVersion";

        /// <summary>
        /// The name of the REG_SZ value containing the last update reminded date
        /// </summary>
        public const string REG_NEXT_REMINDER = "LastRemindedDate";

        /// <summary>
        /// The name of the REG_SZ value containing the first startup flag
        /// </summary>
        public const string REG_FIRST_STARTUP = "FirstStartup";

        /// <summary>
        /// The name of the REG_SZ value containing redirected ClearTerminal URL
        /// </summary>
        public const string REG_CLEARTERMINAL_URL = "ClearTerminalURL";
        #endregion

        /// <summary>
        /// Constructs the storage object with the specified company and product name,
        /// which is used to determine the appropriate registry entries.
        /// <code>CompanyName\\ProductName</code> in Hkey_CurrentUser/Software.
        /// </summary>
        /// <param name="companyName">The name of the "company" for registry purposes</param>
        /// <param name="productName">The name of the "product" for registry purposes, i.e. "ClearTerminal"</param>
        public RegistryIO (string companyName, string productName)
            {
            // The registry path is not built here. ProductKey opens or creates
            // HKCU\Software\company\product on every access.
            this.CompanyRoot = companyName;
            this.ProductRoot = productName;
            }

        public override string ToString()
            {
            return String.Format ("System Registry: HKEY_CURRENT_USER/Software/{0}/{1}",
                CompanyRoot, ProductRoot);
            }

        /// <summary>
        /// Lock object. Prevents simultaneous reads/writes.
        /// </summary>
        private Object lockObject = new Object();

        /// <summary>
        /// The HKCU\\Software\\company part of the Registry.
        /// </summary>
        protected String CompanyRoot;

        /// <summary>
        /// The HKCU\\Software\\company\\product part of the Registry.
        /// </summary>
        protected String ProductRoot;

        /// <summary>
        /// Reads an integer from the HKCU\\Software\\CompanyName\\ProductName registry key. 
        /// </summary>
        /// <param name="keyName">The name of the key to read</param>
        /// <param name="error">A reference to a boolean variable which will be set true if an error occurred or the value did not exist.</param>
        /// <returns>An integer value read from the registry, or zero if there was an error</returns>
        public int ReadInt (string keyName, out bool error)
            {
            // A missing value and a value that is not an int both return 0 with error set. Callers
            // need the flag to tell a stored 0 from a failure.
            error = false;
            
            object value = GetKeyValue (keyName);
            if (value == null)
                {
                error = true;
                return 0;
                }

            try
                { return (int) value; }
            catch
                {
                error = true;
                return 0;
                }
            }

        /// <summary>
        /// Reads a string from the HKCU\\Software\\CompanyName\\ProductName registry key. 
        /// </summary>
        /// <param name="keyName">The name of the key to read</param>
        /// <returns>A string value read from the registry, or null if there was an error</returns>
        public string ReadString (string keyName)
            {
            object value = GetKeyValue (keyName);
            if (value == null)
                return null;

            // Any value kind is turned into text. Only a missing value or a failed key lookup
            // gives null.
            return value.ToString ();
            }
        
        /// <summary>
        /// Sets the key with the specified name to the specified value. This just converts
        /// the value to an object and sends it to SetKeyValue().
        /// </summary>
        /// <param name="keyName">The string that represents the name of the key to be set. If it does not exist, it will be created.</param>
        /// <param name="value">An object describing the new value of the key.</param>
        /// <returns>True if the value was updated, false if an error occurred or the value was unchanged.</returns>
        public bool SetKeyValue (string keyName, object value)
            {
            try
                {
                // Enter is called inside the try, and Exit runs in finally. Every registry access
                // is done under this one lock.
                System.Threading.Monitor.Enter(lockObject);
                // The key is opened on each call and disposed at once, so no registry handle stays
                // open between calls.
                using (RegistryKey key = ProductKey ())
                    {
                    if (key == null)
                        return false;

                    // Registry.SetValue infers the value kind from the object's type. An int is
                    // stored as REG_DWORD and a string as REG_SZ.
                    key.SetValue (keyName, value);
                    }

                return true;
                }
            catch (Exception ex)
                {
                Logger.sysLog.LogError(String.Format("Error setting the key value '{0}' to {1}: {2}", keyName, value == null ? "null" : value.ToString(), ex.ToString()));
                return false;
                }
            finally
                { System.Threading.Monitor.Exit(lockObject); }
            }
        
        /// <summary>
        /// Determine if the specified key exists. Note that if its value is null it is still considered to exist.
        /// </summary>
        /// <param name="keyName">The name of the key whose existence will be checked.</param>
        /// <returns>True if key exists, False otherwise.</returns>
        public bool KeyExists (string keyName)
            {
            try
                {
                System.Threading.Monitor.Enter(lockObject);
                using (RegistryKey key = ProductKey ())
                    {
                    if (key == null)
                        return false;
                   
                    // GetValueKind throws when the value name is not present. That exception is
                    // what turns into the false result below. Mono answers Unknown instead.
                    return key.GetValueKind (keyName) != RegistryValueKind.Unknown;
                    }
                }
            catch
                { return false; }
            finally
                { System.Threading.Monitor.Exit(lockObject); }
            }

        /// <summary>
        /// Gets the current value of the key with the specified name.
        /// </summary>
        /// <param name="keyName">The string that represents the name of the key to be retrieved</param>
        /// <returns>An object representing the key value</returns>
        public object GetKeyValue(string keyName)
            {
            try
                {
                System.Threading.Monitor.Enter(lockObject);
                using (RegistryKey key = ProductKey ())
                    {
                    if (key == null)
                        return null;

                    return key.GetValue (keyName);
                    }
                }
            catch (Exception ex)
                {
                Logger.sysLog.LogError(String.Format("Error getting the key value '{0}': {1}", keyName, ex.ToString()));
                return null;
                }
            finally
                { System.Threading.Monitor.Exit(lockObject); }
            }

        // Helper method for getting the product subkey.
        // Creates the registry subkey if needed.
        protected RegistryKey ProductKey()
            {
            RegistryKey softwareKey;

            try
                {
                // CreateSubKey opens an existing key or creates it. Read methods can therefore
                // create empty company and product keys as a side effect.
                softwareKey = Registry.CurrentUser.CreateSubKey ("Software");
                if (softwareKey == null)
                    return null;

                RegistryKey companyKey = softwareKey.CreateSubKey (CompanyRoot);
                // Each parent key is closed as soon as its child is opened. Only the product key
                // is returned, and the caller must dispose it.
                softwareKey.Close();
                if (companyKey == null) return null;

                RegistryKey productKey = companyKey.CreateSubKey (ProductRoot);
                companyKey.Close();
                return productKey;
                }
            catch (Exception ex)
                {
                Logger.sysLog.LogError("Error getting the ClearTerminal registry key: " + ex.ToString());
                return null;
                }
            }

        /// <summary>
        /// Associates ClearTerminal with *.cts files.
        /// </summary>
        /// <param name="ClearTerminalPath">Path to this executable to be associated with.</param>
        /// <exception cref="Exception">Exception thrown to indicate problems associating with the registry.</exception>
        public static void AssociateClearTerminal (string ClearTerminalPath)
            {
            // This method makes a new .cts file association in the registry under
            // the user, allowing the operating system to use a registered exectuable
            // (in this case ClearTerminal) to be launched.

            // The path parameter to this method must be the path to the
            // actual currently-being-run executable, because it is going to 
            // launch it when a cts file is chosen.
            
            RegistryKey classKey = Registry.CurrentUser.CreateSubKey ("Software\\Classes\\.cts");

            // Everything is written under HKCU\Software\Classes, so no administrator rights are
            // needed. The association applies only to the current user.
            if (classKey == null)
                throw new Exception ("Unable to open the HKCU\\Software\\Classes\\.cts");

            // This causes .cts files to use the ClearTerminal_settings_file file type
            classKey.SetValue (null, "ClearTerminal_settings_file");
            classKey.Close ();
            
            // This defines the ClearTerminal_settings_file type.
            classKey = Registry.CurrentUser.CreateSubKey ("Software\\Classes\\ClearTerminal_settings_file");
            if (classKey == null)
                throw new Exception ("Unable to open the HKCU\\Software\\Classes\\ClearTerminal_settings_file");

            // The name of the file type...
            classKey.SetValue (null, "ClearTerminal settings");

            // The icon to use for this file type...
            RegistryKey iconKey = classKey.CreateSubKey ("DefaultIcon");
            if (iconKey == null)
                { classKey.Close (); throw new Exception ("Unable to create DefaultIcon subKey"); }

            // The executable itself supplies the icon.
            iconKey.SetValue (null, ClearTerminalPath);
            iconKey.Close ();
            
            // The open command...
            RegistryKey shellKey = classKey.CreateSubKey ("shell");
            if (shellKey == null)
                { classKey.Close (); throw new Exception ("Unable to create shell subKey"); }

            RegistryKey commandKey = shellKey.CreateSubKey ("open\\command");
            if (commandKey == null)
                { shellKey.Close (); classKey.Close (); throw new Exception ("Unable to create the 'open' key."); }
             
            // The command to open the file must be the ClearTerminal
            // executable path, followed by a "%1", which will signal to
            // ClearTerminal which file it should open.
            commandKey.SetValue (null, "\"" + ClearTerminalPath + "\" \"%1\"");

            commandKey.Close ();
            shellKey.Close ();
            classKey.Close ();
            }
        }
    }
