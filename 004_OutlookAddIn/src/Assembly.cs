using System.IO;

namespace OutlookAddIn
{
    /// <summary>
    /// Where the add-in assembly lies; its log configuration file and default folders are beside it.
    /// </summary>
    public static class Assembly
    {
        public static string AssemblyPath
        {
            get { return Path.GetDirectoryName(typeof(Assembly).Assembly.Location); }
        }
    }
}
