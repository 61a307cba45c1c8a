/*
 * Runs an SCP transfer. Nd turns the stored options into an "scp -f" (download) or "scp -t"
 * (upload) command, and NA passes it with "exec" to the channel; ss or sc then drive the exchange.
 * Both are resumable state machines: v selects the direction, R holds the step within the current
 * file, and while j is true NQ() re-enters the matching one on each call; with j false each loops
 * to the end and throws any stored error. Bytes from each packet arrive through NQ(Kf), which
 * writes file data straight to localStream during a download and buffers everything else in
 * responseBuffer for ReadResponse and ConsumeResponse.
 */
using System;
using System.IO;

namespace alviVia
{
	internal sealed class JCY: JCh
	{
		/// <summary>
		/// recursive adds the r option in Nd, makes ss expect several files, and lets
		/// AddDirectoryFiles descend into subdirectories.
		/// </summary>
		public void Ne(bool value)
		{
			recursive = value;
		}
		
		/// <summary>
		/// Only consulted when several files are expected, and only for code 1104 replies read in
		/// download step 1.
		/// </summary>
		public void Nl(bool value)
		{
			ignoreFileErrors = value;
		}
		
		/// <summary>
		/// Adds the p option in Nd, makes sc send a T line before each file, and makes
		/// UpdateFileTimes read or apply times.
		/// </summary>
		public void NN(bool value)
		{
			preserveTimes = value;
		}
		
		/// <summary>
		/// Only SendNext reads this, as a count of timeout / 20 waits after each file header.
		/// </summary>
		public void Nm(int value)
		{
			timeout = value;
		}
		
		public void NT(string value)
		{
			remotePath = value;
		}
		
		/// <summary>
		/// Mode sent in D lines during an upload; a download replaces it with each received D mode.
		/// </summary>
		public void NO(string value)
		{
			dirPermissions = value;
		}
		
		/// <summary>
		/// When set, ss writes every received file to this stream instead of creating local files,
		/// and closes it at the end only if h.bJ() holds.
		/// </summary>
		public void Nv(JaJ value)
		{
			downloadStream = value;
		}
		
		public void NU(JaJ value)
		{
			uploadStream = value;
		}
		
		public bool P()
		{
			return recursive;
		}
		
		public bool u()
		{
			return ignoreFileErrors;
		}
		
		public bool n()
		{
			return preserveTimes;
		}
		
		public int o()
		{
			return timeout;
		}
		
		public string X()
		{
			return command;
		}
		
		public string g()
		{
			return FormatTime(modifiedTime);
		}
		
		public string a()
		{
			return FormatTime(accessTime);
		}
		
		public string q()
		{
			return remotePath;
		}
		
		public string V()
		{
			return remoteFile;
		}
		
		public string E()
		{
			return localFile;
		}
		
		public string F()
		{
			return dirPermissions;
		}
		
		public JaJ w()
		{
			return downloadStream;
		}
		
		public JaJ sP()
		{
			return uploadStream;
		}
		
		/// <summary>
		/// A single zero byte, which SCP uses to acknowledge each header and to end each uploaded
		/// file's data.
		/// </summary>
		private static byte[] acknowledgement = new byte[1];

		/// <summary>
		/// Local separator from Jox.fp(); local paths are built with it, and AppendSeparator and
		/// IsPlainEntryName accept it alongside '/'.
		/// </summary>
		private static char pathSeparator = Jox.fp();

		private bool overwrite = false;
		private bool recursive = false;
		private bool ignoreFileErrors = true;
		private bool preserveTimes = false;
		private bool ownsLocalStream = false;
		private bool receivingData = false;
		private int timeout = 20;
		private int modifiedTime = 0;
		private int accessTime = 0;
		/// <summary>
		/// Stays -1 until a C header or a queued item sets it; NQ(Kf) and SendNext compare
		/// bytesTransferred with it to end a file.
		/// </summary>
		private long fileSize = -1;
		private long bytesTransferred = 0;
		private string command = "";
		private string remotePath = "";
		private string remoteFile = "";
		private string localFile = "";
		private string filePermissions = "0600";
		private string dirPermissions = "0700";
		private string currentLocalFile = "";
		private string currentRemoteFile = "";
		private string currentRemotePath = "";
		/// <summary>
		/// Line read in download step 1, kept so step 2 can parse it on a later call.
		/// </summary>
		private string responseLine = "";
		private JaJ downloadStream = null;
		private JaJ uploadStream = null;
		private JaJ localStream = null;
		private Jqz responseBuffer = new Jqz();
		/// <summary>
		/// Names of the D entries currently open, pushed on D and popped on E; BuildPath joins them
		/// into local and remote paths.
		/// </summary>
		private Joi remoteDirs = new Joi();
		/// <summary>
		/// Null outside an upload; sc fills it on its first call, removes items from the front and
		/// sets it back to null at the end.
		/// </summary>
		private Joi uploadQueue = null;

		public JCY(string y): base(y)
		{
		}
		
