//Template
namespace CustomCursors
{
    public static class MyPluginInfo
    {
        /// <summary>
        /// Identity constants for the plugin; the GUID also names the Harmony instance created in
        /// Plugin.Awake.
        /// </summary>
        public const string PLUGIN_GUID = "dorvarix.plugin.CustomCursors";
        public const string PLUGIN_NAME = "CustomCursors";
        public const string PLUGIN_VERSION = "1.0.0";
    }
}
