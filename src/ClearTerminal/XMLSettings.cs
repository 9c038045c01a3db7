using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace ClearTerminal
{
    /// <summary>
    /// Settings storage kept in an XML file (a .cts settings file). Each value is a
    /// <c>&lt;Setting Name="..." Value="..."/&gt;</c> element under the root element, stored as text.
    /// </summary>
    internal class XMLSettings : ISaveAndRestore
    {
        private const string ROOT_ELEMENT = "ClearTerminalSettings";
        private const string SETTING_ELEMENT = "Setting";
        private const string NAME_ATTRIBUTE = "Name";
        private const string VALUE_ATTRIBUTE = "Value";

        private readonly string fileName;
        private readonly object lockObject = new object();
        private XmlDocument document;
        // Setting elements by key name, so lookups don't walk the document.
        private Dictionary<string, XmlElement> settings;

        /// <summary>
        /// Creates an empty settings store for the specified file. Nothing is read or written
        /// until Load() or Save() is called.
        /// </summary>
        /// <param name="filename">path of the settings file</param>
        public XMLSettings(string filename)
        {
            fileName = filename;
            InitializeNew();
        }

        public override string ToString()
        {
            return "XML settings file: " + fileName;
        }

        /// <summary>
        /// Starts a new, empty settings document (only the root element).
        /// </summary>
        public void InitializeNew()
        {
            lock (lockObject)
            {
                document = new XmlDocument();
                document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", null));
                document.AppendChild(document.CreateElement(ROOT_ELEMENT));
                settings = new Dictionary<string, XmlElement>();
            }
        }

        /// <summary>
        /// Reads the settings file. Throws if the file can't be read, is not XML or is not a
        /// ClearTerminal settings file; the current settings are then left unchanged.
        /// </summary>
        public void Load()
        {
            XmlDocument newDocument = new XmlDocument();
            // CheckCharacters is off so control characters saved as character references load back.
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.CheckCharacters = false;
            string notSettings = String.Format("'{0}' is not a ClearTerminal settings file.", fileName);
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (XmlReader reader = XmlReader.Create(stream, readerSettings))
            {
                try
                {
                    newDocument.Load(reader);
                }
                catch (XmlException ex)
                {
                    throw new InvalidDataException(notSettings + " " + ex.Message, ex);
                }
            }

            XmlElement root = newDocument.DocumentElement;
            if (root == null || root.Name != ROOT_ELEMENT)
            {
                throw new InvalidDataException(notSettings);
            }

            Dictionary<string, XmlElement> newSettings = new Dictionary<string, XmlElement>();
            foreach (XmlNode node in root.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element != null && element.Name == SETTING_ELEMENT && element.HasAttribute(NAME_ATTRIBUTE)
                    && element.HasAttribute(VALUE_ATTRIBUTE))
                {
                    // A repeated name: the last one wins.
                    newSettings[element.GetAttribute(NAME_ATTRIBUTE)] = element;
                }
            }

            lock (lockObject)
            {
                document = newDocument;
                settings = newSettings;
            }
        }

        /// <summary>
        /// Writes the settings to the file, replacing it.
        /// </summary>
        public void Save()
        {
            XmlWriterSettings writerSettings = new XmlWriterSettings();
            writerSettings.Indent = true;
            // Control characters (possible in command history) are written as character references.
            writerSettings.CheckCharacters = false;
            lock (lockObject)
            {
                using (XmlWriter writer = XmlWriter.Create(fileName, writerSettings))
                {
                    document.Save(writer);
                }
            }
        }

        /// <summary>
        /// Read integer value
        /// </summary>
        /// <param name="keyName">name of key</param>
        /// <param name="error">set true if the value does not exist or is not an integer</param>
        /// <returns>the value, or zero on error</returns>
        public int ReadInt(string keyName, out bool error)
        {
            int value = 0;
            string text = ReadString(keyName);
            error = (text == null || !int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value));
            return value;
        }

        /// <summary>
        /// Read string value
        /// </summary>
        /// <param name="keyName">key name</param>
        /// <returns>the value, or null if it does not exist</returns>
        public string ReadString(string keyName)
        {
            lock (lockObject)
            {
                XmlElement element;
                if (keyName == null || !settings.TryGetValue(keyName, out element))
                {
                    return null;
                }
                return element.GetAttribute(VALUE_ATTRIBUTE);
            }
        }

        /// <summary>
        /// Set key value. The value is stored as its text (invariant culture). A null value is not
        /// stored: any existing value of the key is removed and false is returned.
        /// </summary>
        /// <param name="keyName">name of key to set</param>
        /// <param name="value">value to set key</param>
        /// <returns>true if key set</returns>
        public bool SetKeyValue(string keyName, object value)
        {
            if (keyName == null)
            {
                return false;
            }
            lock (lockObject)
            {
                XmlElement element;
                bool exists = settings.TryGetValue(keyName, out element);
                if (value == null)
                {
                    if (exists)
                    {
                        element.ParentNode.RemoveChild(element);
                        settings.Remove(keyName);
                    }
                    return false;
                }

                if (!exists)
                {
                    element = document.CreateElement(SETTING_ELEMENT);
                    element.SetAttribute(NAME_ATTRIBUTE, keyName);
                    document.DocumentElement.AppendChild(element);
                    settings[keyName] = element;
                }
                element.SetAttribute(VALUE_ATTRIBUTE, Convert.ToString(value, CultureInfo.InvariantCulture));
                return true;
            }
        }

        /// <summary>
        /// Does a key exist
        /// </summary>
        /// <param name="keyName">name of key to check</param>
        /// <returns>true if key exists</returns>
        public bool KeyExists(string keyName)
        {
            lock (lockObject)
            {
                return keyName != null && settings.ContainsKey(keyName);
            }
        }
    }
}
