/*
 * Wraps database checks for callers that need results rather than exceptions. Each method resets
 * ResultString and ExceptionOccurred, then either returns its result or catches any exception,
 * sets the flag and stores the exception text in ResultString. Both properties describe only the
 * most recent call.
 */
using System;

using DBUtility.DatabaseHandler;

using DBUtility.Upgrade;

namespace DBUtility
{
    public class ServerIntegration
    {
        private string _resultString;
        private bool _exceptionOccurred;
        public string ResultString { get { return _resultString; } }

        public bool ExceptionOccurred { get { return _exceptionOccurred; } }

        /// <summary>
        /// A null or empty connection string returns false with a fixed message and
        /// ExceptionOccurred still false. Otherwise the options hold only the connection string,
        /// and on success ResultString is the manager's display text for the database state.
        /// </summary>
        public bool IsDatabaseValid(string pConnectionString, DatabaseType pDatabaseType)
        {
            _resultString = string.Empty;
            _exceptionOccurred = false;
            if (string.IsNullOrEmpty(pConnectionString))
            {
                _resultString = "ServerIntegration.IsDatabaseValid(): Invalid argument: pConnectionString";
                return false;
            }
            try
            {
                var options = new DBUtilityOptions();
                options.SetOption(DBUtilityOption.ConnectionString, pConnectionString);

                IDatabaseHandler databaseHandler = DatabaseHandlerFactory.GetDatabaseHandler(pDatabaseType);
                databaseHandler.InitializeProperties(options, pDatabaseType);
                DatabaseManager databaseManager = DatabaseManager.NewInstance(databaseHandler, options);
                bool databaseValid =  databaseManager.IsDatabaseValid();
                _resultString = databaseManager.GetDatabaseStateAsDisplayString();
                return databaseValid;
            }
            catch (System.Exception ex)
            {
                _exceptionOccurred = true;
                _resultString = ex.ToString();
                return false;
            }
        }                       

        /// <summary>
        /// Returns null when UpgradeProcessor fails, with the exception text in ResultString.
        /// </summary>
        public string ResolveRequiredDatabaseVersion()
        {
            _resultString = string.Empty;
            _exceptionOccurred = false;
            try
            {
                UpgradeProcessor upgradeProcessor = new UpgradeProcessor();
                return upgradeProcessor.RequiredVersion.ToString();
            }
            catch (System.Exception ex)
            {
                _exceptionOccurred = true;
                _resultString = ex.ToString();
                return null;
            }
        }
    }
}
