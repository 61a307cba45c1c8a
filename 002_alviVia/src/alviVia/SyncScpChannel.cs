/*
 * Runs SCP file transfers over an SSH session channel, acting as the receiving side for downloads
 * and the sending side for uploads. M builds the scp command line from the remote path, the file
 * name and the flags, and GG sends that command with an "exec" request, so M must run before GG.
 * Downloads in xv and uploads in xU are resumable state machines whose current step is kept in
 * base.c. When base.P is set, each call runs a single pass of the loop, and rx picks xv or xU by
 * xjo. Incoming bytes arrive through rK, which either writes them as file data or caches them in
 * inputBuffer for ReadLine and CheckResponse.
 */
namespace alviVia
{
    using System;
    using System.IO;

    internal sealed partial class SyncScpChannel : evu
    {
        /// <summary>
        /// A single zero byte shared by all instances and only passed to tv; it is the SCP reply
        /// that accepts a header or confirms file data.
        /// </summary>
        private static byte[] ack = new byte[1];
        /// <summary>
        /// The local separator from Bhq.hU(); BuildPath, AddDirectory and IsPlainName use it for
        /// local paths, while remote paths are built with '/'.
        /// </summary>
        private static char pathSeparator = Bhq.hU();

        /// <summary>
        /// Whether existing local files are overwritten on download.
        /// </summary>
        private bool overwrite = false;
        /// <summary>
        /// Whether to use sub-directories on upload/download.
        /// </summary>
        private bool recursive = false;
        /// <summary>
        /// Whether to report remote file errors and go on when several files are transferred.
        /// </summary>
        private bool continueOnError = true;
        /// <summary>
        /// Whether to preserve the file times on upload/download.
        /// </summary>
        private bool preserveTimes = false;
        /// <summary>
        /// Whether the local file was created by the class.
        /// </summary>
        private bool createdLocalFile = false;

        /// <summary>
        /// Whether to continue downloading.
        /// </summary>
        private bool receivingData = false;
        /// <summary>
        /// Controls how often pending events are processed before file data is sent.
        /// </summary>
        private int sendDelay = 20;
        /// <summary>
        /// The modification time for the file being transferred.
        /// </summary>
        private int modifiedTime = 0;
        /// <summary>
        /// The access time for the file being transferred.
        /// </summary>
        private int accessedTime = 0;
        /// <summary>
        /// Size of the current file being transferred in bytes.
        /// </summary>
        private long fileSize = -1L;
        /// <summary>
        /// Number of bytes transferred so far.
        /// </summary>
        private long bytesTransferred = 0L;
        /// <summary>
        /// The actual SCP command to execute.
        /// </summary>
        private string command = "";
        /// <summary>
        /// An absolute or relative path for the file on the server.
        /// </summary>
        private string remotePath = "";
        /// <summary>
        /// A filename; the name of the file to download or upload.
        /// </summary>
        private string remoteFile = "";
        /// <summary>
        /// The name that the file should have on the local system.
        /// </summary>
        private string localFile = "";
        /// <summary>
        /// The permissions mode of the file being transferred.
        /// </summary>
        private string filePermissions = "0600";
        /// <summary>
        /// The permissions mode used for directories.
        /// </summary>
        private string dirPermissions = "0700";
        /// <summary>
        /// The local path of the file being downloaded.
        /// </summary>
        private string currentLocalPath = "";
        /// <summary>
        /// The name under which the file currently being downloaded is saved on the server.
        /// </summary>
        private string currentRemoteFile = "";
        /// <summary>
        /// The path to the file on the server.
        /// </summary>
        private string currentRemotePath = "";
        /// <summary>
        /// The raw message received from the server.
        /// </summary>
        private string lastLine = "";
        /// <summary>
        /// The BSi that downloaded data is written to.
        /// </summary>
        private BSi downloadStream = null;
        /// <summary>
        /// The BSi that will be uploaded to the remote path.
        /// </summary>
        private BSi uploadStream = null;

        /// <summary>
        /// The stream the current download writes to: downloadStream when the caller supplied one,
        /// otherwise a BSC opened on currentLocalPath, in which case createdLocalFile is true and
        /// this class closes it with vQ. It is guarded by lock x because rK also writes to it.
        /// </summary>
        private BSi activeStream = null;
        /// <summary>
        /// Holds bytes from rK that are not file data, such as status bytes, headers and messages;
        /// ReadLine and CheckResponse consume them from the front.
        /// </summary>
        private edB inputBuffer = new edB();
        /// <summary>
        /// Holds the names from D headers of the directories the download is currently inside,
        /// outermost first; BuildPath joins them under localFile or the remote parent, and an E
        /// header removes the last one.
        /// </summary>
        private Bha dirStack = new Bha();
        /// <summary>
        /// Holds pending upload entries, taken from index 0; null means no upload is under way, so
        /// xU fills it on its first call and sets it back to null at cleanup.
        /// </summary>
        private Bha uploadQueue = null;

        public SyncScpChannel(string name) : base(name)
        {
        }


        public void t(bool value)
        {
            recursive = value;
        }

        public void w(bool value)
        {
            continueOnError = value;
        }

        public void H(bool value)
        {
            preserveTimes = value;
        }

        /// <summary>
        /// Every 20 of this value is one e.vb() call made in xU before a file's data is sent, so 20
        /// gives one call, 100 gives five, and values below 20 give none.
        /// </summary>
        public void o(int value)
        {
            this.sendDelay = value;
        }

        public void C(string value)
        {
            dirPermissions = value;
        }

        public bool xb()
        {
            return recursive;
        }

        public bool xA()
        {
            return continueOnError;
        }

        public bool xW()
        {
            return preserveTimes;
        }

        public int xQ()
        {
            return this.sendDelay;
        }

        public string xK()
        {
            return command;
        }

        /// <summary>
        /// The times are seconds, either parsed from a T line or read from the local file by
        /// SyncFileTime.
        /// </summary>
        public string xI()
        {
            return this.FormatTime(modifiedTime);
        }

        public string xy()
        {
            return this.FormatTime(accessedTime);
        }

        public string xe()
        {
            return remotePath;
        }

        public string xl()
        {
            return this.remoteFile;
        }

        public string xN()
        {
            return localFile;
        }

        public string xm()
        {
            return dirPermissions;
        }

