//Template
namespace Template
{
    public static class MyPluginInfo
    {
        /// <summary>
        /// Same constant names as the CustomCursors class but in another namespace; the BepInPlugin
        /// attribute shown uses CustomCursors.MyPluginInfo, not these.
        /// </summary>
        public const string PLUGIN_GUID = "CustomCursors";
        public const string PLUGIN_NAME = "CustomCursors";
        public const string PLUGIN_VERSION = "1.0.0";
    }
}
