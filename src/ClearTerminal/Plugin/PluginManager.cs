/*
 * Loads plugin assemblies from disk. Each type that implements IPlugin is instantiated and given
 * its own PluginLibrary with a logger and an ErrorUtils, then initialized and recorded in a static
 * list. The same list drives unloading, the public list view and the fan-out of incoming terminal
 * data to every plugin's OnDataReceived handlers. A plugin is added to the list only after
 * Initialize returns true, and it is removed only after Uninitialize returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace ClearTerminal.Plugin
{
    public class PluginListEntry
    {
        public IPlugin plugin;
        public PluginLibrary lib;

        public PluginListEntry(IPlugin plugin, PluginLibrary lib)
        {
            this.plugin = plugin;
            this.lib = lib;
        }
    }

    public class PluginManager
    {
        /// <summary>
        /// Static and shared by the whole process. Entries keep their load order, and data is
        /// delivered in that order.
        /// </summary>
        private static List<PluginListEntry> pluginList = new List<PluginListEntry>();

        private static bool IPluginTypeFilter(Type type, object param)
        {
            // Matches the IPlugin interface itself exactly, not other interfaces.
            return type == typeof(IPlugin);
        }

        /// <summary>
        /// Loads a ClearTerminal plugin.
        /// </summary>
        /// <param name="path">The path to the plugin.</param>
        public static void LoadPlugin(string path)
        {
            Logger.sysLog.LogInfo("Loading plugin " + path);

            Assembly pluginAsm;
            IPlugin plugin;
            bool found = false;

            if (File.Exists(path))
                pluginAsm = Assembly.LoadFrom(path);
            else
                throw new Exception("The file '" + path + "' does not exist (or permission denied).");

            foreach (Type pluginType in pluginAsm.GetTypes())
            {
                Logger.sysLog.LogInfo(string.Format("Checking {0} for compatibility.", pluginType.ToString()));
                // FindInterfaces checks every interface the type implements, including inherited
                // ones, so a subclass of a plugin class is also picked up.
                Type[] interfaces = pluginType.FindInterfaces(new TypeFilter(IPluginTypeFilter), null);

                // Every matching type in the assembly is loaded as a separate plugin, so one file
                // can add several entries.
                if (interfaces.Length > 0)
                {
                    Logger.sysLog.LogInfo(string.Format("Loading {0}", pluginType.ToString()));
                    try
                    {
                        plugin = (IPlugin)Activator.CreateInstance(pluginType);
                    }
                    catch (TargetInvocationException e)
                    {
                        // Exceptions thrown by a plugin constructor arrive wrapped in
                        // TargetInvocationException. They are rethrown with the constructor's own
                        // exception as the inner exception.
                        throw new InvalidOperationException(e.InnerException.ToString(), e.InnerException);
                    }

                    PluginLibrary library = new PluginLibrary(plugin);

                    // Each plugin logs under its type's full name.
                    library.log = new Logger(pluginType.FullName);
                    library.err = new ErrorUtils(library.log);                

                    // On failure the plugin is not added. Plugins already loaded from earlier
                    // types in the same assembly stay loaded.
                    if (!plugin.Initialize(library))
                    {
                        plugin = null;
                        throw new Exception("Plugin initialization failed.");
                    }

                    // The entry is added only after successful initialization, so OnIncomingData
                    // never reaches a plugin whose Initialize failed.
                    pluginList.Add(new PluginListEntry(plugin, library));

                    found = true;
                }
            }
            // found is set only if at least one type was loaded. An assembly with no IPlugin
            // implementation therefore throws after the loop.
            if (!found)
            {
                throw new Exception("Invalid ClearTerminal plugin. No implementation of IPlugin found in the assembly.");
            }
        }

        public static void UnloadPlugin(IPlugin plugin)
        {
            PluginListEntry entry = null;

            Logger.sysLog.LogInfo("Unloading plugin " + plugin.ToString());

            // Matches by reference, so only the exact instance created in LoadPlugin is found.
            foreach (PluginListEntry e in PluginList)
            {
                if (e.plugin == plugin)
                {
                    entry = e;
                    break;
                }
            }
            if (entry != null)
            {
                // Uninitialize runs before removal. If it throws, the entry stays in the list.
                plugin.Uninitialize();
                pluginList.Remove(entry);
            }
            else
            {
                // For example, a plugin calling Terminate twice reaches here on the second call.
                throw new Exception("Plugin is not in the plugin list.");
            }
        }

        public static void UnloadAllPlugins()
        {
            // Always unloads the first entry, and each successful call shrinks the list by one. An
            // exception from Uninitialize escapes this loop and leaves the remaining plugins
            // loaded.
            while (pluginList.Count > 0)
            {
                UnloadPlugin(pluginList[0].plugin);
            }
        }

        public static bool PluginLoaded
        {
            get { return pluginList.Count > 0; }
        }

        public static List<PluginListEntry> PluginList
        {
            // This is the live list, not a copy. Callers iterating it must not load or unload
            // plugins at the same time.
            get { return pluginList; }
        }

        /// <summary>
        /// Dispatch incoming data to all loaded plugins
        /// </summary>
        /// <param name="data">Incoming data</param>
        /// <param name="count">Size of the data</param>
        internal static void OnIncomingData(byte[] data, int count)
        {
            // Each plugin gets its own copy of the first count bytes, so one plugin changing its
            // buffer cannot affect another. Handlers run in list order on the calling thread, over a
            // copy of the list, since a handler may load or unload plugins.
            foreach (PluginListEntry e in pluginList.ToArray())
            {
                // count must not exceed data.Length, or BlockCopy throws. A count of 0 still
                // delivers an empty array.
                byte[] temp = new byte[count];
                Buffer.BlockCopy(data, 0, temp, 0, count);
                e.lib.InvokeOnDataReceived(temp);
            }
        }
    }
}
