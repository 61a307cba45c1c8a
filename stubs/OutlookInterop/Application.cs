// Stand-in for the host's interop assembly Microsoft.Office.Interop.Outlook (the mail client is not to be had
// here): the application object, with only the members the add-in uses.
namespace Microsoft.Office.Interop.Outlook
{
    public class Application
    {
        private object _activeWindow;
        private Explorer _activeExplorer;

        /// <summary>pVersion is the host's version string, such as "16.0.0.0".</summary>
        public Application(string pVersion)
        {
            Version = pVersion;
            Session = new NameSpace();
        }

        public string Version { get; }
        public NameSpace Session { get; }

        /// <summary>The explorer or inspector activated last, or null.</summary>
        public object ActiveWindow()
        {
            return _activeWindow;
        }

        /// <summary>The explorer activated last, or null.</summary>
        public Explorer ActiveExplorer()
        {
            return _activeExplorer;
        }

        internal void Activate(object pWindow)
        {
            _activeWindow = pWindow;
            if (pWindow is Explorer explorer)
            {
                _activeExplorer = explorer;
            }
        }
    }
}