        public BSi xT()
        {
            return downloadStream;
        }

        public BSi xO()
        {
            return uploadStream;
        }


        /// <summary>
        /// Sets the remote scp mode: -f asks it to send (download) and -t to receive (upload), with
        /// p added for preserveTimes and r for recursive. A recursive download of a.txt in docs
        /// with preserved times gives "scp -fpr docs/a.txt".
        /// </summary>
        public void M(bool download)
        {
            string path = WithSeparator(remotePath, '/') + this.remoteFile;

            string options = (download ? "-f" : "-t") + (preserveTimes ? "p" : "") + (recursive ? "r " : " ");

            // When uploading from disk where localFile has a wildcard or Bhq(localFile).hl()
            // holds, the last remote component is dropped so the target is its parent; xU drops
            // the same component before it queues entries.
            if (!download && uploadStream == null && (HasWildcard(localFile) || new Bhq(localFile).hl()))
            {
                path = WithSeparator(ParentPath(path), '/');
            }

            // Quote adds double quotes only for a path with a space or a backslash, so "my
            // docs/a.txt" is sent quoted and "docs/a.txt" is sent as is.
            command = "scp " + options + Quote(path);
        }

        #region Methods - Core

        /// <summary>
        /// Puts the options and per-transfer fields back to their initial values and replaces
        /// inputBuffer and dirStack with new empty ones, so bytes cached by an earlier transfer are
        /// not read by the next one.
        /// </summary>
        public override void xs()
        {
            overwrite = false;
            recursive = false;
            continueOnError = true;
            preserveTimes = false;

            createdLocalFile = false;
            receivingData = false;

            this.sendDelay = 20;
            modifiedTime = 0;
            accessedTime = 0;
            fileSize = -1L;
            bytesTransferred = 0L;

            command = "";
            remotePath = "";
            this.remoteFile = "";
            localFile = "";

            filePermissions = "0600";
            dirPermissions = "0700";
            currentLocalPath = "";
            currentRemoteFile = "";
            currentRemotePath = "";
            lastLine = "";

            downloadStream = null;
            uploadStream = null;
            this.activeStream = null;
            this.inputBuffer = new edB();
            this.dirStack = new Bha();
        }

        /// <summary>
        /// Copies the configuration and stream references from another SyncScpChannel; the cast
        /// throws InvalidCastException for any other evu. Both objects then refer to the same BSi
        /// instances, and progress fields, inputBuffer and dirStack are not copied.
        /// </summary>
        public override void TU(evu source)
        {
            overwrite = ((SyncScpChannel)source).overwrite;
            recursive = ((SyncScpChannel)source).recursive;
            continueOnError = ((SyncScpChannel)source).continueOnError;
            preserveTimes = ((SyncScpChannel)source).preserveTimes;
            this.sendDelay = ((SyncScpChannel)source).sendDelay;
            command = ((SyncScpChannel)source).command;
            remotePath = ((SyncScpChannel)source).remotePath;
            this.remoteFile = ((SyncScpChannel)source).remoteFile;
            localFile = ((SyncScpChannel)source).localFile;
            dirPermissions = ((SyncScpChannel)source).dirPermissions;
            filePermissions = ((SyncScpChannel)source).filePermissions;
            downloadStream = ((SyncScpChannel)source).downloadStream;
            uploadStream = ((SyncScpChannel)source).uploadStream;
            this.activeStream = ((SyncScpChannel)source).activeStream;
        }

        /// <summary>
        /// Does one more step of the running transfer only when base.P is set; when it is clear, xv
        /// and xU loop on their own until they finish.
        /// </summary>
        public override void rx()
        {
            if (base.P)
            {
                if (xjo == 1)
                {
                    // Downloading
                    this.xv();
                }
                else if (xjo == 2)
                {
                    // Uploading
                    xU();
                }
            }
        }

        /// <summary>
        /// The "exec" request carries the command that M built, so M has to be called before this;
        /// the command is also passed to e.rA.
        /// </summary>
        public override void GG(SyncSshSession channel)
        {
            base.GG(channel);
            this.e.rA("SCP command: " + this.xK());

            channel.n(this, "exec", this.xK());
        }

        #endregion
        #region Methods - Download