		/// <summary>
		/// Example: download with preserveTimes and recursive, remotePath "/home" and remoteFile
		/// "x" gives "scp -fpr /home/x"; without those options it gives "scp -f /home/x".
		/// </summary>
		public void Nd(bool download)
		{
			string target = AppendSeparator(remotePath, '/') + remoteFile;
			string options = (download ? "-f" : "-t") + (preserveTimes ? "p" : "") + (recursive ? "r " : " ");
			// For an upload from a wildcard, or from a path for which Jox.fh() holds, the target
			// is cut to its directory plus '/', e.g. "/up/x" becomes "/up/", matching the
			// directory sc sends into.
			if (!download && uploadStream == null && (HasWildcards(localFile) || new Jox(localFile).fh()))
			{
				target = AppendSeparator(GetDirectory(target), '/');
			}
			command = "scp " + options + "" + QuoteIfNeeded(target);
		}
		
		public override void NK()
		{
			overwrite = false;
			recursive = false;
			ignoreFileErrors = true;
			preserveTimes = false;
			ownsLocalStream = false;
			receivingData = false;
			timeout = 20;
			modifiedTime = 0;
			accessTime = 0;
			fileSize = -1;
			bytesTransferred = 0;
			command = "";
			remotePath = "";
			remoteFile = "";
			localFile = "";
			currentLocalFile = "";
			currentRemoteFile = "";
			currentRemotePath = "";
			responseLine = "";
			filePermissions = "0600";
			dirPermissions = "0700";
			downloadStream = null;
			uploadStream = null;
			localStream = null;
			responseBuffer = new Jqz();
			remoteDirs = new Joi();
		}
		
		/// <summary>
		/// Copies settings, the command and stream references from another instance, which must be
		/// a JCY or the cast throws; per-file progress such as fileSize and remoteDirs is not
		/// copied.
		/// </summary>
		public override void IG(JCh y)
		{
			JCY other = (JCY)y;
			overwrite = other.overwrite;
			recursive = other.recursive;
			ignoreFileErrors = other.ignoreFileErrors;
			preserveTimes = other.preserveTimes;
			timeout = other.timeout;
			command = other.command;
			remotePath = other.remotePath;
			remoteFile = other.remoteFile;
			localFile = other.localFile;
			dirPermissions = other.dirPermissions;
			filePermissions = other.filePermissions;
			downloadStream = other.downloadStream;
			uploadStream = other.uploadStream;
			localStream = other.localStream;
		}
		
		/// <summary>
		/// Does nothing when j is false or v is 0; otherwise resumes the transfer started by ss or
		/// sc.
		/// </summary>
		public override async System.Threading.Tasks.Task NQ()
		{
			if (j)
			{
				if (v == 1)
				{
					await ss();
				}
				else if (v == 2)
				{
					await sc();
				}
			}
		}
		
		/// <summary>
		/// Sends whatever X() returns, so Nd must run first or the command is empty.
		/// </summary>
		public override async System.Threading.Tasks.Task NA(JCK channel)
		{
			await base.NA(channel);
			h.cK("SCP command: " + X());
			await channel.R(this, "exec", X());
		}
		
		/// <summary>
		/// Each pass of the loop advances ReceiveNext by one step; any exception is stored in x as
		/// a Jqo, passed to h.X and turns R to 5, so one cleanup path handles both finished and
		/// failed files.
		/// </summary>
		public async System.Threading.Tasks.Task<string> ss()
		{
			string remoteTarget = AppendSeparator(remotePath, '/') + remoteFile;
			bool multipleFiles = recursive || HasWildcards(remoteTarget);
			// Only the first call, with v still 0, resets remoteDirs and x, sets v to 1 so NQ()
			// resumes here, and sends the zero byte that lets the remote scp start sending
			// headers.
			if (v == 0)
			{
				remoteDirs.Clear();
				v = 1;
				x = null;
				if (j)
				{
					W = h.NW();
				}
				await UC(acknowledgement);
			}
			do
			{
				// Leaves when h is set and h.Ay() is false, when PD() holds, or when h.n() holds;
				// otherwise one step runs.
				if (!((h == null || h.Ay()) && !PD()) || h.n())
				{
					break;
				}
				// Once an error is stored no further steps run: Pe is called and h.bT awaited
				// until PD() holds.
				if (x != null)
				{
					await Pe();
					while (!PD())
					{
						await h.bT();
					}
					break;
				}
				try
				{
					await ReceiveNext(remoteTarget, multipleFiles);
				}
				catch (Exception ex)
				{
					if (ex is Jqo)
					{
						x = (Jqo)ex;
					}
					else
					{
						x = new Jqo(ex);
					}
					h.X(W, x.n(), x.S());
					R = 5;
				}
				// Step 5 ends a file: localStream.t() is awaited, a failure becoming code 304
				// unless an error is already stored; QN is called only when ownsLocalStream, so a
				// downloadStream stays open across files. R then returns to 0.
				if (R == 5)
				{
					if (localStream != null)
					{
						try
						{
							await localStream.t();
						}
						catch (IOException ex)
						{
							string message = "Cannot write LocalFile: " + Jqo.B(ex);
							h.X(W, 304, message);
							if (x == null)
							{
								x = new Jqo(304, message);
							}
						}
						if (ownsLocalStream)
						{
							try
							{
								localStream.QN();
							}
							catch (IOException)
							{
							}
						}
						localStream = null;
					}
					UpdateFileTimes(currentLocalFile, false);
					R = 0;
				}
			}
			while (!j);
			// With j true, completion is reported through h.m; with j false a stored error is
			// thrown instead, after v is reset to 0 if PD() held.
			bool fireEvents = j;
			Jqo error = x;
			if (PD())
			{
				if (downloadStream != null && h != null && h.bJ())
				{
					try
					{
						downloadStream.QN();
					}
					catch (IOException)
					{
					}
				}
				v = 0;
				if (fireEvents)
				{
					int code = error != null ? error.n() : 0;
					string description = error != null ? error.S() : "";
					h.m(W, code, description, localFile, remoteFile, remotePath);
				}
				M();
			}
			if (!fireEvents && error != null)
			{
				throw error;
			}
			return W;
		}
		
