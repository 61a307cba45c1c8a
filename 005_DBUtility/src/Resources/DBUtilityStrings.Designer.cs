namespace DBUtility.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class DBUtilityStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DBUtilityStrings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DBUtility.Resources.DBUtilityStrings", typeof(DBUtilityStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ApplicationNameTooLongErrorMessage {
            get {
                return ResourceManager.GetString("ApplicationNameTooLongErrorMessage", resourceCulture);
            }
        }
        
        internal static string CheckingVersionMessage {
            get {
                return ResourceManager.GetString("CheckingVersionMessage", resourceCulture);
            }
        }
        
        internal static string CleanSchemaMessage {
            get {
                return ResourceManager.GetString("CleanSchemaMessage", resourceCulture);
            }
        }
        
        internal static string CommandLineParseErrorMessage {
            get {
                return ResourceManager.GetString("CommandLineParseErrorMessage", resourceCulture);
            }
        }
        
        internal static string ConsolePausePrompt {
            get {
                return ResourceManager.GetString("ConsolePausePrompt", resourceCulture);
            }
        }
        
        internal static string DatabaseConnectionFailedErrorMessage {
            get {
                return ResourceManager.GetString("DatabaseConnectionFailedErrorMessage", resourceCulture);
            }
        }
        
        internal static string DatabaseNameTooLongErrorMessage {
            get {
                return ResourceManager.GetString("DatabaseNameTooLongErrorMessage", resourceCulture);
            }
        }
        
        internal static string DatabaseSizeNoDataOracle {
            get {
                return ResourceManager.GetString("DatabaseSizeNoDataOracle", resourceCulture);
            }
        }
        
        internal static string DatabaseSizeNoDataSQLite {
            get {
                return ResourceManager.GetString("DatabaseSizeNoDataSQLite", resourceCulture);
            }
        }
        
        internal static string DatabaseSizeNoDataSQLServer {
            get {
                return ResourceManager.GetString("DatabaseSizeNoDataSQLServer", resourceCulture);
            }
        }
        
        internal static string DatabaseSizeUnexpectedError {
            get {
                return ResourceManager.GetString("DatabaseSizeUnexpectedError", resourceCulture);
            }
        }
        
        internal static string DatabaseUpgradeSucceeded {
            get {
                return ResourceManager.GetString("DatabaseUpgradeSucceeded", resourceCulture);
            }
        }
        
        internal static string DuplicateActionErrorMessage {
            get {
                return ResourceManager.GetString("DuplicateActionErrorMessage", resourceCulture);
            }
        }
        
        internal static string ExceptionSubmessageLogFormat {
            get {
                return ResourceManager.GetString("ExceptionSubmessageLogFormat", resourceCulture);
            }
        }
        
        internal static string ExecutingSQLFromFileMessage {
            get {
                return ResourceManager.GetString("ExecutingSQLFromFileMessage", resourceCulture);
            }
        }
        
        internal static string ExecutingUpgraderMessage {
            get {
                return ResourceManager.GetString("ExecutingUpgraderMessage", resourceCulture);
            }
        }
        
        internal static string ExportAllAWE10Message {
            get {
                return ResourceManager.GetString("ExportAllAWE10Message", resourceCulture);
            }
        }
        
        internal static string FailedToLoadPropertiesErrorMessage {
            get {
                return ResourceManager.GetString("FailedToLoadPropertiesErrorMessage", resourceCulture);
            }
        }
        
        internal static string FailedToUpdateVersionErrorMessage {
            get {
                return ResourceManager.GetString("FailedToUpdateVersionErrorMessage", resourceCulture);
            }
        }
        
        internal static string FileNotFoundErrorMessage {
            get {
                return ResourceManager.GetString("FileNotFoundErrorMessage", resourceCulture);
            }
        }
        
        internal static string GenerateCreateScriptMessage {
            get {
                return ResourceManager.GetString("GenerateCreateScriptMessage", resourceCulture);
            }
        }
        
        internal static string GenerateUpgradeScriptMessage {
            get {
                return ResourceManager.GetString("GenerateUpgradeScriptMessage", resourceCulture);
            }
        }
        
        internal static string InCurrentStateMessage {
            get {
                return ResourceManager.GetString("InCurrentStateMessage", resourceCulture);
            }
        }
        
        internal static string InErrorStateMessage {
            get {
                return ResourceManager.GetString("InErrorStateMessage", resourceCulture);
            }
        }
        
        internal static string InNewerStateMessage {
            get {
                return ResourceManager.GetString("InNewerStateMessage", resourceCulture);
            }
        }
        
        internal static string InOlderStateMessage {
            get {
                return ResourceManager.GetString("InOlderStateMessage", resourceCulture);
            }
        }
        
        internal static string InUninitializedStateMessage {
            get {
                return ResourceManager.GetString("InUninitializedStateMessage", resourceCulture);
            }
        }
        
        internal static string InvalidActionErrorMessage {
            get {
                return ResourceManager.GetString("InvalidActionErrorMessage", resourceCulture);
            }
        }
        
        internal static string InvalidAuthenticationTypeErrorMessage {
            get {
                return ResourceManager.GetString("InvalidAuthenticationTypeErrorMessage", resourceCulture);
            }
        }
        
        internal static string InvalidConnectionTimeoutErrorMessage {
            get {
                return ResourceManager.GetString("InvalidConnectionTimeoutErrorMessage", resourceCulture);
            }
        }
        
        internal static string InvalidOptionErrorMessage {
            get {
                return ResourceManager.GetString("InvalidOptionErrorMessage", resourceCulture);
            }
        }
        
        internal static string InvalidPortErrorMessage {
            get {
                return ResourceManager.GetString("InvalidPortErrorMessage", resourceCulture);
            }
        }
        
        internal static string InvalidScriptsDirErrorMessage {
            get {
                return ResourceManager.GetString("InvalidScriptsDirErrorMessage", resourceCulture);
            }
        }
        
        internal static string InvalidStateAfterUpgradeErrorMessage {
            get {
                return ResourceManager.GetString("InvalidStateAfterUpgradeErrorMessage", resourceCulture);
            }
        }
        
        internal static string InvalidTypeErrorMessage {
            get {
                return ResourceManager.GetString("InvalidTypeErrorMessage", resourceCulture);
            }
        }
        
        internal static string MissingRequiredOptionErrorMessage {
            get {
                return ResourceManager.GetString("MissingRequiredOptionErrorMessage", resourceCulture);
            }
        }
        
        internal static string MissingUpgraderErrorMessage {
            get {
                return ResourceManager.GetString("MissingUpgraderErrorMessage", resourceCulture);
            }
        }
        
        internal static string NoArgumentsErrorMessage {
            get {
                return ResourceManager.GetString("NoArgumentsErrorMessage", resourceCulture);
            }
        }
        
        internal static string NoRowsInVersionTableErrorMessage {
            get {
                return ResourceManager.GetString("NoRowsInVersionTableErrorMessage", resourceCulture);
            }
        }
        
        internal static string NoUpgradePathErrorMessage {
            get {
                return ResourceManager.GetString("NoUpgradePathErrorMessage", resourceCulture);
            }
        }
        
        internal static string OldestTransactionNoData {
            get {
                return ResourceManager.GetString("OldestTransactionNoData", resourceCulture);
            }
        }
        
        internal static string OldestTransactionTableDoesNotExist {
            get {
                return ResourceManager.GetString("OldestTransactionTableDoesNotExist", resourceCulture);
            }
        }
        
        internal static string OldestTransactionUnexpectedError {
            get {
                return ResourceManager.GetString("OldestTransactionUnexpectedError", resourceCulture);
            }
        }
        
        internal static string Option_Action {
            get {
                return ResourceManager.GetString("Option_Action", resourceCulture);
            }
        }
        
        internal static string Option_AppDataDir {
            get {
                return ResourceManager.GetString("Option_AppDataDir", resourceCulture);
            }
        }
        
        internal static string Option_ApplicationName {
            get {
                return ResourceManager.GetString("Option_ApplicationName", resourceCulture);
            }
        }
        
        internal static string Option_AuthenticationType {
            get {
                return ResourceManager.GetString("Option_AuthenticationType", resourceCulture);
            }
        }
        
        internal static string Option_BackupDir {
            get {
                return ResourceManager.GetString("Option_BackupDir", resourceCulture);
            }
        }
        
        internal static string Option_Compress {
            get {
                return ResourceManager.GetString("Option_Compress", resourceCulture);
            }
        }
        
        internal static string Option_ConnectionString {
            get {
                return ResourceManager.GetString("Option_ConnectionString", resourceCulture);
            }
        }
        
        internal static string Option_ConnectionTimeout {
            get {
                return ResourceManager.GetString("Option_ConnectionTimeout", resourceCulture);
            }
        }
        
        internal static string Option_DatabaseName {
            get {
                return ResourceManager.GetString("Option_DatabaseName", resourceCulture);
            }
        }
        
        internal static string Option_DatabaseType {
            get {
                return ResourceManager.GetString("Option_DatabaseType", resourceCulture);
            }
        }
        
        internal static string Option_EFTTime {
            get {
                return ResourceManager.GetString("Option_EFTTime", resourceCulture);
            }
        }
        
        internal static string Option_ErrorFile {
            get {
                return ResourceManager.GetString("Option_ErrorFile", resourceCulture);
            }
        }
        
        internal static string Option_Help {
            get {
                return ResourceManager.GetString("Option_Help", resourceCulture);
            }
        }
        
        internal static string Option_InstallationDir {
            get {
                return ResourceManager.GetString("Option_InstallationDir", resourceCulture);
            }
        }
        
        internal static string Option_InstallerDir {
            get {
                return ResourceManager.GetString("Option_InstallerDir", resourceCulture);
            }
        }
        
        internal static string Option_InstanceName {
            get {
                return ResourceManager.GetString("Option_InstanceName", resourceCulture);
            }
        }
        
        internal static string Option_LogFile {
            get {
                return ResourceManager.GetString("Option_LogFile", resourceCulture);
            }
        }
        
        internal static string Option_OptionsFile {
            get {
                return ResourceManager.GetString("Option_OptionsFile", resourceCulture);
            }
        }
        
        internal static string Option_Password {
            get {
                return ResourceManager.GetString("Option_Password", resourceCulture);
            }
        }
        
        internal static string Option_Pause {
            get {
                return ResourceManager.GetString("Option_Pause", resourceCulture);
            }
        }
        
        internal static string Option_Port {
            get {
                return ResourceManager.GetString("Option_Port", resourceCulture);
            }
        }
        
        internal static string Option_ResultFile {
            get {
                return ResourceManager.GetString("Option_ResultFile", resourceCulture);
            }
        }
        
        internal static string Option_RetentionDays {
            get {
                return ResourceManager.GetString("Option_RetentionDays", resourceCulture);
            }
        }
        
        internal static string Option_ScriptDir {
            get {
                return ResourceManager.GetString("Option_ScriptDir", resourceCulture);
            }
        }
        
        internal static string Option_ScriptFile {
            get {
                return ResourceManager.GetString("Option_ScriptFile", resourceCulture);
            }
        }
        
        internal static string Option_ServerName {
            get {
                return ResourceManager.GetString("Option_ServerName", resourceCulture);
            }
        }
        
        internal static string Option_SQLiteFilePath {
            get {
                return ResourceManager.GetString("Option_SQLiteFilePath", resourceCulture);
            }
        }
        
        internal static string Option_UI {
            get {
                return ResourceManager.GetString("Option_UI", resourceCulture);
            }
        }
        
        internal static string Option_UserName {
            get {
                return ResourceManager.GetString("Option_UserName", resourceCulture);
            }
        }
        
        internal static string Option_Verbose {
            get {
                return ResourceManager.GetString("Option_Verbose", resourceCulture);
            }
        }
        
        internal static string Oracle_CreateVersionTable {
            get {
                return ResourceManager.GetString("Oracle_CreateVersionTable", resourceCulture);
            }
        }
        
        internal static string Oracle_InsertVersion {
            get {
                return ResourceManager.GetString("Oracle_InsertVersion", resourceCulture);
            }
        }
        
        internal static string Oracle_SelectVersion {
            get {
                return ResourceManager.GetString("Oracle_SelectVersion", resourceCulture);
            }
        }
        
        internal static string Oracle_TableExists {
            get {
                return ResourceManager.GetString("Oracle_TableExists", resourceCulture);
            }
        }
        
        internal static string Oracle_TruncateVersionTable {
            get {
                return ResourceManager.GetString("Oracle_TruncateVersionTable", resourceCulture);
            }
        }
        
        internal static string Oracle_UpdateVersion {
            get {
                return ResourceManager.GetString("Oracle_UpdateVersion", resourceCulture);
            }
        }
        
        internal static string ProgramExitMessage {
            get {
                return ResourceManager.GetString("ProgramExitMessage", resourceCulture);
            }
        }
        
        internal static string PurgeARMData {
            get {
                return ResourceManager.GetString("PurgeARMData", resourceCulture);
            }
        }
        
        internal static string PurgeARMDataMessage {
            get {
                return ResourceManager.GetString("PurgeARMDataMessage", resourceCulture);
            }
        }
        
        internal static string RefreshFACTTableMessage {
            get {
                return ResourceManager.GetString("RefreshFACTTableMessage", resourceCulture);
            }
        }
        
        internal static string SchemaNameTooLongErrorMessage {
            get {
                return ResourceManager.GetString("SchemaNameTooLongErrorMessage", resourceCulture);
            }
        }
        
        internal static string ScriptFileAlreadyExistsErrorMessage {
            get {
                return ResourceManager.GetString("ScriptFileAlreadyExistsErrorMessage", resourceCulture);
            }
        }
        
        internal static string SQLite_CreateVersionTable {
            get {
                return ResourceManager.GetString("SQLite_CreateVersionTable", resourceCulture);
            }
        }
        
        internal static string SQLite_InsertVersion {
            get {
                return ResourceManager.GetString("SQLite_InsertVersion", resourceCulture);
            }
        }
        
        internal static string SQLite_SelectVersion {
            get {
                return ResourceManager.GetString("SQLite_SelectVersion", resourceCulture);
            }
        }
        
        internal static string SQLite_TableExists {
            get {
                return ResourceManager.GetString("SQLite_TableExists", resourceCulture);
            }
        }
        
        internal static string SQLite_TableHasRows {
            get {
                return ResourceManager.GetString("SQLite_TableHasRows", resourceCulture);
            }
        }
        
        internal static string SQLite_UpdateVersion {
            get {
                return ResourceManager.GetString("SQLite_UpdateVersion", resourceCulture);
            }
        }
        
        internal static string SQLiteUnsupported {
            get {
                return ResourceManager.GetString("SQLiteUnsupported", resourceCulture);
            }
        }
        
        internal static string SQLServer_CreateVersionTable {
            get {
                return ResourceManager.GetString("SQLServer_CreateVersionTable", resourceCulture);
            }
        }
        
        internal static string SQLServer_DbExists {
            get {
                return ResourceManager.GetString("SQLServer_DbExists", resourceCulture);
            }
        }
        
        internal static string SQLServer_InsertVersion {
            get {
                return ResourceManager.GetString("SQLServer_InsertVersion", resourceCulture);
            }
        }
        
        internal static string SQLServer_SelectVersion {
            get {
                return ResourceManager.GetString("SQLServer_SelectVersion", resourceCulture);
            }
        }
        
        internal static string SQLServer_TableExists {
            get {
                return ResourceManager.GetString("SQLServer_TableExists", resourceCulture);
            }
        }
        
        internal static string SQLServer_TruncateVersionTable {
            get {
                return ResourceManager.GetString("SQLServer_TruncateVersionTable", resourceCulture);
            }
        }
        
        internal static string SQLServer_UpdateVersion {
            get {
                return ResourceManager.GetString("SQLServer_UpdateVersion", resourceCulture);
            }
        }
        
        internal static string UnableToReadFileErrorMessage {
            get {
                return ResourceManager.GetString("UnableToReadFileErrorMessage", resourceCulture);
            }
        }
        
        internal static string UnableToResolveScriptsDirErrorMessage {
            get {
                return ResourceManager.GetString("UnableToResolveScriptsDirErrorMessage", resourceCulture);
            }
        }
        
        internal static string UnhandledExceptionErrorMessage {
            get {
                return ResourceManager.GetString("UnhandledExceptionErrorMessage", resourceCulture);
            }
        }
        
        internal static string UnicodeMigrationUpgraderDescription {
            get {
                return ResourceManager.GetString("UnicodeMigrationUpgraderDescription", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_DatabaseNamePlaceholder {
            get {
                return ResourceManager.GetString("UpgradePreview_DatabaseNamePlaceholder", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_DatabaseSize {
            get {
                return ResourceManager.GetString("UpgradePreview_DatabaseSize", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_DatabaseState {
            get {
                return ResourceManager.GetString("UpgradePreview_DatabaseState", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_DatabaseState_Current {
            get {
                return ResourceManager.GetString("UpgradePreview_DatabaseState_Current", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_DatabaseState_Error {
            get {
                return ResourceManager.GetString("UpgradePreview_DatabaseState_Error", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_DatabaseState_Newer {
            get {
                return ResourceManager.GetString("UpgradePreview_DatabaseState_Newer", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_DatabaseState_Older {
            get {
                return ResourceManager.GetString("UpgradePreview_DatabaseState_Older", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_DatabaseState_Uninitialized {
            get {
                return ResourceManager.GetString("UpgradePreview_DatabaseState_Uninitialized", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_DatabaseVersion_Current {
            get {
                return ResourceManager.GetString("UpgradePreview_DatabaseVersion_Current", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_DatabaseVersion_Required {
            get {
                return ResourceManager.GetString("UpgradePreview_DatabaseVersion_Required", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_DefaultSchemaIsDBO {
            get {
                return ResourceManager.GetString("UpgradePreview_DefaultSchemaIsDBO", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_DefaultSchemaIsNotDBO {
            get {
                return ResourceManager.GetString("UpgradePreview_DefaultSchemaIsNotDBO", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_DefaultSchemaNoData {
            get {
                return ResourceManager.GetString("UpgradePreview_DefaultSchemaNoData", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_DefaultSchemaUnexpectedError {
            get {
                return ResourceManager.GetString("UpgradePreview_DefaultSchemaUnexpectedError", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_FailedToObtainCurrentPrivileges {
            get {
                return ResourceManager.GetString("UpgradePreview_FailedToObtainCurrentPrivileges", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_IsDBOwner {
            get {
                return ResourceManager.GetString("UpgradePreview_IsDBOwner", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_IsDBOwnerNoData {
            get {
                return ResourceManager.GetString("UpgradePreview_IsDBOwnerNoData", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_IsDBOwnerUnexpectedError {
            get {
                return ResourceManager.GetString("UpgradePreview_IsDBOwnerUnexpectedError", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_IsNotDBOwner {
            get {
                return ResourceManager.GetString("UpgradePreview_IsNotDBOwner", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_NoPrivilegesRequired {
            get {
                return ResourceManager.GetString("UpgradePreview_NoPrivilegesRequired", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_OldestTransaction {
            get {
                return ResourceManager.GetString("UpgradePreview_OldestTransaction", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_PassNoChecksRequired {
            get {
                return ResourceManager.GetString("UpgradePreview_PassNoChecksRequired", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_PrivilegeMatchFailedPlural {
            get {
                return ResourceManager.GetString("UpgradePreview_PrivilegeMatchFailedPlural", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_PrivilegeMatchFailedSingular {
            get {
                return ResourceManager.GetString("UpgradePreview_PrivilegeMatchFailedSingular", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_PrivilegeMatchListSeparator {
            get {
                return ResourceManager.GetString("UpgradePreview_PrivilegeMatchListSeparator", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_PrivilegesInvalid {
            get {
                return ResourceManager.GetString("UpgradePreview_PrivilegesInvalid", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_PrivilegesValid {
            get {
                return ResourceManager.GetString("UpgradePreview_PrivilegesValid", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_SQLCommands {
            get {
                return ResourceManager.GetString("UpgradePreview_SQLCommands", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_UpgradeWarning1 {
            get {
                return ResourceManager.GetString("UpgradePreview_UpgradeWarning1", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_UpgradeWarning2 {
            get {
                return ResourceManager.GetString("UpgradePreview_UpgradeWarning2", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_UpgradeWarning3 {
            get {
                return ResourceManager.GetString("UpgradePreview_UpgradeWarning3", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_UsernamePlaceholder {
            get {
                return ResourceManager.GetString("UpgradePreview_UsernamePlaceholder", resourceCulture);
            }
        }
        
        internal static string UpgradePreview_VerifyingState {
            get {
                return ResourceManager.GetString("UpgradePreview_VerifyingState", resourceCulture);
            }
        }
        
        internal static string UpgradePreviewMessage {
            get {
                return ResourceManager.GetString("UpgradePreviewMessage", resourceCulture);
            }
        }
        
        internal static string UpgradePreviewSQLite_DatabaseSize {
            get {
                return ResourceManager.GetString("UpgradePreviewSQLite_DatabaseSize", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_AddActionGUID {
            get {
                return ResourceManager.GetString("UpgraderDescription_AddActionGUID", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_AddActionToClientOper {
            get {
                return ResourceManager.GetString("UpgraderDescription_AddActionToClientOper", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_AddDestinationForCloud {
            get {
                return ResourceManager.GetString("UpgraderDescription_AddDestinationForCloud", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_AddEventRulesColumns {
            get {
                return ResourceManager.GetString("UpgraderDescription_AddEventRulesColumns", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_AddFingerprintToAuthentication {
            get {
                return ResourceManager.GetString("UpgraderDescription_AddFingerprintToAuthentication", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_AddGDPRAudit {
            get {
                return ResourceManager.GetString("UpgraderDescription_AddGDPRAudit", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_AddMissingOracleIndexes {
            get {
                return ResourceManager.GetString("UpgraderDescription_AddMissingOracleIndexes", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_AddNodeName {
            get {
                return ResourceManager.GetString("UpgraderDescription_AddNodeName", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_AddPurgeStoredProcedure {
            get {
                return ResourceManager.GetString("UpgraderDescription_AddPurgeStoredProcedure", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_AddSPForAS2 {
            get {
                return ResourceManager.GetString("UpgraderDescription_AddSPForAS2", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_AddSyncToExecuteBatchSP {
            get {
                return ResourceManager.GetString("UpgraderDescription_AddSyncToExecuteBatchSP", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_AddWorkspaceActionIndex {
            get {
                return ResourceManager.GetString("UpgraderDescription_AddWorkspaceActionIndex", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_AllowWorkspacePathBeNull {
            get {
                return ResourceManager.GetString("UpgraderDescription_AllowWorkspacePathBeNull", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_DBOSchema {
            get {
                return ResourceManager.GetString("UpgraderDescription_DBOSchema", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_DropResultCodes {
            get {
                return ResourceManager.GetString("UpgraderDescription_DropResultCodes", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_ExpandEventNameColumn {
            get {
                return ResourceManager.GetString("UpgraderDescription_ExpandEventNameColumn", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_FixAbortedTransfers {
            get {
                return ResourceManager.GetString("UpgraderDescription_FixAbortedTransfers", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_FixFinishedTransfers {
            get {
                return ResourceManager.GetString("UpgraderDescription_FixFinishedTransfers", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_FixMDNOnOracle {
            get {
                return ResourceManager.GetString("UpgraderDescription_FixMDNOnOracle", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_FixOutlookProcedureForOracle {
            get {
                return ResourceManager.GetString("UpgraderDescription_FixOutlookProcedureForOracle", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_FixPurgeScript {
            get {
                return ResourceManager.GetString("UpgraderDescription_FixPurgeScript", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_FixUpgradeEventAction {
            get {
                return ResourceManager.GetString("UpgraderDescription_FixUpgradeEventAction", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_InsertTblEventRuleTransfers {
            get {
                return ResourceManager.GetString("UpgraderDescription_InsertTblEventRuleTransfers", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_InsertTblGroupsSP {
            get {
                return ResourceManager.GetString("UpgraderDescription_InsertTblGroupsSP", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_OptimizeAS2MessageSearch {
            get {
                return ResourceManager.GetString("UpgraderDescription_OptimizeAS2MessageSearch", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_OutlookAddInAuditing {
            get {
                return ResourceManager.GetString("UpgraderDescription_OutlookAddInAuditing", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_ReFixFinishedTransfers {
            get {
                return ResourceManager.GetString("UpgraderDescription_ReFixFinishedTransfers", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_UpdateEventActionDescr {
            get {
                return ResourceManager.GetString("UpgraderDescription_UpdateEventActionDescr", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_UpdateFactTableRefresh {
            get {
                return ResourceManager.GetString("UpgraderDescription_UpdateFactTableRefresh", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_UpdateTraffic1SP {
            get {
                return ResourceManager.GetString("UpgraderDescription_UpdateTraffic1SP", resourceCulture);
            }
        }
        
        internal static string UpgraderDescription_WorkspacesAuditing {
            get {
                return ResourceManager.GetString("UpgraderDescription_WorkspacesAuditing", resourceCulture);
            }
        }
        
        internal static string UpgradingSchemaMessage {
            get {
                return ResourceManager.GetString("UpgradingSchemaMessage", resourceCulture);
            }
        }
        
        internal static string Usage_CheckVersion {
            get {
                return ResourceManager.GetString("Usage_CheckVersion", resourceCulture);
            }
        }
        
        internal static string Usage_CreateScript {
            get {
                return ResourceManager.GetString("Usage_CreateScript", resourceCulture);
            }
        }
        
        internal static string Usage_None {
            get {
                return ResourceManager.GetString("Usage_None", resourceCulture);
            }
        }
        
        internal static string Usage_PurgeARMData {
            get {
                return ResourceManager.GetString("Usage_PurgeARMData", resourceCulture);
            }
        }
        
        internal static string Usage_RefreshFACTTables {
            get {
                return ResourceManager.GetString("Usage_RefreshFACTTables", resourceCulture);
            }
        }
        
        internal static string Usage_UpgradePreview {
            get {
                return ResourceManager.GetString("Usage_UpgradePreview", resourceCulture);
            }
        }
        
        internal static string Usage_UpgradeSchema {
            get {
                return ResourceManager.GetString("Usage_UpgradeSchema", resourceCulture);
            }
        }
        
        internal static string Usage_UpgradeScript {
            get {
                return ResourceManager.GetString("Usage_UpgradeScript", resourceCulture);
            }
        }
        
        internal static string UsingScriptsDirectoryMessage {
            get {
                return ResourceManager.GetString("UsingScriptsDirectoryMessage", resourceCulture);
            }
        }
        
        internal static string VerifyingStateUpgraderMessage {
            get {
                return ResourceManager.GetString("VerifyingStateUpgraderMessage", resourceCulture);
            }
        }
    }
}
