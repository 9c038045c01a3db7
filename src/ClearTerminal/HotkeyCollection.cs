/*
 * Keeps an ordered list of hotkey items and saves them to, and restores them from, an
 * ISaveAndRestore store as numbered key entries. A stored count decides between loading and
 * creating defaults. The class also holds a static registry of slash-prefixed command strings with
 * their delegates. HotKeyItem reads that registry to tell whether its data is a command and to run
 * it.
 */
using System;
using System.Collections.Generic;

namespace ClearTerminal
{
    public class HotKeyCollection
    {
        public List<HotKeyItem> items = new List<HotKeyItem>();
        
        public delegate void HotkeyCommandDelegate(ParameterList cmdParams);

        public struct CommandEntry
        {
            public string cmdStr;
            public HotkeyCommandDelegate execFunction;
        }
        /// <summary>
        /// Static, so every collection and every HotKeyItem shares one registry. Entries are
        /// searched in registration order and duplicates are not rejected.
        /// </summary>
        public static List<CommandEntry> cmdList = new List<CommandEntry>();

        public static void RegisterCommand(string cmdStr, HotkeyCommandDelegate execFunction)
        {
            CommandEntry cmd = new CommandEntry();
            // The slash is prepended here, so callers register without it. Matching is by prefix:
            // registering "send" makes both "/send" and "/sendfile:x" match.
            cmd.cmdStr = "/" + cmdStr;
            cmd.execFunction = execFunction;
            cmdList.Add(cmd);
        }

        public HotKeyCollection()
        {
        }

        public void SaveToStorage(ISaveAndRestore storage)
        {
            // The count is written first. LoadFromStorage uses its absence to decide whether to
            // load or to create the defaults.
            storage.SetKeyValue("NumberOfHotkeys", items.Count);
            for (int i = 0; i < items.Count; i++)
            {
                HotKeyItem h = items[i];
                // The key is stored as its integer value, for example F3 as 3, and cast back on
                // load.
                storage.SetKeyValue("HotKeyKey_" + i.ToString(), (int)h.key);
                storage.SetKeyValue("HotKeyName_" + i.ToString(), h.name);
                storage.SetKeyValue("HotKeyData_" + i.ToString(), h.data);
            }
        }

        public void LoadFromStorage(ISaveAndRestore storage)
        {
            int cnt;
            int key;
            string name, data;
            bool notFound;

            // notFound is set when the count entry is absent, for example on a first run.
            cnt = storage.ReadInt("NumberOfHotkeys", out notFound);
            
            if (!notFound)
            {
                for (int i = 0; i < cnt; i++)
                {
                    HotKeyItem hki = new HotKeyItem();
                    key = storage.ReadInt("HotKeyKey_" + i.ToString(), out notFound);
                    // When an entry is missing, loading stops at that index. Items already read
                    // stay in the list, and no defaults are added.
                    if (notFound)
                        return;
                    hki.key = (HotKeyItem.HotKey)key;

                    name = storage.ReadString("HotKeyName_" + i.ToString());
                    if (name == null)
                        return;
                    hki.name = name;

                    data = storage.ReadString("HotKeyData_" + i.ToString());
                    if (data == null)
                        return;
                    hki.data = data;

                    items.Add(hki);
                }
            }
            else
            {
                // Defaults are created only when the count itself is absent. A stored count of 0
                // leaves the list empty.
                GenerateDefaultHotkeys();
            }
        }
        
        public void GenerateDefaultHotkeys()
        {
            // Items are appended, so calling this on a list that is not empty adds duplicate keys.
            // Each name is empty, so ToString shows the data.
            items.Add(new HotKeyItem(HotKeyItem.HotKey.F1, "", "AT\r"));
            items.Add(new HotKeyItem(HotKeyItem.HotKey.F2, "", "AT+CREG?\r"));
            items.Add(new HotKeyItem(HotKeyItem.HotKey.F3, "", "AT+CGREG?\r"));
            items.Add(new HotKeyItem(HotKeyItem.HotKey.F4, "", "AT+CSQ\r"));
            items.Add(new HotKeyItem(HotKeyItem.HotKey.F5, "", "AT+CGMI?\r"));
            items.Add(new HotKeyItem(HotKeyItem.HotKey.F6, "", "AT+CGMM?\r"));
            items.Add(new HotKeyItem(HotKeyItem.HotKey.F7, "", "AT+CGMR?\r"));
            items.Add(new HotKeyItem(HotKeyItem.HotKey.F8, "", "AT+CGSN?\r"));
            items.Add(new HotKeyItem(HotKeyItem.HotKey.F9, "", "AT+CIMI?\r"));
            items.Add(new HotKeyItem(HotKeyItem.HotKey.F10, "", "AT+CNUM?\r"));
        }
    }
}
