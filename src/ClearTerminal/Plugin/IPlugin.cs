/*
 * Defines the plugin contract: initialize against a PluginLibrary with a success flag,
 * uninitialize, and report a version.
 */
namespace ClearTerminal.Plugin
{
    public interface IPlugin
    {
        bool Initialize(PluginLibrary lib);
        void Uninitialize();
        string Version { get; }
    }
}
