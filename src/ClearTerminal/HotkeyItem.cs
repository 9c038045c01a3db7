/*
 * Represents one hotkey: an optional function key, an optional display name and the data string it
 * sends. New items default to a lone carriage return. When the trimmed data starts with a
 * registered command string, the text after the first colon is parsed into a ParameterList and
 * handed to that command's delegate. Several properties format the item for display and strip
 * trailing CR/LF.
 */
using System.Collections.Generic;

namespace ClearTerminal
{
    public class HotKeyItem
    {
        /// <summary>
        /// Each value equals its function-key number, which HotKeyString relies on: F10 = 0x0A = 10
        /// gives "F10".
        /// </summary>
        public enum HotKey : int
        {
            NONE    = 0x00, 
            F1      = 0x01, 
            F2      = 0x02, 
            F3      = 0x03, 
            F4      = 0x04, 
            F5      = 0x05,
            F6      = 0x06, 
            F7      = 0x07, 
            F8      = 0x08, 
            F9      = 0x09, 
            F10     = 0x0A, 
            F11     = 0x0B, 
            F12     = 0x0C
        }
        public HotKey key;
        public string name;
        public string data;

        public HotKeyItem()
        {
            key = HotKey.NONE;
            name = "";
            data = "\r";
        }

        public HotKeyItem(HotKey key, string name, string data)
        {
            this.key = key;
            this.name = name;
            this.data = data;
        }

        public bool IsCommand()
        {
            for (int i = 0; i < HotKeyCollection.cmdList.Count; i++)
            {
                // The first registered command whose string prefixes the trimmed data wins.
                // ExecuteCommand repeats the same test, so the two agree on which command matches.
                if (data.Trim().StartsWith(HotKeyCollection.cmdList[i].cmdStr))
                {
                    return true;
                }
            }
            return false;
        }

        public void ExecuteCommand()
        {
            for (int i = 0; i < HotKeyCollection.cmdList.Count; i++)
            {
                if (data.Trim().StartsWith(HotKeyCollection.cmdList[i].cmdStr))
                {
                    string parameters;
                    // The colon is searched in DataString, which strips only trailing CR/LF. For
                    // "/cmd:a=1,b\r", parameters become "a=1,b". Without a colon, parameters are
                    // "", which ParameterList turns into one item with an empty key.
                    int firstColon = DataString.IndexOf(':');
                    if (firstColon < 0)
                    {
                        parameters = "";
                    }
                    else
                    {
                        parameters = DataString.Remove(0, firstColon + 1);
                    }
                    ParameterList pList = new ParameterList(parameters);
                    // The delegate runs synchronously on the caller's thread, and only one command
                    // runs per call.
                    HotKeyCollection.cmdList[i].execFunction(pList);
                    return;
                }
            }
        }

        public string HotKeyString
        {
            get
            {
                if (key == HotKey.NONE)
                    return "";
                else
                    return "F" + ((int)key).ToString();
            }
        }

        public override string ToString()
        {
            string print;
            // An empty name falls back to the data without trailing CR/LF, for example "AT\r"
            // shows as "AT".
            if (name == "")
                print = DataString;
            else
                print = name;

            if (key == HotKey.NONE)
                return print;
            else
                return HotKeyString + ": " + print;
        }

        public string DataString
        {
            get
            {
                // TrimEnd removes any trailing run of '\r' and '\n' characters, so "X\r\n" becomes
                // "X".
                return data.TrimEnd(new char[] { '\r', '\n' });
            }
        }

        public string FullDescription
        {
            get
            {
                string prop;
                
                if (key == HotKey.NONE)
                    prop = "";
                else
                    prop = HotKeyString + ": ";

                if (name != "")
                    prop += name + ", ";

                prop += data;
                // The trim applies to the whole string, so an F2 item named "status" with data
                // "AT\r" gives "F2: status, AT".
                prop = prop.TrimEnd(new char[] { '\r', '\n' });

                return prop;
            }
        }

        public HotKeyItem CreateCopy()
        {
            // The copy is shallow, but every field is an enum or an immutable string, so changing
            // the copy's fields does not affect the original.
            return (HotKeyItem)this.MemberwiseClone();
        }
    }
}
