namespace ClearTerminal
{
    /// <summary>
    /// Contract for persisting settings as named values. ReadInt reports a missing key through its
    /// error flag rather than an exception, so callers must check that flag before trusting the
    /// returned integer. SetKeyValue accepts any object, and its result shows whether the write
    /// took effect.
    /// </summary>
    public interface ISaveAndRestore
    {
        /// <summary>
        /// Read integer value
        /// </summary>
        /// <param name="keyName">name of key</param>
        /// <param name="error">returns true if value does not exist</param>
        /// <returns>integer</returns>
        int ReadInt(string keyName, out bool error);
        /// <summary>
        /// Read string value
        /// </summary>
        /// <param name="keyName">key name</param>
        /// <returns>string value</returns>
        string ReadString(string keyName);

        /// <summary>
        /// Set key value
        /// </summary>
        /// <param name="keyName">name of key to set</param>
        /// <param name="value">value to set key</param>
        /// <returns>true if key set</returns>
        bool SetKeyValue(string keyName, object value);

        /// <summary>
        /// Does a key exist
        /// </summary>
        /// <param name="keyName">name of key to check</param>
        /// <returns>true if key exists</returns>
        bool KeyExists(string keyName);
    }
}
