using log4net;
using log4net.Config;
using OutlookAddIn.Entity;
using OutlookAddIn.GUI;
using OutlookAddIn.GUI.Forms;
using OutlookAddIn.Log;
using OutlookAddIn.Monitors;
using OutlookAddIn.Processors;
using OutlookAddIn.Settings;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookAddIn
{
    /// <summary>
    /// The add-in's start class. The host creates it with its application object, calls Startup on its UI
    /// thread when it loads the add-in, calls the ribbon's handlers on ExplorerButtons, reads the status line
    /// from DisplayStatus, and calls Shutdown when it unloads the add-in.
    /// </summary>
    public sealed class ThisAddIn
    {
        #region Private Static Readonly Fields
        private const string LOG_CONFIG_FILE_NAME = "log4net_log_config.xml";
        private const string PACKAGES_FOLDER = "packages";
        #endregion

        #region Global Fields
        /// <summary>
        /// Runs callbacks on the thread that owns the host's objects.
        /// </summary>
        public static SynchronizationContext SyncContext;
        public static int OutlookMajorVersion;
        #endregion

        #region Private Fields
        private SentItemMonitor _sentItemMonitor;
        private AboutBox _aboutBox;
        private MessageOptions _messageOptions;
        #endregion

        public ThisAddIn(Outlook.Application pApplication)
        {
            Application = pApplication;
        }

        public Outlook.Application Application { get; }
        public AddinState AddinState { get; private set; }
        public ExplorerButtons ExplorerButtons { get; private set; }
        public IDisplayStatus DisplayStatus { get; private set; }

        public void Startup()
        {
            // Logger points the configuration file at the log folder, which log4net then reads and watches, so a
            // later change of the location takes effect too.
            var addinSettings = new AddinSettings();
            Logger.Load(addinSettings);
            XmlConfigurator.ConfigureAndWatch(new FileInfo(Path.Combine(Assembly.AssemblyPath, LOG_CONFIG_FILE_NAME)));

            SyncContext = new WindowsFormsSynchronizationContext();
            OutlookMajorVersion = int.Parse(Application.Version.Split('.')[0]);

            var sentItemsFolder = Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSentMail);
            var packageStore = new PackageStore(Path.Combine(Assembly.AssemblyPath, PACKAGES_FOLDER));
            _sentItemMonitor = new SentItemMonitor(sentItemsFolder, packageStore, new EntityFactory(), new WaitableTimer(), new SentItemProcessor());
            _sentItemMonitor.Start();

            AddinState = new AddinState();
            var clientPolicy = new ClientPolicy();
            _aboutBox = new AboutBox();
            _messageOptions = new MessageOptions(clientPolicy, null, null, null);
            ExplorerButtons = new ExplorerButtons(_aboutBox, clientPolicy, null, AddinState, addinSettings, null, null, null, null, _messageOptions, Application);
            DisplayStatus = new DisplayStatus(AddinState);

            Logger.Log.Info("Add-in started");
        }

        public void Shutdown()
        {
            _sentItemMonitor.Dispose();
            _messageOptions.Dispose();
            _aboutBox.Dispose();
            Logger.Log.Info("Add-in stopped");
            LogManager.Shutdown();
        }
    }
}
