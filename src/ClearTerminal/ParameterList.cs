/*
 * Splits a comma-separated "key=value" string into an ordered list of items. Keys are compared
 * case-insensitively, the first match wins, and a missing key reads as "". A bare key with no '='
 * counts as a flag with an empty value, and GetBoolParam treats that as true.
 */
using System;
using System.Collections.Generic;

namespace ClearTerminal
{
    public class ParameterListItem
    {
        public ParameterListItem(string key, string value)
        {
            this.key = key;
            this.value = value;
        }

        public string key;
        public string value;
    }

    public class ParameterList
    {
        List<ParameterListItem> items = new List<ParameterListItem>();

        public ParameterList(string parameterString)
        {
            // The split has no quoting, so a value cannot contain a comma. An empty input still
            // yields one item, with an empty key.
            string[] arguments = parameterString.Split(',');
            foreach (string arg in arguments)
            {
                // For "a=b=c", param has three parts: the value is "b" and "c" is ignored.
                string[] param = arg.Split('=');
                if (param.Length == 1)
                {
                    // A bare word such as "verbose" becomes key "verbose" with value "".
                    items.Add(new ParameterListItem(param[0].Trim(), ""));
                }
                else
                {
                    items.Add(new ParameterListItem(param[0].Trim(), param[1].Trim()));
                }
            }
        }

        /// <summary>
        /// The existence check ignores case, so AddIfMissing("Baud", …) does nothing if "baud" is
        /// already present. The key is stored untrimmed.
        /// </summary>
        public void AddIfMissing(string key, string val)
        {
            bool found;
            GetParam(key, out found);
            if (!found)
            {
                items.Add(new ParameterListItem(key, val));
            }
        }

        public void Add(string key, string val)
        {
            // No duplicate check is made. GetParam returns the earlier entry, so a later duplicate
            // is never read through it.
            items.Add(new ParameterListItem(key, val));
        }

        public string GetParam(string keyName)
        {
            bool found;
            return GetParam(keyName, out found);
        }

        public string GetParam(string keyName, out bool exists)
        {
            foreach (ParameterListItem e in items)
            {
                // Only keyName is trimmed here. Parsed keys were trimmed in the constructor, but
                // keys added through Add or AddIfMissing are stored as given.
                if (e.key.Equals(keyName.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    exists = true;
                    return e.value;
                }
            }
            exists = false;
            return "";
        }

        public bool ParamEqualsNoCase(string keyName, string value)
        {
            // A missing key reads as "", so ParamEqualsNoCase(missing, "") returns true.
            return GetParam(keyName).Equals(value, StringComparison.OrdinalIgnoreCase);
        }

        public bool ParamEquals(string keyName, string value)
        {
            return GetParam(keyName).Equals(value, StringComparison.Ordinal);
        }

        public List<ParameterListItem> Items { get { return items; } }

        public bool GetBoolParam(string keyName)
        {
            bool found;
            string value = GetParam(keyName, out found);
            if (!found)
                return false;
            
            // A present key with an empty value counts as true, as do "TRUE", "Yes", "on" and
            // "high" in any case. Values such as "1" return false.
            if (value == "")
                return true;

            value = value.ToLower();
            if (value.Equals("true") || value.Equals("yes") || value.Equals("high") || value.Equals("on"))
                return true;
            
            return false;
        }
    }
}
