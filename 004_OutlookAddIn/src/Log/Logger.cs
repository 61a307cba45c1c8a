/*
 * Holds the add-in's log4net logger and points the file appender at the chosen folder by rewriting
 * the XML configuration file beside the add-in. Load must run first: it stores the settings that
 * SetLogFileLocation reads, writes the path into the configuration, and then creates the logger.
 * Log stays null until Load has run.
 */
using OutlookAddIn.Resources.Log;
using OutlookAddIn.Settings;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

namespace OutlookAddIn.Log
{
    public static class Logger
    {
        #region Global Fields
        public static readonly string LogFileName = "EFTOutlookAddin.log";
        public static log4net.ILog Log;
        #endregion

        #region Private Static Readonly Fields
        private const string XPATH_EXPRESSION = "/log4net/appender/file/@value";
        private const string CONFIG_FILE_NAME = "log4net_log_config.xml";
        private const string DEFAULT_LOG_FOLDER = "logs";
        private static readonly string _configurationPath;
        private static IAddinSettings _addinSettings;
        #endregion

        #region Static Constructor
        static Logger()
        {
            // The configuration path is fixed for the lifetime of the process: the assembly folder
            // combined with the config file name.
            _configurationPath = Path.Combine(Assembly.AssemblyPath, Logger.CONFIG_FILE_NAME);
        }
        #endregion

        #region Private Static Methods
        /// <summary>
        /// Replaces every node matching the XPath, which is the value attribute of each appender's
        /// file element, then saves the document back to the same file. Load or save failures show
        /// a warning box instead of throwing.
        /// </summary>
        private static void UpdateConfiguration(string pLogFileLocation)
        {
            var xmlDocument = new XmlDocument();
            try
            {
                xmlDocument.Load(Logger._configurationPath);
                // Example: the location C:\Logs gives C:\Logs\EFTOutlookAddin.log.
                var fullOutputFile = Path.Combine(pLogFileLocation, LogFileName);

                XPathNavigator nav = xmlDocument.CreateNavigator();
                if (nav != null)
                {
                    XPathNodeIterator iterator = nav.Select(XPATH_EXPRESSION);
                    while (iterator.MoveNext())
                    {
                        nav = iterator.Current;
                        nav.SetValue(fullOutputFile);
                    }
                }
                xmlDocument.Save(Logger._configurationPath);
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format(Resources.Log.Logger.LogFileConfigErrorMessage, e.Message), Resources.Log.Logger.LogFileConfigErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        #endregion

        #region Public Static Methods
        public static void Load(IAddinSettings pAddinSettings)
        {
            // If the settings hold an empty LogFileLocation, the logs folder under the assembly
            // path is used. LogFileLocation must not be null, because its Length is read.
            var logFileLocation = Path.Combine(Assembly.AssemblyPath, DEFAULT_LOG_FOLDER);
            _addinSettings = pAddinSettings;
            if (_addinSettings.LogFileLocation.Length > 0)
            {
                logFileLocation = _addinSettings.LogFileLocation;
            }

            SetLogFileLocation(logFileLocation);
            // The logger is requested only after the configuration file holds the new path.
            Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        }

        /// <summary>
        /// Throws if called before Load, since _addinSettings is null until then. The setting is
        /// written back only when it differs, so Load's own call with the stored path leaves it
        /// unchanged.
        /// </summary>
        public static void SetLogFileLocation(string pLogFileLocation)
        {
            Logger.UpdateConfiguration(pLogFileLocation);
            if (_addinSettings.LogFileLocation.Equals(pLogFileLocation) == false)
            {
                _addinSettings.LogFileLocation = pLogFileLocation;
            }
        }
        #endregion
    }
}
