namespace GoogleDriveClient
{
    /// <summary>
    /// One file or folder returned by a listing.
    /// </summary>
    public class ListingEntry
    {
        public string fullpath;         // full file path
        public string name;             // full file name only (last part after  / )
        public bool isFolder;           // existing folder or a file
        public long fileSize;          // size of the file
        /// <summary>
        /// Stored as a long count rather than a DateTime, so its unit and epoch are set by whoever
        /// fills the entry.
        /// </summary>
        public long modifiedTime;      // modified time
    }

    /// <summary>
    /// Start-up settings handed to the client.
    /// </summary>
    public class InitConfig
    {
        public string jsonCreds;                // contents of the credentials.json file
        public string folderID;                 // folder ID to mount as base path. Blank is root folder
        public ProxyConfig proxy;               // proxy server settings
        public TimeoutConfig timeout;           // timeouts and retry count to process file transfers
        public bool resetFoldersCache;          // force rebuild search path cache for files
    }

    public class ProxyConfig
    {
        public bool useProxy;                   // proxy enabled
        public string host;                     // proxy host name or IP
        public int port;                        // proxy port number
        public string username;                 // proxy user name. Not used, should be blank
        public string password;                 // proxy password. Not used, should be blank
    }

    public class TimeoutConfig
    {
        /// <summary>
        /// Field initializers give 30 seconds and 3 retries whenever a TimeoutConfig is constructed
        /// without these values set.
        /// </summary>
        public int timeout = 30;                // operation timeout (in sec) 
        public int retries = 3;                 // number of retry attempts forl failed file transfer
    }

}