		/// <summary>
		/// Runs at most one pass per call, falling through while nothing needs waiting: 0 resets
		/// and returns, 1 reads a line, 2 parses it, 3 opens the local target, 4 waits for the
		/// data. Returning early leaves R as it is, so the next call repeats that step.
		/// </summary>
		private async System.Threading.Tasks.Task ReceiveNext(string remoteTarget, bool multipleFiles)
		{
			if (R == 0)
			{
				RestartReceive();
				return;
			}
			if (R == 1)
			{
				try
				{
					responseLine = await ReadResponse(false);
				}
				catch (Jqo ex)
				{
					// A code 1104 reply is only passed to h.X when ignoreFileErrors holds and
					// several files are expected; responseLine then keeps the value RestartReceive
					// gave it.
					if (ignoreFileErrors & multipleFiles && ex.n() == 1104)
					{
						if (h != null)
						{
							h.X(W, ex.n(), ex.S());
						}
					}
					else
					{
						throw new Jqo(ex.n(), ex.S());
					}
				}
				// A zero-byte acknowledgement comes back from ReadResponse as an empty line; if
				// JqY.bL accepts the line, R stays 1 and the next call reads again.
				if (JqY.bL(responseLine))
				{
					return;
				}
				// If PD() held after reading, one single-pass read drains what is buffered and the
				// step ends without parsing.
				if (PD())
				{
					try
					{
						await ReadResponse(true);
					}
					catch (Jqo ex)
					{
						if (ignoreFileErrors & multipleFiles && ex.n() == 1104)
						{
							h.X(W, ex.n(), ex.S());
						}
						else
						{
							throw new Jqo(ex.n(), ex.S());
						}
					}
					return;
				}
				R = 2;
			}
			if (R == 2)
			{
				// Example: "T100 0 200 0" sets modifiedTime to 100; the next "0" goes into
				// accessTime but leaves it zero, so "200" replaces it; the last "0" ends the scan.
				// Unparsable tokens are skipped.
				if (responseLine.StartsWith("T", StringComparison.Ordinal))
				{
					Joh tokens = new Joh(JqY.KW(responseLine, 1), " ", false);
					modifiedTime = 0;
					accessTime = 0;
					while (tokens.i())
					{
						string token = tokens.E();
						if (token.Trim().Length != 0)
						{
							try
							{
								if (modifiedTime == 0)
								{
									modifiedTime = int.Parse(token);
								}
								else if (accessTime == 0)
								{
									accessTime = int.Parse(token);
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
					}
					await UC(acknowledgement);
					RestartReceive();
					return;
				}
				// An E line closes the innermost D: the event gets the path with that directory
				// still in remoteDirs, then it is popped.
				if (responseLine.StartsWith("E", StringComparison.Ordinal))
				{
					currentRemotePath = BuildPath(GetDirectory(remoteTarget), remoteDirs, '/');
					currentLocalFile = BuildPath(localFile, remoteDirs, pathSeparator);
					h.cb(W, 1, currentLocalFile, "", currentRemotePath);
					remoteDirs.RemoveAt(remoteDirs.Count - 1);
					await UC(acknowledgement);
					RestartReceive();
					return;
				}
				// A header such as "C0644 1500 f.txt" is split at its first two spaces into
				// permissions "0644", size 1500 in base 10, and name "f.txt"; the name keeps any
				// further spaces.
				string header = responseLine.Trim();
				int space = header.IndexOf(' ');
				string permissions = JqY.UO(header, 1, space);
				header = JqY.KW(header, space + 1);
				space = header.IndexOf(' ');
				long size = JqY.Ks(JqY.UO(header, 0, space), 10);
				string name = JqY.KW(header, space + 1);
				// Rejecting empty, ".", ".." and any separator in D and C names keeps each
				// received entry one level inside the local target.
				if ((responseLine.StartsWith("D", StringComparison.Ordinal) || responseLine.StartsWith("C", StringComparison.Ordinal)) && !IsPlainEntryName(name))
				{
					throw new Jqo(1103, "SCP protocol error. Invalid file name: " + name);
				}
				if (responseLine.StartsWith("D", StringComparison.Ordinal))
				{
					remoteDirs.Add(name);
					currentRemotePath = BuildPath(GetDirectory(remoteTarget), remoteDirs, '/');
					currentLocalFile = BuildPath(localFile, remoteDirs, pathSeparator);
					dirPermissions = permissions;
					h.N(W, 1, currentLocalFile, "", currentRemotePath, new string[] { permissions });
					Jox directory = new Jox(currentLocalFile);
					directory.fd();
					await UC(acknowledgement);
					RestartReceive();
					return;
				}
				else if (responseLine.StartsWith("C", StringComparison.Ordinal))
				{
					currentRemotePath = BuildPath(GetDirectory(remoteTarget), remoteDirs, '/');
					currentRemoteFile = name;
					bool localIsDirectory = false;
					// With one expected file the local target is localFile, plus the remote name
					// when Jox.fh() holds for it; with several it is localFile, each open
					// directory, then the name, e.g. "out", [a] and "f.txt" give "out\a\f.txt"
					// when pathSeparator is '\'.
					if (!multipleFiles)
					{
						currentLocalFile = localFile;
						localIsDirectory = new Jox(currentLocalFile).fh();
					}
					if (multipleFiles | localIsDirectory)
					{
						currentLocalFile = BuildPath(localFile, remoteDirs, pathSeparator) + currentRemoteFile;
					}
					h.N(W, 1, currentLocalFile, currentRemoteFile, currentRemotePath, new string[] { permissions });
					fileSize = size;
					filePermissions = permissions;
				}
				else
				{
					throw new Jqo(1103, "SCP protocol error. " + JqY.KW(responseLine, 1));
				}
				// If h.n() holds here the step ends with R still 2.
				if (h.n())
				{
					return;
				}
				R = 3;
			}
			if (R == 3)
			{
				// With several files, a refused or unopenable target is passed to h.X, an error
				// reply is sent with SendError and the next header is awaited; with one file it is
				// thrown.
				localStream = downloadStream;
				if (localStream == null)
				{
					Jox target = new Jox(currentLocalFile);
					if (!overwrite && target.j())
					{
						string message = "Cannot download file: LocalFile exists and Overwrite is set to false.";
						if (multipleFiles)
						{
							h.X(W, 1102, message);
						}
						else
						{
							throw new Jqo(1102, message);
						}
						await SendError(message);
						RestartReceive();
						return;
					}
					IOException createError = null;
					try
					{
						localStream = new Jad(currentLocalFile, !overwrite);
					}
					catch (IOException ex)
					{
						createError = ex;
					}
					if (createError != null)
					{
						string message = "Cannot create file: " + Jqo.B(createError);
						if (multipleFiles)
						{
							h.X(W, 306, message);
						}
						else
						{
							throw new Jqo(306, message);
						}
						await SendError(message);
						RestartReceive();
						return;
					}
					// Marks the stream opened here so step 5 calls QN on it; a downloadStream
					// never gets this flag.
					ownsLocalStream = true;
				}
				// receivingData routes the following packets in NQ(Kf) into localStream; the zero
				// byte sent next asks for the file's contents.
				receivingData = true;
				await UC(acknowledgement);
				R = 4;
			}
			if (R == 4)
			{
				await h.bT();
				if (!h.Ay())
				{
					throw new Jqo(1001, "Encountered error while waiting for packet: server disconnected.");
				}
				// Step 4 waits until NQ(Kf) clears receivingData after fileSize bytes or a write
				// error; then the file's end is acknowledged and step 5 runs in the same pass of
				// ss.
				if (receivingData && x == null)
				{
					return;
				}
				await UC(acknowledgement);
				h.cb(W, 1, currentLocalFile, currentRemoteFile, currentRemotePath);
				R = 5;
			}
		}
		
		/// <summary>
		/// Clears per-file state and sets R to 1 so the next call reads a new header; remoteDirs
		/// and the parsed times are kept.
		/// </summary>
		private void RestartReceive()
		{
			ownsLocalStream = false;
			receivingData = false;
			fileSize = -1;
			bytesTransferred = 0;
			currentLocalFile = "";
			currentRemoteFile = "";
			currentRemotePath = "";
			responseLine = "";
			R = 1;
		}
		
		/// <summary>
		/// Upload driver built like ss: the first call, while uploadQueue is null, sets v to 2 and
		/// fills the queue; each later pass runs one SendNext step on the front item.
		/// </summary>
		public async System.Threading.Tasks.Task<string> sc()
		{
			if (uploadQueue == null)
			{
				string remoteTarget = AppendSeparator(remotePath, '/') + remoteFile;
				bool multipleFiles = false;
				v = 2;
				x = null;
				if (j)
				{
					W = h.NW();
				}
				uploadQueue = new Joi();
				// An uploadStream is sent as one item named after the last part of the remote
				// target; its size comes from Qe, left at its default if that throws, and h.bJ()
				// decides whether it is closed afterwards.
				if (uploadStream != null)
				{
					JCf item = new JCf();
					item.W = uploadStream;
					try
					{
						item.mpp = uploadStream.Qe();
					}
					catch (IOException)
					{
					}
					UpdateFileTimes("", true);
					item.d = "";
					item.w = GetFileName(remoteTarget);
					item.g = GetDirectory(remoteTarget);
					item.c = h.bJ();
					uploadQueue.Add(item);
				}
				else
				{
					string localDir = "";
					string pattern = "*";
					// A wildcard path splits into folder and pattern, e.g. "C:\data\*.txt" gives
					// "C:\data" and "*.txt"; a path for which Jox.fh() holds is sent whole with
					// pattern "*". Files then go into the directory of the remote target, e.g.
					// "/up/x" becomes "/up".
					if (HasWildcards(localFile))
					{
						multipleFiles = true;
						localDir = GetDirectory(localFile);
						pattern = GetFileName(localFile);
					}
					else
					{
						Jox local = new Jox(localFile);
						if (local.fh())
						{
							multipleFiles = true;
							localDir = localFile;
						}
					}
					if (multipleFiles)
					{
						remoteTarget = GetDirectory(remoteTarget);
						AddDirectoryFiles(pattern, localDir, remoteTarget);
					}
					else
					{
						AddFile(localFile, remoteTarget);
					}
				}
			}
			do
			{
				// An empty queue, as when nothing matched, ends the upload after Pe once PD()
				// holds.
				if (uploadQueue.Count == 0)
				{
					if (!PD())
					{
						await Pe();
						while (!PD())
						{
							await h.bT();
						}
					}
					break;
				}
				if (h.n())
				{
					break;
				}
				JCf item = (JCf)uploadQueue[0];
				try
				{
					await SendNext(item);
				}
				catch (Exception ex)
				{
					if (ex is Jqo)
					{
						x = (Jqo)ex;
					}
					else
					{
						x = new Jqo(ex);
					}
					h.X(W, x.n(), x.S());
					R = 5;
				}
				// Step 5 finishes the front item: its stream is closed only if item.c, it is
				// removed, and R returns to 0 for the next item.
				if (R == 5)
				{
					if (item.c)
					{
						try
						{
							item.W.QN();
						}
						catch (IOException)
						{
						}
					}
					uploadQueue.RemoveAt(0);
					if (uploadQueue.Count == 0)
					{
						await Pe();
						while (!PD())
						{
							await h.bT();
						}
					}
					R = 0;
				}
			}
			while (!j);
			bool fireEvents = j;
			Jqo error = x;
			// Setting uploadQueue back to null lets the next sc call start a new upload.
			if (PD())
			{
				v = 0;
				uploadQueue = null;
				if (fireEvents)
				{
					int code = error != null ? error.n() : 0;
					string description = error != null ? error.S() : "";
					h.T(W, code, description, localFile, remoteFile, remotePath);
				}
				M();
			}
			if (!fireEvents && error != null)
			{
				throw error;
			}
			return W;
		}
		
		private async System.Threading.Tasks.Task SendNext(JCf item)
		{
			// Once an error is stored every remaining item fails at once with it, so each is
			// passed to h.X, closed if owned and removed in turn.
			if (x != null)
			{
				throw x;
			}
			// Step 0 only loads the item's size; the header goes out on the next call.
			if (R == 0)
			{
				fileSize = item.mpp;
				bytesTransferred = 0;
				R = 1;
				return;
			}
			if (R == 1)
			{
				// Items with O set are the markers from AddDirectoryFiles: v true sends
				// "D<dirPermissions> 0 <name>", v false sends "E"; neither reads a reply, and both
				// go to step 5.
				if (item.O.Length > 0)
				{
					if (item.v)
					{
						string[] directoryModes = new string[] { dirPermissions };
						h.N(W, 0, item.d, "", item.w, directoryModes);
						await UC(JqY.UF("D" + directoryModes[0] + " 0 " + item.O + Jqf.f));
					}
					else
					{
						await UC(JqY.UF("E" + Jqf.f));
						h.cb(W, 0, item.d, "", item.w);
					}
					R = 5;
					return;
				}
				UpdateFileTimes(item.d, true);
				string[] fileModes = new string[] { filePermissions };
				h.N(W, 0, item.d, item.w, item.g, fileModes);
				// With preserveTimes the T line carries the modification time as both times, e.g.
				// "T100 0 100 0", and the reply must be accepted by JqY.bL.
				if (preserveTimes)
				{
					string times = "T" + modifiedTime + " 0 " + accessTime + " 0\n";
					await UC(JqY.UF(times));
					string timesReply = await ReadResponse(false);
					if (!JqY.bL(timesReply))
					{
						throw new Jqo(1103, "SCP protocol error. " + timesReply + ".");
					}
				}
				// With default permissions a 1500-byte "f.txt" gives "C0600 1500 f.txt";
				// filePermissions may instead hold the mode of a file received earlier.
				string header = "C" + fileModes[0] + " " + item.mpp + " " + item.w + Jqf.f;
				await UC(JqY.UF(header));
				string headerReply = await ReadResponse(false);
				if (!JqY.bL(headerReply))
				{
					throw new Jqo(1103, "SCP protocol error. " + headerReply + ".");
				}
				// Default timeout 20 gives one h.bT wait, 100 gives five, and anything below 20
				// gives none.
				for (int wait = 0; wait < timeout / 20; wait++)
				{
					await h.bT();
				}
				h.cU(0);
				bytesTransferred = 0;
				R = 4;
			}
			if (R == 4)
			{
				if (!h.Ay())
				{
					throw new Jqo(1001, "Encountered error while waiting for packet: server disconnected.");
				}
				try
				{
					// Any reply already buffered is handled before each chunk, so an error reply
					// stops the upload at the next chunk.
					ConsumeResponse();
				}
				catch (Jqo ex)
				{
					throw new Jqo(ex.n(), ex.S());
				}
				if (h.n())
				{
					return;
				}
				byte[] buffer = new byte[1024];
				int count = 0;
				try
				{
					count = await item.W.k(buffer, 0, buffer.Length);
				}
				catch (Exception)
				{
					throw;
				}
				// A count of zero still goes on, so a file that stops short of its declared size
				// sends nothing more; a negative count returns without sending, or ends the file
				// when its declared size is already sent, as for an empty file.
				if (count < 0)
				{
					if (bytesTransferred >= fileSize)
					{
						goto FileEnd;
					}
					return;
				}
				await o(buffer, 0, count);
				h.cU(0);
				bytesTransferred = bytesTransferred + count;
				// After every 262144 bytes in total, e.g. 256 full 1024-byte reads, NQ() is
				// awaited, which re-enters sc while j is true.
				if (bytesTransferred % 262144 == 0)
				{
					await NQ();
				}
				byte[] chunk = JqY.S(buffer, 0, count);
				// Example: 512 of 2048 bytes gives 25; a zero fileSize gives -1.
				int percent = fileSize != 0 ? (int)(((double)bytesTransferred / fileSize) * 100) : -1;
				h.W(W, 0, item.d, item.w, item.g, bytesTransferred, percent, chunk);
				// Until fileSize bytes are sent the step returns to read again; a 1500-byte file
				// goes as 1024 then 476, after which the zero byte ends it and a reply is awaited.
				if (bytesTransferred < fileSize)
				{
					return;
				}
				FileEnd:
				h.cb(W, 0, item.d, item.w, item.g);
				await UC(acknowledgement);
				await ReadResponse(false);
				R = 5;
			}
		}
		
		/// <summary>
		/// Appends files matching pattern and, when recursive, each subdirectory wrapped in a D
		/// marker before its contents and an E marker after, so the queue follows SCP nesting;
		/// subdirectories are skipped when recursive is false.
		/// </summary>
		private void AddDirectoryFiles(string pattern, string localDir, string remoteDir)
		{
			if (JqY.bL(localDir))
			{
				localDir = ".";
			}
			Jox directory = null;
			try
			{
				directory = new Jox(localDir).fO();
			}
			catch (IOException ex)
			{
				h.X(W, 303, "Cannot open LocalFile: " + Jqo.B(ex));
			}
			if (directory == null)
			{
				return;
			}
			string[] names = directory.fK();
			if (names == null)
			{
				return;
			}
			for (int index = 0; index < names.Length; index++)
			{
				string name = names[index];
				string localPath = AppendSeparator(localDir, pathSeparator) + name;
				string remoteItemPath = AppendSeparator(remoteDir, '/') + name;
				try
				{
					Jox entry = new Jox(localPath);
					if (entry.fh())
					{
						if (recursive)
						{
							JCf marker = new JCf();
							marker.d = localPath;
							marker.w = remoteItemPath;
							marker.O = name;
							marker.v = true;
							uploadQueue.Add(marker);
							AddDirectoryFiles(pattern, localPath, remoteItemPath);
							marker = new JCf();
							marker.d = localPath;
							marker.w = remoteItemPath;
							marker.O = name;
							marker.v = false;
							uploadQueue.Add(marker);
						}
					}
					else if (JoM.B(name, pattern, '/' != pathSeparator))
					{
						// JoM.B receives true as its third argument when pathSeparator is not '/'.
						AddFile(localPath, remoteItemPath);
					}
				}
				catch (Jqo ex)
				{
					// Code 1001 ends the walk by rethrowing; other Jqo errors for one entry go to
					// h.X and the next entry is tried.
					if (ex.n() == 1001)
					{
						throw ex;
					}
					h.X(W, ex.n(), ex.S());
				}
			}
		}
		
		/// <summary>
		/// Queues one local file with its own opened stream, marked by item.c for closing after
		/// sending; a path failing Jox.j() or failing to open is passed to h.X with 305 or 303 and
		/// skipped.
		/// </summary>
		private void AddFile(string localPath, string remoteItemPath)
		{
			Jox file = new Jox(localPath);
			if (!(file.j()))
			{
				h.X(W, 305, "Could not open file \"" + localPath + "\".");
			}
			else
			{
				JaJ stream = null;
				try
				{
					stream = new Jaw(localPath);
				}
				catch (IOException ex)
				{
					h.X(W, 303, "Cannot open LocalFile: " + Jqo.B(ex));
					return;
				}
				JCf item = new JCf();
				item.W = stream;
				item.d = localPath;
				item.w = GetFileName(remoteItemPath);
				item.g = GetDirectory(remoteItemPath);
				item.mpp = file.S();
				item.c = true;
				uploadQueue.Add(item);
			}
		}

		/// <summary>
		/// Builds the reply as 1, the message, then Jqf.p: the form ReadResponse turns into code
		/// 1104 when it receives one.
		/// </summary>
		private async System.Threading.Tasks.Task SendError(string message)
		{
			Jqz packet = new Jqz();
			packet.o(1);
			packet.C(message);
			packet.R(Jqf.p);
			await UC(packet.H());
		}

		/// <summary>
		/// Waits through h.bT for one complete reply: a leading zero byte is consumed and returns
		/// "", a leading 1 or 2 with text ending in Jqf.p throws code 1104 or 1103, and other text
		/// up to Jqf.p is returned. Partial replies stay buffered; once makes a single pass, and ""
		/// also comes back when PD() holds.
		/// </summary>
		private async System.Threading.Tasks.Task<string> ReadResponse(bool once)
		{
			string line = "";
			while (!PD() | once)
			{
				await h.bT();
				if (responseBuffer.D() > 0)
				{
					int end = -1;
					if (responseBuffer.nn(0) == 0)
					{
						responseBuffer.M(0, 1);
						break;
					}
					if (responseBuffer.nn(0) == 1 || responseBuffer.nn(0) == 2)
					{
						end = responseBuffer.z(Jqf.p);
						if (end > 0)
						{
							string message = JqY.Uj(responseBuffer.C(1, end));
							int code = responseBuffer.nn(0) == 1 ? 1104 : 1103;
							responseBuffer.M(0, end + 1);
							throw new Jqo(code, message);
						}
					}
					else
					{
						end = responseBuffer.z(Jqf.p);
						if (end > 0)
						{
							line = JqY.Uj(responseBuffer.C(0, end));
							responseBuffer.M(0, end + 1);
							break;
						}
					}
				}
				if (once)
				{
					return line;
				}
				if (h != null && !(h.Ay()))
				{
					throw new Jqo(1001, "Encountered error while waiting for packet: server disconnected.");
				}
			}
			return line;
		}
		
		/// <summary>
		/// Non-waiting form of ReadResponse for the upload loop: handles at most one buffered
		/// reply, dropping a zero byte or a complete text line and throwing for 1 or 2; an
		/// incomplete reply stays buffered.
		/// </summary>
		private void ConsumeResponse()
		{
			if (responseBuffer.D() <= 0)
			{
				return;
			}
			int end = -1;
			if (responseBuffer.nn(0) == 0)
			{
				responseBuffer.M(0, 1);
			}
			else if (responseBuffer.nn(0) == 1 || responseBuffer.nn(0) == 2)
			{
				end = responseBuffer.z(Jqf.p);
				if (end > 0)
				{
					string message = JqY.Uj(responseBuffer.C(1, end));
					int code = 0;
					if (responseBuffer.nn(0) == 1)
					{
						code = 1104;
					}
					else
					{
						code = 1103;
					}
					responseBuffer.M(0, end + 1);
					throw new Jqo(code, message);
				}
			}
			else
			{
				end = responseBuffer.z(Jqf.p);
				if (end > 0)
				{
					responseBuffer.M(0, end + 1);
					return;
				}
			}
		}
		
		/// <summary>
		/// With read true it loads the times to send, both zero unless preserveTimes, from Jox.t()
		/// or else NC().j(), divided by 1000; with read false it applies modifiedTime to a received
		/// file, any failure going to h.X as 1105.
		/// </summary>
		private void UpdateFileTimes(string path, bool read)
		{
			if (read)
			{
				modifiedTime = accessTime = 0;
				if (preserveTimes)
				{
					if (new Jox(path).j())
					{
						Jox file = new Jox(path);
						modifiedTime = (int)(file.t() / 1000);
						accessTime = modifiedTime;
					}
					else
					{
						modifiedTime = (int)(new NC().j() / 1000);
						accessTime = modifiedTime;
					}
				}
			}
			else
			{
				try
				{
					if (preserveTimes)
					{
						// 1000L makes the product long; 3000000 * 1000 would overflow int.
						long time = modifiedTime * 1000L;
						new Jox(path).B(time);
					}
				}
				catch (System.Exception)
				{
					h.X(W, 1105, "Failed to set the file time.(file:" + path + ")");
				}
			}
		}
		
		public override async System.Threading.Tasks.Task NQ(Kf packet)
		{
			byte[] data = packet.YW();
			if (v == 1 && receivingData)
			{
				try
				{
					// Example: fileSize 1500, 1024 already counted and a 600-byte packet give
					// count 476; the total reaches 1500 and receivingData is cleared.
					int count = (int) Math.Min(fileSize - bytesTransferred, data.Length);
					bytesTransferred = bytesTransferred + count;
					if (localStream != null)
					{
						await localStream.Al(data, 0, count);
					}
					data = JqY.S(data, 0, count);
					int percent = fileSize != 0 ? (int)(((double)bytesTransferred / fileSize) * 100) : -1;
					h.W(W, 1, currentLocalFile, currentRemoteFile, currentRemotePath, bytesTransferred, percent, data);
					if (bytesTransferred >= fileSize)
					{
						receivingData = false;
					}
				}
				catch (IOException ex)
				{
					// A write failure stores code 304 in x and clears receivingData, so step 4
					// ends and step 5 cleans up.
					string message = "Cannot write LocalFile: " + Jqo.B(ex);
					h.X(W, 304, message);
					x = new Jqo(304, message);
					receivingData = false;
				}
			}
			else
			{
				// Every non-empty packet outside file data goes to responseBuffer for the reply
				// readers.
				if (data.Length == 0)
				{
					return;
				}
				responseBuffer.R(data);
			}
		}
		
		private string FormatTime(int seconds)
		{
			// Times are whole seconds; without a T line they stay 0.
			NC nc = new NC(seconds * 1000L);
			return nc.S("MM/dd/yyyy HH:mm:ss");
		}
		
		private static string BuildPath(string basePath, Joi parts, char separator)
		{
			// Example: "out", [a, b] and '\' give "out\a\b\"; an empty base with no parts gives
			// "".
			basePath = AppendSeparator(basePath, separator);
			for (int index = 0; index < parts.Count; index++)
			{
				basePath = basePath + "" + (string) parts[index] + separator;
			}
			return basePath;
		}
		
		private static string AppendSeparator(string path, char separator)
		{
			if (JqY.bL(path))
			{
				return "";
			}
			char last = path[path.Length - 1];
			// Either separator counts as an ending, so "C:\d\" stays as is even when '/' is asked
			// for.
			if (last == pathSeparator || last == '/')
			{
				return path;
			}
			return path + "" + separator;
		}
		
		private static string QuoteIfNeeded(string path)
		{
			if (JqY.bL(path))
			{
				return path;
			}
			if (path[0] == '"' && path[path.Length - 1] == '"')
			{
				return path;
			}
			// Example: "my dir/f" becomes "\"my dir/f\""; an already quoted path or one with no
			// space or backslash is unchanged.
			if (path.IndexOf(' ') < 0 && path.IndexOf('\\') < 0)
			{
				return path;
			}
			return "\"" + path + "\"";
		}
		
		private static bool IsPlainEntryName(string name)
		{
			if (JqY.bL(name) || name == "." || name == "..")
			{
				return false;
			}
			return name.IndexOf('/') < 0 && name.IndexOf('\\') < 0 && name.IndexOf(pathSeparator) < 0;
		}
		
		private static bool HasWildcards(string path)
		{
			for (int index = 0; index < path.Length; index++)
			{
				// '?', '*' and '<' all count, so any of them makes uploads take the pattern path
				// and Nd cut the target.
				if (path[index] == '?' || path[index] == '*' || path[index] == '<')
				{
					return true;
				}
			}
			return false;
		}
		
		private static int LastSeparatorIndex(string path)
		{
			// Returns the later of the last '\' and '/', e.g. 3 for "a/b\c", or -1 when neither
			// occurs.
			int backslash = path.LastIndexOf('\\');
			int slash = path.LastIndexOf('/');
			if (backslash > slash)
			{
				slash = backslash;
			}
			return slash;
		}
		
		private static string GetDirectory(string path)
		{
			int index = LastSeparatorIndex(path);
			// Examples: "/a" gives "/", "C:\x" gives "C:\", "a/b" gives "a", and "b" gives "".
			if (index == 0)
			{
				return JqY.UO(path, 0, 1);
			}
			if (index == -1)
			{
				return "";
			}
			if (index > 1 && path[index - 1] == ':')
			{
				return JqY.UO(path, 0, index + 1);
			}
			return JqY.UO(path, 0, index);
		}
		
		private static string GetFileName(string path)
		{
			int index = LastSeparatorIndex(path);
			// Example: "/up/f.txt" gives "f.txt"; a path without a separator comes back whole.
			if (index == -1)
			{
				return path;
			}
			return JqY.KW(path, index + 1);
		}
	}
}