        /// <summary>
        /// Begins downloading files from the server.
        /// </summary>
        /// <returns>the identifier of the transfer.</returns>
        public string xv()
        {
            // remoteSpec is the remote directory plus the name. multiple is true for recursive
            // transfers or wildcard specs, and it decides below whether a per-file error is passed
            // on and skipped or thrown.
            string remoteSpec = WithSeparator(remotePath, '/') + this.remoteFile;
            bool multiple = recursive || HasWildcard(remoteSpec);

            // xjo 0 means no transfer is running, so this is the first call. It clears the
            // directory stack and the stored error, takes a new id from e.rr() when base.P is set,
            // and sends the zero byte that tells the remote scp to start sending.
            if (xjo == 0)
            {
                dirStack.Clear();
                xjo = 1;
                base.A = null;

                if (base.P)
                {
                    base.j = this.e.rr();
                }

                this.tv(ack);
            }
            // Download Loop
            do
            {
                // The loop stops when e is set and vJ() is false, when dC() holds, or when e.F()
                // holds; a local file this class opened is then closed under lock x so rK cannot
                // write to it meanwhile.
                if (!((this.e == null || this.e.vJ()) && !this.dC()) || this.e.F())
                {
                    // if disconnected due to som other error, then stop
                    lock (x)
                    {
                        if (this.activeStream != null && createdLocalFile)
                        {
                            try
                            {
                                this.activeStream.vQ();
                            }
                            catch (IOException)
                            {
                            }
                            this.activeStream = null;
                        }
                    }
                    break;
                }

                // Once an earlier step has stored an error in base.A, no more headers are read: Yd
                // is called and e.vb() is repeated until dC() holds.
                if (base.A != null)
                {
                    // stop after an earlier error
                    this.Yd();
                    while (!this.dC()) this.e.vb();
                    break;
                }

                try
                {
                    // base.c keeps the step across passes: 0 resets per-file state, 1 reads a
                    // line, 2 parses it, 3 opens the target, 4 waits for file data and 5 finishes
                    // the file. Case 0 breaks out of the switch and so falls into L2.
                    switch (base.c)
                    {
                        case 0:
                            break;
                        case 1:
                            goto L3;
                        case 2:
                            goto L4;
                        case 3:
                            goto L8;
                        case 4:
                            goto L9;
                        case 5:
                            goto L10;
                        default:
                            goto L11;
                    }

                    // Clears the per-file fields before the next header, sets step 1 and ends this
                    // pass; the header is read on the next pass.
                    L2:
                    createdLocalFile = false;
                    receivingData = false;
                    fileSize = -1L;
                    bytesTransferred = 0L;

                    currentLocalPath = "";
                    currentRemoteFile = "";
                    currentRemotePath = "";
                    lastLine = "";

                    base.c = 1;
                    goto L11;

                    L3:
                    try
                    {
                        lastLine = ReadLine(false);
                    }
                    catch (ewr ex)
                    {
                        // ReadLine throws 1104 for a warning reply (status byte 1). In a
                        // multi-file transfer with continueOnError, that code is passed to e.Wp
                        // and reading goes on; any other code, or a single-file transfer, is
                        // rethrown as a new ewr.
                        if (continueOnError & multiple && ex.E() == 1104)
                        {
                            if (this.e != null) this.e.Wp(base.j, ex.E(), ex.P());
                        }
                        else
                        {
                            throw new ewr(ex.E(), ex.P());
                        }
                    }

                    // If ewa.lP accepts the line, the pass ends without changing the step, so the
                    // next pass reads again.
                    if (ewa.lP(lastLine))
                    {
                        goto L11;
                    }

                    // If dC() already holds, one non-waiting ReadLine(true) takes one more reply
                    // under the same warning rule, and the pass ends.
                    if (this.dC())
                    {
                        try
                        {
                            ReadLine(true);
                        }
                        catch (ewr ex)
                        {
                            if (continueOnError & multiple && ex.E() == 1104)
                            {
                                this.e.Wp(base.j, ex.E(), ex.P());
                            }
                            else
                            {
                                throw new ewr(ex.E(), ex.P());
                            }
                        }

                        goto L11;
                    }

                    base.c = 2;

                    // Step 2 tells the SCP headers apart by their first letter: T carries times, E
                    // ends a directory, D starts one and C announces a file; anything else is
                    // protocol error 1103.
                    L4:
                    if (lastLine.StartsWith("T", StringComparison.Ordinal))
                    {
                        // T mtime 0 atime 0
                        Bhz tokens = new Bhz(ewa.UM(lastLine, 1), " ", false);

                        // For the values 1000 0 2000 0, the first token sets modifiedTime, the
                        // zero leaves accessedTime at 0 so 2000 fills it, and the last zero
                        // reaches the break. Tokens that fail to parse are skipped.
                        modifiedTime = 0;
                        accessedTime = 0;

                        while (tokens.i())
                        {
                            var token = tokens.E();
                            if (token.Trim().Length == 0) continue;
                            try
                            {
                                if (modifiedTime == 0)
                                {
                                    modifiedTime = Int32.Parse(token);
                                }
                                else if (accessedTime == 0)
                                {
                                    accessedTime = Int32.Parse(token);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }

                        // The zero byte accepts the T line, and the following C or D header uses
                        // these times; L2 does not clear modifiedTime or accessedTime.
                        this.tv(ack);
                        base.c = 0;
                        goto L2;
                    }
                    else if (lastLine.StartsWith("E", StringComparison.Ordinal))
                    {
                        // End of directory
                        currentRemotePath = BuildPath(ParentPath(remoteSpec), dirStack, '/');
                        // The paths are built before the pop, so e.bb gets the directory being
                        // closed, for example dl/a/ when localFile is dl and dirStack is [a].
                        currentLocalPath = BuildPath(localFile, dirStack, pathSeparator);

                        this.e.bb(base.j, 1, currentLocalPath, "", currentRemotePath);

                        // Removing the innermost name makes later headers build their paths one
                        // level up.
                        dirStack.RemoveAt(dirStack.Count - 1);

                        this.tv(ack);
                        base.c = 0;
                        goto L2;
                    }
                    else
                    {
                        // D and C headers hold the letter, the mode, the size and the name
                        // separated by spaces, as in "C0644 12 a.txt"; the first space ends the
                        // mode after the letter, and the second separates the size from the name.
                        string header = lastLine.Trim();
                        int space = header.IndexOf(' ');
                        var mode = ewa.Bl(header, 1, space);

                        header = ewa.UM(header, space + 1);
                        space = header.IndexOf(' ');
                        long size = ewa.UK(ewa.Bl(header, 0, space), 10);
                        var name = ewa.UM(header, space + 1);

                        if (lastLine.StartsWith("D", StringComparison.Ordinal))
                        {
                            // Start of directory
                            if (!IsPlainName(name))
                            {
                                // A name with a separator, ".", "..", or one that ewa.lP accepts
                                // is refused with 1103 before it is used to build
                                // currentLocalPath.
                                throw new ewr(1103, "SCP protocol error. Invalid directory name: " + name);
                            }
                            // The name joins the stack before the paths are built, so e.r and hT()
                            // get the directory's own path; the header's mode becomes
                            // dirPermissions.
                            dirStack.Add(name);
                            currentRemotePath = BuildPath(ParentPath(remoteSpec), dirStack, '/');
                            currentLocalPath = BuildPath(localFile, dirStack, pathSeparator);
                            dirPermissions = mode;

                            this.e.r(base.j, 1, currentLocalPath, "", currentRemotePath, new string[] { mode });

                            Bhq dir = new Bhq(currentLocalPath);
                            dir.hT();

                            this.tv(ack);
                            base.c = 0;
                            goto L2;
                        }
                        else if (lastLine.StartsWith("C", StringComparison.Ordinal))
                        {
                            if (!IsPlainName(name))
                            {
                                throw new ewr(1103, "SCP protocol error. Invalid file name: " + name);
                            }
                            currentRemotePath = BuildPath(ParentPath(remoteSpec), dirStack, '/');
                            currentRemoteFile = name;

                            bool isDirectory = false;
                            // For a single file, currentLocalPath is localFile itself unless hl()
                            // holds on it. When hl() holds or several files are expected, the
                            // remote name goes under localFile and the open directories, so dl
                            // with [a] and a.txt gives dl/a/a.txt.
                            if (!multiple)
                            {
                                // only one file is being downloaded
                                currentLocalPath = localFile;
                                isDirectory = new Bhq(currentLocalPath).hl();
                            }

                            if (multiple | isDirectory)
                            {
                                // this download will result in subdirs being created
                                currentLocalPath = BuildPath(localFile, dirStack, pathSeparator) + currentRemoteFile;
                            }

                            this.e.r(base.j, 1, currentLocalPath, currentRemoteFile, currentRemotePath, new string[] { mode });

                            // fileSize limits how many bytes rK writes for this file, and
                            // filePermissions takes the header's mode.
                            fileSize = size;
                            filePermissions = mode;
                        }
                        else
                        {
                            throw new ewr(1103, "SCP protocol error. " + ewa.UM(lastLine, 1));
                        }

                        // If e.F() holds after e.r, the pass ends before step 3 and the header is
                        // not acknowledged.
                        if (this.e.F()) goto L11;
                    }

                    base.c = 3;

                    // Step 3 writes to the caller's downloadStream when it is set; otherwise it
                    // opens a BSC on currentLocalPath, passing !overwrite.
                    L8:
                    this.activeStream = downloadStream;

                    if (this.activeStream == null)
                    {
                        Bhq target = new Bhq(currentLocalPath);
                        // An existing target with overwrite false is refused. A multi-file
                        // download passes error 1102 to e.Wp and sends an SCP warning so the
                        // server goes on, while a single-file download throws; a failed open
                        // follows the same pattern with 306.
                        if (!overwrite && target.pp())
                        {
                            // Forego accepting file
                            string message = "Cannot download file: LocalFile exists and Overwrite is set to false.";
                            if (multiple)
                                this.e.Wp(base.j, 1102, message);
                            else
                                throw new ewr(1102, message);

                            SendError(message);

                            base.c = 0;
                            goto L2;
                        }

                        try
                        {
                            this.activeStream = new BSC(currentLocalPath, !overwrite);
                        }
                        catch (IOException ex)
                        {
                            // The send error will fail with an exception if the error is fatal 
                            string message = "Cannot create file: " + ewr.n(ex);
                            if (multiple)
                                this.e.Wp(base.j, 306, message);
                            else
                                throw new ewr(306, message);

                            SendError(message);

                            base.c = 0;
                            goto L2;
                        }
                        // Only a stream opened here is marked for closing by this class; the
                        // caller's downloadStream is closed at cleanup, and only when e.Ub()
                        // holds.
                        createdLocalFile = true;
                    }

                    // receivingData is set before the zero byte goes out so that rK sends the file
                    // bytes that follow into activeStream instead of inputBuffer.
                    receivingData = true;
                    this.tv(ack);
                    base.c = 4;

                    // Step 4 repeats on each pass until rK clears receivingData (fileSize reached
                    // or a write failed) or base.A is set; e.vb() runs first, and a false vJ()
                    // throws 1001.
                    L9:
                    this.e.vb();
                    if (!this.e.vJ())
                    {
                        throw new ewr(1001, "Encountered error while waiting for packet: server disconnected.");
                    }

                    if (receivingData && base.A == null)
                    {
                        goto L11;
                    }

                    // The zero byte confirms the file data, then e.bb is called with the file's
                    // paths and step 5 finishes the file.
                    this.tv(ack);

                    this.e.bb(base.j, 1, currentLocalPath, currentRemoteFile, currentRemotePath);
                    base.c = 5;

                    L10:
                    L11:
                    ;
                }
                catch (Exception ex)
                {
                    // A failing step stores its error in base.A, passes it once to e.Wp and moves
                    // to step 5, so the open stream is still handled; the next pass then stops at
                    // the base.A check.
                    if (ex is ewr) base.A = (ewr)ex;
                    else base.A = new ewr(ex);

                    this.e.Wp(base.j, base.A.E(), base.A.P());
                    base.c = 5;
                }

                // Step 5 calls Uv() on the stream under lock x; a failure there becomes 304 unless
                // an error is already stored. A stream this class opened is then closed with vQ,
                // and with preserveTimes the local file time is set from modifiedTime.
                if (base.c == 5)
                {
                    lock (x)
                    {
                        if (this.activeStream != null)
                        {
                            try
                            {
                                this.activeStream.Uv();
                            }
                            catch (IOException ex)
                            {
                                string message = "Cannot write LocalFile: " + ewr.n(ex);
                                this.e.Wp(base.j, 304, message);
                                if (base.A == null)
                                {
                                    base.A = new ewr(304, message);
                                }
                            }
                            if (createdLocalFile)
                            {
                                try
                                {
                                    this.activeStream.vQ();
                                }
                                catch (IOException)
                                {
                                }
                            }
                            this.activeStream = null;
                        }
                    }
                    this.SyncFileTime(currentLocalPath, false);
                    base.c = 0;
                }
            } while (!base.P);
            bool isAsync = base.P;
            ewr error = base.A;

            // Cleanup main loop
            if (this.dC())
            {
                // The caller's downloadStream is closed here only when e.Ub() holds.
                if (downloadStream != null && this.e != null && this.e.Ub())
                {
                    try
                    {
                        downloadStream.vQ();
                    }
                    catch (IOException)
                    {
                    }
                }
                // Resetting xjo to 0 lets the next xv call start a new transfer; asynchronous
                // callers get the result from e.x, with code 0 and an empty description when there
                // was no error.
                xjo = 0;

                if (isAsync)
                {
                    int code = (error != null) ? error.E() : 0;
                    var description = (error != null) ? error.P() : "";
                    this.e.x(base.j, code, description, localFile, this.remoteFile, remotePath);
                }

                this.w();
            }

            // Synchronous callers get the stored error thrown here; otherwise the transfer id in
            // base.j is returned.
            if (!isAsync && error != null)
                throw (error);

            return base.j;
        }
        #endregion
        #region Methods - Upload

        /// <summary>
        /// Begin uploading files to the server.
        /// </summary>
        public string xU()
        {
            bool isAsync;
            ewr error;

            // A null queue marks the first call: the id and the error are set up as in xv, and the
            // queue is filled from uploadStream or from local files before any data is sent.
            if (uploadQueue == null)
            {
                string remoteSpec = WithSeparator(remotePath, '/') + this.remoteFile;
                bool isDirectory = false;

                xjo = 2;
                base.A = null;

                if (base.P)
                {
                    base.j = this.e.rr();
                }

                uploadQueue = new Bha();

                // A caller-supplied stream becomes a single entry named after the last remote
                // component; its size comes from vA() (an IOException there is ignored), and w
                // takes e.Ub(), so the stream is closed afterwards only when that holds.
                if (uploadStream != null)
                {
                    evo entry = new evo();
                    entry.b = uploadStream;

                    try
                    {
                        entry.Y = uploadStream.vA();
                    }
                    catch (IOException)
                    {
                    }

                    // SyncFileTime is given an empty path here because the data has no local file
                    // of its own.
                    this.SyncFileTime("", true);

                    entry.xjz = "";
                    entry.L = FileName(remoteSpec);
                    entry.V = ParentPath(remoteSpec);
                    entry.w = this.e.Ub();

                    uploadQueue.Add(entry);
                }
                else
                {
                    string localDir = "";
                    string pattern = "*";

                    if (HasWildcard(localFile))
                    {
                        isDirectory = true;
                        localDir = ParentPath(localFile);
                        pattern = FileName(localFile);
                    }
                    else
                    {
                        Bhq local = new Bhq(localFile);
                        if (local.hl())
                        {
                            isDirectory = true;
                            localDir = localFile;
                        }
                    }

                    if (isDirectory)
                    {
                        // Dropping the last remote component matches the target that M put in the
                        // command, and each queued item gets its own name under it.
                        remoteSpec = ParentPath(remoteSpec);

                        AddDirectory(pattern, localDir, remoteSpec);
                    }
                    else
                    {
                        AddFile(localFile, remoteSpec);
                    }
                }
            }

            // Upload Loop
            do
            {
                // The loop ends when the queue is empty or e.F() holds; if the queue is empty and
                // dC() is still false, Yd is called first and e.vb() is repeated until dC() holds.
                if (uploadQueue.Count == 0 || this.e.F())
                {
                    if (uploadQueue.Count == 0 && !this.dC())
                    {
                        this.Yd();
                        while (!this.dC()) this.e.vb();
                    }
                    break;
                }

                evo current = (evo)uploadQueue[0];
                try
                {
                    // Once base.A is set, every remaining entry throws it here, passes it to e.Wp
                    // again and reaches step 5, so the queue empties by one entry per pass.
                    if (base.A != null)
                        throw base.A;

                    // The steps per entry are: 0 takes the size, 1 sends the header, 4 checks
                    // replies and sends a chunk, and 5 or default ends the entry. Steps 1 and 4
                    // can run in the same pass through goto case.
                    switch (base.c)
                    {
                        case 0:
                            fileSize = current.Y;
                            bytesTransferred = 0L;
                            base.c = 1;
                            break;

                        case 1:
                            // Entries with a non-empty E are the directory markers queued by
                            // AddDirectory. The one with d true opens the directory with a D
                            // header using dirPermissions and size 0, the other closes it with an
                            // E line, and neither reads a reply here.
                            if (current.E.Length > 0)
                            {
                                string header = "";
                                if (current.d)
                                {
                                    string[] perms = new string[] { dirPermissions };
                                    this.e.r(base.j, 0, current.xjz, "", current.L, perms);
                                    header = "D" + perms[0] + " 0 " + current.E + ewo.E;

                                    this.tv(ewa.By(header));
                                }
                                else
                                {
                                    header = "E" + ewo.E;
                                    this.tv(ewa.By(header));

                                    this.e.bb(base.j, 0, current.xjz, "", current.L);
                                }
                                base.c = 5;
                                goto case 5;
                            }
                            else
                            {
                                // For a file, the times are taken from its local path; with
                                // preserveTimes a T line such as "T1000 0 1000 0" is sent, and a
                                // reply that ewa.lP does not accept becomes 1103.
                                this.SyncFileTime(current.xjz, true);
                                string[] perms = new string[] { filePermissions };

                                this.e.r(base.j, 0, current.xjz, current.L, current.V, perms);

                                if (preserveTimes)
                                {
                                    string timeLine = "T" + modifiedTime.ToString() + " 0 " + accessedTime.ToString() + " 0\n";
                                    this.tv(ewa.By(timeLine));
                                    var reply = ReadLine(false);
                                    if (!ewa.lP(reply))
                                    {
                                        throw new ewr(1103, "SCP protocol error. " + reply + ".");
                                    }
                                }

                                // The file header carries mode, byte count and name, such
                                // as "C0600 12 a.txt".
                                string fileHeader = "C" + perms[0] + " " + current.Y.ToString() + " " + current.L + ewo.E;
                                this.tv(ewa.By(fileHeader));

                                // The reply to the C header is checked the same way; a warning or
                                // error status makes ReadLine throw 1104 or 1103 instead.
                                string response = ReadLine(false);

                                if (!ewa.lP(response))
                                {
                                    throw new ewr(1103, "SCP protocol error. " + response + ".");
                                }

                                // With the default sendDelay of 20 this makes one e.vb() call, and
                                // e.Tx(0) runs before the first chunk.
                                for (int i = 0; i < this.sendDelay / 20; i++)
                                    this.e.vb();

                                this.e.Tx(0);
                                bytesTransferred = 0L;
                            }

                            base.c = 4;
                            goto case 4;

                        case 4:
                            // Each pass first checks vJ() (1001 if it is false) and lets
                            // CheckResponse throw any error reply the server has sent before
                            // another chunk is read.
                            if (!this.e.vJ())
                            {
                                string message = "Encountered error while waiting for packet: server disconnected.";
                                throw new ewr(1001, message);
                            }

                            try
                            {
                                this.CheckResponse();
                            }
                            catch (ewr ex)
                            {
                                throw new ewr(ex.E(), ex.P());
                            }

                            if (this.e.F())
                                break;

                            // Data goes out in chunks of up to 1024 bytes read from the entry's
                            // stream b; a read exception is wrapped in ewr and ends the entry.
                            byte[] buffer = new byte[1024];
                            int read = 0;

                            try
                            {
                                read = current.b.Af(buffer, 0, buffer.Length);
                            }
                            catch (Exception ex)
                            {
                                throw new ewr(ex);
                            }

                            // A negative count marks end of stream; a read error ends the entry
                            // with an error.
                            if (read < 0)
                            {
                                // A stream that ends after fileSize bytes still takes the normal
                                // end path; one that ends short skips the final zero byte and goes
                                // straight to step 5.
                                if (bytesTransferred >= fileSize)
                                    goto FileEnd;
                                goto case 5;
                            }

                            this.j(buffer, 0, read);
                            this.e.Tx(0);
                            bytesTransferred += read;

                            // 262144 is 256 chunks of 1024 bytes, so after each 256 KiB sent in
                            // full chunks rx is called, which steps xU again only when base.P is
                            // set.
                            if (bytesTransferred % 262144L == 0L)
                                this.rx();

                            byte[] chunk = ewa.B(buffer, 0, read);


                            // percent is -1 for an empty file; 512 of 2048 bytes gives 25.
                            int percent = (fileSize != 0L) ? (int)((double)bytesTransferred / fileSize * (double)100) : -1;
                            this.e.O(base.j, 0, current.xjz, current.L, current.V, bytesTransferred, percent, chunk);

                            // Until fileSize bytes have been sent, the pass ends here and the next
                            // pass reads another chunk.
                            if (bytesTransferred < fileSize)
                                break;

                            // After the last byte, e.bb is called for the file, the zero byte
                            // marks the end of the file data, and ReadLine takes the server's
                            // status before step 5.
                            FileEnd:
                            this.e.bb(base.j, 0, current.xjz, current.L, current.V);

                            this.tv(ack);

                            this.ReadLine(false);
                            base.c = 5;
                            goto case 5;

                        case 5:
                            goto default;

                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // As in xv, the error is stored in base.A and passed to e.Wp, and step 5 still
                    // runs for this entry.
                    if (ex is ewr) base.A = (ewr)ex;
                    else base.A = new ewr(ex);

                    this.e.Wp(base.j, base.A.E(), base.A.P());
                    base.c = 5;
                }

                if (base.c == 5)
                {
                    // Streams with w set (those AddFile opened, or the caller's when e.Ub() held)
                    // are closed with vQ before the entry is removed.
                    if (current.w)
                    {
                        try
                        {
                            current.b.vQ();
                        }
                        catch (IOException)
                        {
                        }
                    }
                    uploadQueue.RemoveAt(0);

                    // When the last entry is gone, Yd is called and e.vb() is repeated until dC()
                    // holds, so the cleanup below runs in the same call.
                    if (uploadQueue.Count == 0)
                    {
                        this.Yd();
                        while (!this.dC()) this.e.vb();
                    }

                    base.c = 0;
                }
            } while (!base.P);
            isAsync = base.P;
            error = base.A;

            // Cleanup main loop
            if (this.dC())
            {
                // Clearing xjo and uploadQueue lets the next xU call start over; asynchronous
                // callers get the result from e.f, with code 0 and an empty description when there
                // was no error.
                xjo = 0;
                uploadQueue = null;

                if (isAsync)
                {
                    int code = (error != null) ? error.E() : 0;
                    var description = (error != null) ? error.P() : "";
                    this.e.f(base.j, code, description, localFile, this.remoteFile, remotePath);
                }

                this.w();
            }
            if (!isAsync && error != null)
                throw (error);

            return base.j;
        }

        /// <summary>
        /// Helper function to recursively add a directory to the list of files to upload.
        /// </summary>
        /// <param name="pattern">The file name pattern that files must match.</param>
        /// <param name="localDir">The string to be used in the local file path.</param>
        /// <param name="remoteDir">The remote directory to upload into.</param>
        private void AddDirectory(string pattern, string localDir, string remoteDir)
        {
            // An empty localDir is read as the current directory ".".
            if (localDir.Equals(""))
                localDir = ".";

            Bhq dir = null;
            try
            {
                // If the directory cannot be opened, 303 is passed to e.Wp and nothing from it is
                // queued; a null name list likewise adds nothing.
                dir = new Bhq(localDir).hy();
            }
            catch (IOException ex)
            {
                string message = "Cannot open LocalFile: " + ewr.n(ex);
                this.e.Wp(base.j, 303, message);
            }
            if (dir == null) return;
            string[] names = dir.hO();

            if (names == null) return;
            for (int index = 0; index < names.Length; index++)
            {
                string name = names[index];
                string localPath = WithSeparator(localDir, pathSeparator) + name;
                string remoteItem = WithSeparator(remoteDir, '/') + name;

                try
                {
                    Bhq entry = new Bhq(localPath);
                    // Subdirectories are followed only when recursive is set. Each one gets a
                    // marker with d true, then its contents, then a marker with d false, so
                    // directory a holding b.txt queues a (D), b.txt, a (E), matching the nesting
                    // xU sends.
                    if (entry.hl())
                    {
                        if (recursive)
                        {
                            evo item = new evo();
                            item.xjz = localPath;
                            item.L = remoteItem;
                            item.E = name;

                            item.d = true;
                            uploadQueue.Add(item);
                            AddDirectory(pattern, localPath, remoteItem);
                            item = new evo();
                            item.xjz = localPath;
                            item.L = remoteItem;
                            item.E = name;
                            item.d = false;
                            uploadQueue.Add(item);
                        }
                    }
                    else if (edt.B(name, pattern, !('/' == pathSeparator)))
                    {
                        // Like * in shell
                        AddFile(localPath, remoteItem);
                    }
                }
                catch (ewr ex)
                {
                    // A 1001 error is rethrown and stops the walk; any other ewr for one name is
                    // passed to e.Wp, and the next name is tried.
                    if (ex.E() == 1001)
                    {
                        throw ex;
                    }

                    this.e.Wp(base.j, ex.E(), ex.P());
                }
            }
        }

        /// <summary>
        /// Helper function to set up a file to be uploaded.
        /// </summary>
        /// <param name="localPath">The name of the local file.</param>
        /// <param name="remoteSpec">The name to be used in the remote path.</param>
        private void AddFile(string localPath, string remoteSpec)
        {
            // A file on which pp() is false is passed to e.Wp as 305 and skipped, and a BSS that
            // fails to open as 303; neither stops the rest of the queue.
            Bhq file = new Bhq(localPath);
            if (!file.pp())
            {
                this.e.Wp(base.j, 305, "Could not open file \"" + localPath + "\".");
                return;
            }

            BSi stream = null;

            try
            {
                stream = new BSS(localPath);
            }
            catch (IOException ex)
            {
                string message = "Cannot open LocalFile: " + ewr.n(ex);
                this.e.Wp(base.j, 303, message);
                return;
            }

            evo item;
            item = new evo();
            item.b = stream;
            item.xjz = localPath;
            item.L = FileName(remoteSpec);
            item.V = ParentPath(remoteSpec);
            // Y from pZ() becomes fileSize in step 0 of xU and the byte count in the C header.
            item.Y = file.pZ();
            // w is true because the stream was opened here, so xU closes it after the entry.
            item.w = true;
            uploadQueue.Add(item);
        }

        /// <summary>
        /// Sends a SCP error message.
        /// </summary>
        /// <param name="message">The error message to send.</param>
        private void SendError(string message)
        {
            // Builds an SCP warning from status byte 1, the message and ewo.L, the same terminator
            // ReadLine looks for; unlike status 2, a warning lets the remote side go on after this
            // file.
            edB packet = new edB();
            packet.Os((byte)1);
            packet.TJ(message);
            packet.Tp(ewo.L);
            this.tv(packet.V());
        }
        #endregion
        #region Methods - helpers

        /// <summary>
        /// Parses and removes the first line terminated by a line feed from the cache.
        /// </summary>
        /// <param name="once">True to return after a single pass instead of waiting for a line.</param>
        /// <returns>The line read, or an empty string.</returns>
        private string ReadLine(bool once)
        {
            // Returns "" when a zero status byte is taken, or when once is true and no complete
            // line is buffered yet.
            string line = "";

            // With once false this waits, calling e.vb() on each pass, until a reply is complete
            // or dC() holds; with once true it makes exactly one pass whatever dC() says.
            while (!this.dC() | once)
            {
                lock (x)
                {
                    this.e.vb();

                    if (this.inputBuffer.j() > 0)
                    {
                        int end = -1;

                        // A zero byte is a positive SCP reply: it is consumed on its own, and the
                        // wait ends with an empty line.
                        if (this.inputBuffer.OK(0) == 0)
                        {
                            this.inputBuffer.g(0, 1);
                            break;
                        }

                        // Status 1 (warning) and 2 (error) are followed by a message up to ewo.L;
                        // the whole reply is consumed and thrown, so byte 1 followed by "no such
                        // file" and the terminator throws 1104 with "no such file".
                        if (this.inputBuffer.OK(0) == 1 || this.inputBuffer.OK(0) == 2)
                        {
                            end = this.inputBuffer.OW(ewo.L);

                            if (end > 0)
                            {
                                var message = ewa.Bq(this.inputBuffer.D(1, end));
                                int code = this.inputBuffer.OK(0) == 1 ? 1104 : 1103;
                                this.inputBuffer.g(0, end + 1);
                                throw new ewr(code, message);
                            }
                        }
                        else
                        {
                            // Any other first byte starts a plain line, returned without its
                            // terminator; an incomplete line stays buffered for a later pass.
                            end = this.inputBuffer.OW(ewo.L);

                            if (end > 0)
                            {
                                line = ewa.Bq(this.inputBuffer.D(0, end));
                                this.inputBuffer.g(0, end + 1);
                                break;
                            }
                        }
                    }
                }

                if (once) return line;
                // A false vJ() ends the wait with 1001 instead of looping on.
                if (this.e != null && !this.e.vJ())
                {
                    throw new ewr(1001, "Encountered error while waiting for packet: server disconnected.");
                }
            }

            return line;
        }

        /// <summary>
        /// Check the line cache for response codes requesting or denying permission.
        /// </summary>
        private void CheckResponse()
        {
            // Looks at one reply without waiting: a zero byte is consumed, a complete warning or
            // error reply is thrown as in ReadLine, and a complete plain line is dropped; an
            // incomplete reply is left for later.
            if (this.inputBuffer.j() > 0)
            {
                int end = -1;

                if (this.inputBuffer.OK(0) == 0)
                {
                    this.inputBuffer.g(0, 1);
                }
                else if (this.inputBuffer.OK(0) == 1 || this.inputBuffer.OK(0) == 2)
                {
                    end = this.inputBuffer.OW(ewo.L);

                    if (end > 0)
                    {
                        var message = ewa.Bq(this.inputBuffer.D(1, end));
                        int code = this.inputBuffer.OK(0) == 1 ? 1104 : 1103;
                        this.inputBuffer.g(0, end + 1);
                        throw new ewr(code, message);
                    }
                }
                else
                {
                    end = this.inputBuffer.OW(ewo.L);
                    if (end > 0)
                    {
                        this.inputBuffer.g(0, end + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Set or get the file time.
        /// </summary>
        /// <param name="path">The name of the file to use.</param>
        /// <param name="fromFile">True to read the file time; false to set the file time.</param>
        private void SyncFileTime(string path, bool fromFile)
        {
            if (fromFile)
            {
                // Reading clears both times first, so they stay 0 when preserveTimes is off.
                modifiedTime = accessedTime = 0;
                if (preserveTimes)
                {
                    if (new Bhq(path).pp())
                    {
                        // Check if the local file exists
                        Bhq file = new Bhq(path);
                        // The values of hs() or edz().D() are divided by 1000 and stored as
                        // seconds, and the access time is set equal to the modified time.
                        modifiedTime = (int)(file.hs() / (long)1000);
                        accessedTime = modifiedTime;
                    }
                    else
                    {
                        // Else use the current local system supplied date
                        modifiedTime = (int)(new edz().D() / (long)1000);
                        accessedTime = modifiedTime;
                    }
                }
            }
            else
            {
                try
                {
                    if (preserveTimes)
                    {
                        // The long operand makes the product 64-bit; an int product would overflow
                        // for anything above 2147483 seconds.
                        long millis = modifiedTime * (long)1000;
                        new Bhq(path).X(millis);
                    }
                }
                catch (Exception)
                {
                    // A failure to set the time is passed to e.Wp as 1105 and does not stop the
                    // transfer.
                    this.e.Wp(base.j, 1105, "Failed to set the file time.(file:" + path + ")");
                }
            }
        }
        #endregion
        #region Methods - events

        public override void rK(ete args)
        {
            byte[] data = args.dW();

            // During a download with receivingData set, incoming bytes are file data; otherwise
            // they are protocol replies and go to inputBuffer.
            if (xjo == 1 && receivingData)
            {
                //append to LocalFile
                try
                {
                    // count is capped at the bytes still expected, so with fileSize 100 and 90
                    // already written, a 16-byte packet writes 10.
                    int count = (int)System.Math.Min(fileSize - bytesTransferred, data.Length);

                    bytesTransferred += count;

                    lock (x)
                    {
                        if (this.activeStream != null)
                        {
                            this.activeStream.WQ(data, 0, count);
                        }
                    }

                    // Only the counted bytes go with the call to e.O; percent is -1 for an empty
                    // file and 25 for 50 of 200 bytes.
                    data = ewa.B(data, 0, count);
                    int percent = (fileSize != 0L) ? (int)((double)bytesTransferred / fileSize * (System.Double)100) : -1;
                    this.e.O(base.j, 1, currentLocalPath, currentRemoteFile, currentRemotePath, bytesTransferred, percent, data);

                    // Reaching fileSize clears receivingData, which lets step 4 of xv finish the
                    // file.
                    if (bytesTransferred >= fileSize)
                    {
                        receivingData = false;
                    }
                }
                catch (IOException ex)
                {
                    var message = "Cannot write LocalFile: " + ewr.n(ex);
                    this.e.Wp(base.j, 304, message);
                    // A write failure is passed to e.Wp as 304 and stored in base.A, and clearing
                    // receivingData stops xv waiting for more data.
                    base.A = new ewr(304, message);
                    receivingData = false;
                }
            }
            else
            {
                //simply cache it
                if (data.Length != 0)
                {
                    this.inputBuffer.Tp(data);
                }
            }
        }
        #endregion
        #region Methods - static

        /// <summary>
        /// Formats the provided Java timestamp to the format expected by the host.
        /// </summary>
        /// <param name="seconds">The timestamp to format.</param>
        /// <returns>the formatted timestamp data.</returns>
        private string FormatTime(int seconds)
        {
            // seconds * 1000L is a long product, so large second counts do not overflow before edz
            // receives milliseconds; the text uses month/day/year and a 24-hour clock.
            return new edz(seconds * 1000L).t("MM/dd/yyyy HH:mm:ss");
        }

        /// <summary>
        /// Appends each directory of the list to the root path.
        /// </summary>
        /// <param name="root">The path to start from.</param>
        /// <param name="dirs">The directories to append.</param>
        /// <param name="separator">The separator placed after each directory.</param>
        /// <returns>The combined path, ending in the separator.</returns>
        private static string BuildPath(string root, Bha dirs, char separator)
        {
            // Root "dl" with dirs [a, b] and '/' gives "dl/a/b/"; an empty list returns only what
            // WithSeparator gives for root.
            root = WithSeparator(root, separator);
            for (int index = 0; index < dirs.Count; index++)
            {
                root = root + dirs[index] + separator;
            }
            return root;
        }

        /// <summary>
        /// Checks if directory already ends in separator.
        /// </summary>
        /// <param name="path">An absolute or relative path for the file on the server.</param>
        /// <param name="separator">The separator to check.</param>
        /// <returns>A string containing the directory, ending in a separator.</returns>
        private static string WithSeparator(string path, char separator)
        {
            // A path ending in pathSeparator or '/' is returned unchanged whichever separator was
            // asked for, while "docs" with '/' gives "docs/".
            if (ewa.lP(path)) return "";
            char last = path[path.Length - 1];
            if (last == pathSeparator || last == '/') return path;
            return path + separator;
        }

        /// <summary>
        /// Checks that a name sent by the server is a single path element.
        /// </summary>
        /// <param name="name">The file or directory name to check.</param>
        /// <returns>True if the name contains no separator and is not "." or "..".</returns>
        private static bool IsPlainName(string name)
        {
            if (ewa.lP(name) || name == "." || name == "..") return false;
            // All three separators are checked, so a name containing '\' or '/' is refused
            // whatever the local separator is.
            return name.IndexOf('/') < 0 && name.IndexOf('\\') < 0 && name.IndexOf(pathSeparator) < 0;
        }

        private static string Quote(string path)
        {
            if (ewa.lP(path)) return path;
            // A path already wrapped in double quotes is returned as is, and quotes are added only
            // when the path contains a space or a backslash.
            if (path[0] == '"' && path[path.Length - 1] == '"') return path;
            if (path.IndexOf(' ') < 0 && path.IndexOf('\\') < 0) return path;
            return "\"" + path + "\"";
        }
        /// <summary>
        /// Finds if a file has a wildcard character in it.
        /// </summary>
        /// <param name="path">Path to be checked.</param>
        /// <returns>True if it has any of the wildcard character.</returns>
        private static bool HasWildcard(string path)
        {
            for (int index = 0; index < path.Length; index++)
            {
                char ch = path[index];
                // '?', '*' and '<' count as wildcards, so "a*.txt" returns true and "a.txt" false.
                if (ch == '?' || ch == '*' || ch == '<') return true;
            }

            return false;
        }

        private static int LastSeparator(string path)
        {
            // Either separator counts, so "a/b\c" gives 3, the later of the two, and a path with
            // neither gives -1.
            int backslash = path.LastIndexOf('\\');
            int slash = path.LastIndexOf('/');
            if (backslash > slash) slash = backslash;
            return slash;
        }

        private static string ParentPath(string path)
        {
            int index = LastSeparator(path);
            // A separator at index 0 gives the one-character root, no separator gives "", and a
            // separator right after a drive colon is kept, so C:\dir gives C:\; otherwise
            // "docs/a.txt" gives "docs".
            if (index == 0) return ewa.Bl(path, 0, 1);
            if (index == -1) return "";
            if (index > 1 && path[index - 1] == ':') return ewa.Bl(path, 0, index + 1);
            return ewa.Bl(path, 0, index);
        }

        private static string FileName(string path)
        {
            // "docs/a.txt" gives "a.txt", and a path with no separator is returned whole.
            int index = LastSeparator(path);
            if (index == -1)
            {
                return path;
            }
            else
            {

                return ewa.UM(path, index + 1);
            }
        }
        #endregion
    }
}
