/*
 * Drives one SSH connection that can run a shell session, a remote command, an SCP transfer or an
 * SFTP file operation, chosen by the integer in mmj (ChannelTypeName maps 0 to SShell, 1 to SExec,
 * 2 to SCP and 3 to Sftp). Public methods check mmj through RequireChannelType and then funnel
 * into RunOperation, which connects if needed and dispatches on a numeric operation code to one of
 * four persistent channel objects (mmk, h, mml, mmm) or to a freshly opened channel. Variants that
 * return a string register the result as an operation id in e, so tJ can cancel it and the
 * completion callbacks at the end remove it again. Named settings are read or written through the
 * U(Jqu) override, and connection and channel events are forwarded to mmo when it is set.
 */
using alviVia;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using nsoftware.IPWorksEDI;

namespace alviVia {
  internal sealed partial class JCK : AsyncSshClient, JCJ {
    /// <summary>
    /// Returns the mmi flag, which bv sets to true the first time it runs with mmj equal to 2.
    /// </summary>
    public bool n() {
        return mmi;
    }

    /// <summary>
    /// Builds a string id from this instance's hash code and a per-instance counter; with hash 123
    /// and a at 4, the call raises a to 5 and returns "123.5".
    /// </summary>
    public string NW() {
      a++;
      return String.Concat(GetHashCode().ToString(), ".", a.ToString());
    }

    public async Task t(string command) {
        await tU(command);
    }

    public async Task w(string command) {
        await t(command);
    }

    public async Task H(string remotePath) {
        await o(remotePath);
    }

    /// <summary>
    /// Acts only when mmj is 2 or 3; with any other channel type the call does nothing and reports
    /// nothing.
    /// </summary>
    public async Task o(string remotePath) {
        if (mmj == 2) {
            mml.NT(remotePath);
        }
        if (mmj == 3) {
            // Operation 9 is the only code that RunOperation does not auto-connect for, so with
            // mmj at 3 the path can be set before connecting.
            await RunOperation(9, remotePath);
        }
    }

    public async Task<string> j() {
        return await g();
    }

    /// <summary>
    /// With mmj at 3 the SFTP object is connected first when the client is connected, so the value
    /// returned by mmm.w() reflects that session; any other channel type yields an empty string.
    /// </summary>
    public async Task<string> g() {
        if (mmj == 2) {
            return mml.q();
        }
        if (mmj == 3) {
            if (Ay() && !mmm.S()) {
                await mmm.NA(this);
            }
            return mmm.w();
        }
        return "";
    }

    /// <summary>
    /// Sends raw bytes on the shell object when mmj is 0, otherwise on h; with mmj at 0 the shell
    /// object is connected first.
    /// </summary>
    public async Task C(byte[] data) {
        if (mmj == 0 && !mmk.S()) {
            await mmk.NA(this);
        }
        JCS channel;
        if (mmj != 0) channel = h; else channel = mmk;
        // A connected channel gets the bytes written asynchronously; otherwise they are handed to
        // F to be held by the channel object.
        if (channel.S()) {
            await channel.o(data, 0, data.Length);
        } else {
            channel.F(data);
        }
    }

    public async Task M(byte[] data) {
        await C(data);
    }

    public async Task B(string text) {
        // Converts the text with JqY.KN, using the value from ((JY)this).j() as the second
        // argument, then sends it through C.
        await C(JqY.KN(text, ((JY)this).j()));
    }

    public async Task F() {
        // Operation 17 stores its result in mmn, which R and B require; call this before updating
        // remote file attributes.
        RequireChannelType(3);
        await RunOperation(17, null);
    }

    /// <summary>
    /// Returns false without connecting when Ay() is false; otherwise operation 16 stores its
    /// outcome in V, and that value is returned.
    /// </summary>
    public async Task<bool> E() {
        RequireChannelType(3);
        if (!Ay()) {
            return false;
        }
        await RunOperation(16, null);
        return V;
    }

    public async Task<bool> w() {
        return await E();
    }

    /// <summary>
    /// Runs the base reset first, then calls NK on all four persistent channel objects so none
    /// keeps state from the previous session.
    /// </summary>
    public override async Task U() {
        await base.U();
        mmk.NK();
        h.NK();
        mml.NK();
        mmm.NK();
    }

    /// <summary>
    /// Handles named settings; in each branch setting.mx() selects the read path, which returns a
    /// string, while the other path stores a value from setting and returns an empty string; names
    /// not matched fall through to the base class.
    /// </summary>
    protected internal override async Task<string> U(Jqu setting) {
        if (setting.mQ("ShellPrompt")) {
            if (setting.mx()) return JqY.UQ(mmk.k());
            mmk.M(JqY.Ux(setting.mJ()));
            return "";
        }
        if (setting.mQ("ShellPromptExpression")) {
            if (setting.mx()) return mmk.X();
            mmk.L(setting.mJ());
            return "";
        }
        if (setting.mQ("UseTerminal")) {
            if (setting.mx()) {
                // Per-channel settings like this one act on mmk when mmj is 0 and on h when mmj is
                // 1; for other types a read falls through to the write lines and returns an empty
                // string.
                if (mmj == 0) return ((JCS)mmk).M().ToString() ?? "";
                if (mmj == 1) return h.M().ToString() ?? "";
            }
            if (mmj == 0) mmk.n(setting.mh());
            if (mmj == 1) h.n(setting.mh());
            return "";
        }
        if (setting.mQ("TerminalType")) {
            if (setting.mx()) {
                if (mmj == 0) return ((JCS)mmk).n();
                if (mmj == 1) return h.n();
            }
            if (mmj == 0) mmk.k(setting.mp());
            if (mmj == 1) h.k(setting.mp());
            return "";
        }
        if (setting.mQ("ExtraUserPrompt")) {
            if (setting.mx()) return JqY.UQ(mmk.j());
            mmk.S(JqY.Ux(setting.mJ()));
            return "";
        }
        if (setting.mQ("ExtraUser")) {
            if (setting.mx()) return JqY.UQ(mmk.w());
            mmk.C(JqY.Ux(setting.mJ()));
            return "";
        }
        if (setting.mQ("ExtraPasswordPrompt")) {
            if (setting.mx()) return JqY.UQ(mmk.L());
            mmk.Y(JqY.Ux(setting.mJ()));
            return "";
        }
        if (setting.mQ("ExtraPassword")) {
            if (setting.mx()) return JqY.UQ(mmk.n());
            mmk.w(JqY.Ux(setting.mJ()));
            return "";
        }
        // Only a read triggers the resize: when mmk.M() is true the shell object is connected if
        // needed and m is called with the values that TerminalWidth, TerminalHeight and
        // TerminalUsePixel read.
        if (setting.mQ("UpdateTerminalSize") && setting.mx()) {
            if (((JCS)mmk).M()) {
                if (!mmk.S()) {
                    await mmk.NA(this);
                }
                await m(mmk, mmk.u(), mmk.B(), mmk.H());
            }
            return "";
        }
        if (setting.mQ("StripANSI")) {
            // The setting reads as "True" whenever mmk.E() holds an object; writing true installs
            // a new JCw and writing false sets it to null.
            if (setting.mx()) return mmk.E() != null ? "True" : "False";
            if (setting.mh()) mmk.j(new JCw()); else mmk.j(null);
            return "";
        }
        if (setting.mQ("CommandEOL")) {
            JCS channel;
            // Like C, this picks the shell object only when mmj is 0 and h for every other channel
            // type.
            if (mmj != 0) channel = h; else channel = mmk;
            if (setting.mx()) return channel.F();
            channel.w(setting.mJ());
            return "";
        }
        if (setting.mQ("TerminalModes")) {
            if (setting.mx()) {
                // Reads bytes from the shell object as a sequence of opcode and value pairs,
                // stopping at opcode 0, and prints them as comma-separated "opcode=value" text
                // such as "53=1,54=0".
                Kf modes = new Kf(((JCS)mmk).k());
                int opcode;
                JaP text = new JaP();
                while ((opcode = modes.F()) != 0) {
                    if (text.B() > 0) {
                        text.mQ(",");
                    }
                    text.mQ(string.Concat(opcode.ToString(), "=", modes.YD().ToString()));
                }
                return text.V();
            }
            // Parses "code=value" pairs back into the encoded form; a code of 0 ends the loop
            // early, and a non-numeric or out-of-range code makes byte.Parse throw, as does a pair
            // with no value part.
            string[] pairs = JqY.F(setting.mJ(), ",", true);
            Kf encoded = new Kf();
            for (int i = 0; i < pairs.Length; i++) {
                string[] parts = JqY.F(pairs[i], "=", true);
                byte code = byte.Parse(parts[0]);
                if (code == 0) {
                    break;
                }
                encoded.UC(code);
                encoded.UA(int.Parse(parts[1]));
            }
            // A 0 terminator is always appended, so "53=1,0=9" and "53=1" both encode to code 53,
            // value 1, then 0.
            encoded.US(0);
            mmk.q(encoded.k());
            return "";
        }
        if (setting.mQ("EncodedTerminalModes")) {
            if (setting.mx()) {
                if (mmj == 0) return JqY.UQ(((JCS)mmk).k());
                if (mmj == 1) return JqY.UQ(((JCS)h).k());
            }
            if (mmj == 0) mmk.q(JqY.Ux(setting.mJ()));
            if (mmj == 1) h.q(JqY.Ux(setting.mJ()));
            return "";
        }
        if (setting.mQ("TerminalWidth")) {
            if (setting.mx()) {
                if (mmj == 0) return mmk.u().ToString() ?? "";
                if (mmj == 1) return h.u().ToString() ?? "";
            }
            if (mmj == 0) mmk.X(setting.mZ());
            if (mmj == 1) h.X(setting.mZ());
            return "";
        }
        if (setting.mQ("TerminalHeight")) {
            if (setting.mx()) {
                if (mmj == 0) return mmk.B().ToString() ?? "";
                if (mmj == 1) return h.B().ToString() ?? "";
            }
            if (mmj == 0) mmk.M(setting.mZ());
            if (mmj == 1) h.M(setting.mZ());
            return "";
        }
        if (setting.mQ("TerminalUsePixel")) {
            if (setting.mx()) {
                if (mmj == 0) return mmk.H().ToString() ?? "";
                if (mmj == 1) return h.H().ToString() ?? "";
            }
            if (mmj == 0) mmk.E(setting.mh());
            if (mmj == 1) h.E(setting.mh());
            return "";
        }
        if (setting.mQ("StdInFile") && !setting.mx()) {
            JCS channel;
            if (mmj != 0) channel = h; else channel = mmk;
            channel.L(setting.mJ());
            return "";
        }
        if (setting.mQ("CommandHasExited") && setting.mx()) {
            // Reads the exit state from h whatever mmj is, so the value is only meaningful after a
            // command ran through h.
            return h.R().ToString() ?? "";
        }
        if (setting.mQ("CloseStdIn")) {
            // The finally block makes ((Md)this).D() run even when closing stdin on h throws.
            try {
                await h.P();
            } finally {
                ((Md)this).D();
            }
            return "";
        }
        if (setting.mQ("RecursiveMode")) {
            if (setting.mx()) return mml.P().ToString() ?? "";
            mml.Ne(setting.mh());
            return "";
        }
        if (setting.mQ("DirectoryPermissions")) {
            if (setting.mx()) return mml.F();
            mml.NO(setting.mJ());
            return "";
        }
        if (setting.mQ("IgnoreWarning")) {
            if (setting.mx()) return mml.u().ToString() ?? "";
            mml.Nl(setting.mh());
            return "";
        }
        if (setting.mQ("ServerResponseWindow")) {
            if (setting.mx()) return mml.o().ToString() ?? "";
            mml.Nm(setting.mZ());
            return "";
        }
        if (setting.mQ("LastModifiedTime") && setting.mx()) {
            return mml.g();
        }
        if (setting.mQ("LastAccessedTime") && setting.mx()) {
            return mml.a();
        }
        // Applies to mml when mmj is 2 and to mmm when mmj is 3; other channel types return an
        // empty string on read and ignore the write.
        if (setting.mQ("PreserveFileTime")) {
            if (setting.mx()) {
                if (mmj == 2) return mml.n().ToString() ?? "";
                if (mmj == 3) return mmm.k().ToString() ?? "";
            }
            if (mmj == 2) mml.NN(setting.mh());
            if (mmj == 3) mmm.aT(setting.mh());
            return "";
        }
        if (setting.mQ("FileTimeFormat")) {
            if (setting.mx()) return mmm.GM();
            mmm.ar(setting.mp());
            return "";
        }
        if (setting.mQ("TransferMode")) {
            if (setting.mx()) return mmm.Gw().ToString() ?? "";
            mmm.k(setting.mZ());
            return "";
        }
        // The stored flag is the inverse of the setting: reading returns !mmm.n(), and writing
        // true calls aS(false).
        if (setting.mQ("DisableRealPath")) {
            if (setting.mx()) return (!mmm.n()).ToString() ?? "";
            mmm.aS(!setting.mh());
            return "";
        }
        if (setting.mQ("MaxFileData")) {
            if (setting.mx()) return mmm.GO().ToString() ?? "";
            mmm.g(setting.mZ());
            return "";
        }
        if (setting.mQ("ProtocolVersion")) {
            if (setting.mx()) return mmm.Ge().ToString() ?? "";
            mmm.S(setting.mZ());
            return "";
        }
        if (setting.mQ("IgnoreFileMaskCasing")) {
            if (setting.mx()) return mmm.R().ToString() ?? "";
            mmm.ap(setting.mh());
            return "";
        }
        if (setting.mQ("TransferredDataLimit")) {
            if (setting.mx()) return mmm.GD().ToString() ?? "";
            mmm.aU(setting.Ts());
            return "";
        }
        if (setting.mQ("ResetRemotePath")) {
            if (setting.mx()) return mmm.w();
            mmm.aM(setting.mJ());
            return "";
        }
        if (setting.mQ("LocalEOL")) {
            if (setting.mx()) return mmm.V() ?? "";
            mmm.E(setting.mp());
            return "";
        }
        if (setting.mQ("ServerEOL")) {
            if (setting.mx()) return mmm.u() ?? "";
            mmm.B(setting.mp());
            return "";
        }
        if (setting.mQ("RealTimeUpload")) {
            if (setting.mx()) return mmm.D().ToString() ?? "";
            mmm.aW(setting.mh());
            return "";
        }
        if (setting.mQ("RealTimeUploadAgeLimit")) {
            if (setting.mx()) return mmm.Gi().ToString() ?? "";
            mmm.aq(setting.mZ());
            return "";
        }
        // G holds the ignore list used by WZ; the value is split on commas when written and joined
        // with commas when read.
        if (setting.mQ("IgnoreEntries")) {
            if (setting.mx()) return JqY.Kv(G, ",");
            G = JqY.k(setting.mJ(), ",", true, false);
            return "";
        }
        if (setting.mQ("NegotiatedProtocolVersion") && setting.mx()) {
            return mmm.GJ().ToString() ?? "";
        }
        if (setting.mQ("AllowBackslashInName")) {
            if (setting.mx()) return mmm.M().ToString() ?? "";
            mmm.a(setting.mh());
            return "";
        }
        // This is a write that still returns a value: the result of mmm.n for the given path comes
        // back as the setting's string.
        if (setting.mQ("ReadLink") && !setting.mx()) {
            return await mmm.n(setting.mJ(), false);
        }
        if (setting.mQ("MaxOutstandingPackets")) {
            if (setting.mx()) return mmm.GB().ToString() ?? "";
            mmm.ad(setting.mZ());
            return "";
        }
        if (setting.mQ("FileMaskDelimiter")) {
            if (setting.mx()) return mmm.z();
            mmm.ak(setting.mp());
            return "";
        }
        // The new value is applied, and mmm.GT() called, only when it differs from the current
        // one, so writing the same value twice has no effect.
        if (setting.mQ("GetSymLinkAttrs")) {
            if (setting.mx()) return mmm.i().ToString() ?? "";
            if (mmm.i() != setting.mh()) {
                mmm.ax(setting.mh());
                mmm.GT();
            }
            return "";
        }
        if (setting.mQ("AttrAccessTime") && setting.mx()) {
            // Timestamps are formatted with the pattern from FileTimeFormat (mmm.GM()); without
            // attributes from mmm.GQ() the result is an empty string.
            return mmm.GQ() == null ? "" : JCB.t(mmm.GQ().r, mmm.GM(), "MM/dd/yyyy HH:mm:ss");
        }
        if (setting.mQ("AttrCreationTime") && setting.mx()) {
            return mmm.GQ() == null ? "" : JCB.t(mmm.GQ().mau, mmm.GM(), "MM/dd/yyyy HH:mm:ss");
        }
        if (setting.mQ("AttrFileType") && setting.mx()) {
            // Numeric attributes report "-1" when mmm.GQ() is null, while string attributes report
            // an empty string.
            if (mmm.GQ() != null) return mmm.GQ().G.ToString() ?? "";
            return "-1";
        }
        if (setting.mQ("AttrGroupId") && setting.mx()) {
            return mmm.GQ() == null ? "" : mmm.GQ().mas;
        }
        if (setting.mQ("AttrLinkCount") && setting.mx()) {
            if (mmm.GQ() != null) return mmm.GQ().e.ToString() ?? "";
            return "-1";
        }
        if (setting.mQ("AttrOwnerId") && setting.mx()) {
            return mmm.GQ() == null ? "" : mmm.GQ().mar;
        }
        if (setting.mQ("AttrPermission") && setting.mx()) {
            if (mmm.GQ() != null) return mmm.GQ().w.ToString() ?? "";
            return "-1";
        }
        if (setting.mQ("SftpServerExec")) {
            if (setting.mx()) return mmm.GG();
            mmm.aN(setting.mp());
            return "";
        }
        // The settings from here to the end act as commands: some run on read and take no
        // argument, others run on write and use the written value as their argument.
        if (setting.mQ("Append") && setting.mx()) {
            await o();
            return "";
        }
        if (setting.mQ("CreateFile") && !setting.mx()) {
            await k(setting.mJ());
            return "";
        }
        if (setting.mQ("DeleteFile") && !setting.mx()) {
            await n(setting.mJ());
            return "";
        }
        if (setting.mQ("Download") && setting.mx()) {
            await S();
            return "";
        }
        if (setting.mQ("Execute") && !setting.mx()) {
            await tU(setting.mJ());
            return "";
        }
        if (setting.mQ("ListDirectory") && setting.mx()) {
            await P();
            return "";
        }
        if (setting.mQ("MakeDirectory") && !setting.mx()) {
            await z(setting.mJ());
            return "";
        }
        if (setting.mQ("RemoveDirectory") && !setting.mx()) {
            await tt(setting.mJ());
            return "";
        }
        if (setting.mQ("RenameFile") && !setting.mx()) {
            await tw(setting.mJ());
            return "";
        }
        if (setting.mQ("UpdateFileAttributes") && setting.mx()) {
            await R();
            return "";
        }
        if (setting.mQ("Upload") && setting.mx()) {
            await i();
            return "";
        }
        return await base.U(setting);
    }

    /// <summary>
    /// Operation 31 appends asynchronously and returns an operation id; o below is the awaited form
    /// using code 30.
    /// </summary>
    public async Task<string> t() {
        RequireChannelType(3);
        return await RunOperation(31, null);
    }

    public async Task o() {
        RequireChannelType(3);
        await RunOperation(30, null);
    }

    /// <summary>
    /// Rejects an empty name with error 1107 before any connection is made; a null name would fail
    /// on the Length check instead.
    /// </summary>
    public async Task k(string remoteFile) {
        RequireChannelType(3);
        if (remoteFile.Length == 0) {
            throw new Jqo(1107, "You must set RemoteFile before attempting a download or upload.");
        }
        await RunOperation(10, remoteFile);
    }

    public async Task<string> q(string remoteFile) {
        RequireChannelType(3);
        if (remoteFile.Length == 0) {
            throw new Jqo(1107, "You must set RemoteFile before attempting a download or upload.");
        }
        return await RunOperation(11, remoteFile);
    }

    public async Task n(string remoteFile) {
        RequireChannelType(3);
        await RunOperation(12, remoteFile);
    }

    public async Task<string> i(string remoteFile) {
        RequireChannelType(3);
        return await RunOperation(13, remoteFile);
    }

    /// <summary>
    /// For SCP the missing inputs are reported through FireError and the method returns normally,
    /// while for SFTP a missing RemoteFile throws Jqo 1107; callers must handle both forms.
    /// </summary>
    public async Task S() {
        RequireChannelType(2, 3);
        if (mmj == 2) {
            // SCP needs a local target, either mml.w() or a non-empty mml.E(), and a remote file
            // or a remote path; both are checked before connecting.
            if (mml.w() == null && JqY.bL(mml.E())) {
                FireError(1101, "You must set LocalFile or DownloadStream before attempting to download.");
                return;
            }
            if (JqY.bL(mml.V()) && JqY.bL(mml.q())) {
                FireError(1101, "You must set RemoteFile or RemotePath before attempting a download or upload.");
                return;
            }
            await RunOperation(5, null);
        } else if (mmj == 3) {
            if (JqY.bL(mmm.B())) {
                throw new Jqo(1107, "You must set RemoteFile before attempting a download or upload.");
            }
            await RunOperation(26, null);
        }
    }

    /// <summary>
    /// Same checks as S, but it uses codes 6 and 27, which return an operation id, and returns an
    /// empty string whenever a check fails.
    /// </summary>
    public async Task<string> u() {
        RequireChannelType(2, 3);
        if (mmj == 2) {
            if (mml.w() == null && JqY.bL(mml.E())) {
                FireError(1101, "You must set LocalFile or DownloadStream before attempting to download.");
                return "";
            }
            if (JqY.bL(mml.V()) && JqY.bL(mml.q())) {
                FireError(1101, "You must set RemoteFile or RemotePath before attempting a download or upload.");
                return "";
            }
            return await RunOperation(6, null);
        }
        if (mmj == 3) {
            if (JqY.bL(mmm.B())) {
                throw new Jqo(1107, "You must set RemoteFile before attempting a download or upload.");
            }
            return await RunOperation(27, null);
        }
        return "";
    }

    public async Task P() {
        RequireChannelType(3);
        // The RemotePath check applies only when the SFTP object is already connected (mmm.S());
        // before connecting an empty path is allowed through.
        if (mmm.S() && mmm.w().Length == 0) {
            throw new Jqo(1106, "You must set RemotePath before attempting to list the directory.");
        }
        await RunOperation(24, null);
    }

    public async Task<string> M() {
        RequireChannelType(3);
        if (mmm.S() && mmm.w().Length == 0) {
            throw new Jqo(1106, "You must set RemotePath before attempting to list the directory.");
        }
        return await RunOperation(25, null);
    }

    public async Task z(string remotePath) {
        RequireChannelType(3);
        await RunOperation(20, remotePath);
    }

    public async Task<string> tv(string remotePath) {
        RequireChannelType(3);
        return await RunOperation(21, remotePath);
    }

    public async Task tt(string remotePath) {
        RequireChannelType(3);
        await RunOperation(22, remotePath);
    }

    public async Task<string> tx(string remotePath) {
        RequireChannelType(3);
        return await RunOperation(23, remotePath);
    }

    public async Task tw(string newName) {
        RequireChannelType(3);
        await RunOperation(14, newName);
    }

    public async Task<string> tG(string newName) {
        RequireChannelType(3);
        return await RunOperation(15, newName);
    }

    /// <summary>
    /// Stores attributes on whichever of mml or mmm matches mmj; nothing is awaited despite the
    /// async signature.
    /// </summary>
    public async Task tp(JaJ attributes) {
        if (mmj == 2) {
            mml.Nv(attributes);
        } else if (mmj == 3) {
            mmm.aJ(attributes);
        }
    }

    /// <summary>
    /// Throws 1100 when mmn is null, so F (operation 17) or another write to mmn must come first.
    /// </summary>
    public async Task R() {
        RequireChannelType(3);
        if (mmn == null) {
            throw new Jqo(1100, "FileAttributes must be set to a valid value before attempting to update remote file properties.");
        }
        await RunOperation(18, null);
    }

    public async Task<string> B() {
        RequireChannelType(3);
        if (mmn == null) {
            throw new Jqo(1100, "FileAttributes must be set to a valid value before attempting to update remote file properties.");
        }
        return await RunOperation(19, null);
    }

    /// <summary>
    /// The SCP upload checks the remote name before the local source, the reverse of S, and uses
    /// mml.sP() rather than mml.w() as the stream check.
    /// </summary>
    public async Task i() {
        RequireChannelType(2, 3);
        if (mmj == 2) {
            if (JqY.bL(mml.V()) && JqY.bL(mml.q())) {
                FireError(1101, "You must set RemoteFile or RemotePath before attempting a download or upload.");
                return;
            }
            if (mml.sP() == null && JqY.bL(mml.E())) {
                FireError(1101, "You must set LocalFile or DownloadStream before attempting to download.");
                return;
            }
            await RunOperation(7, null);
        } else if (mmj == 3) {
            if (JqY.bL(mmm.B())) {
                throw new Jqo(1107, "You must set RemoteFile before attempting a download or upload.");
            }
            await RunOperation(28, null);
        }
    }

    public async Task<string> z() {
        RequireChannelType(2, 3);
        if (mmj == 2) {
            if (JqY.bL(mml.V()) && JqY.bL(mml.q())) {
                FireError(1101, "You must set RemoteFile or RemotePath before attempting a download or upload.");
                return "";
            }
            if (mml.sP() == null && JqY.bL(mml.E())) {
                FireError(1101, "You must set LocalFile or DownloadStream before attempting to download.");
                return "";
            }
            return await RunOperation(8, null);
        }
        if (mmj == 3) {
            if (JqY.bL(mmm.B())) {
                throw new Jqo(1107, "You must set RemoteFile before attempting a download or upload.");
            }
            return await RunOperation(29, null);
        }
        return "";
    }

    public async Task tH(JaJ attributes) {
        if (mmj == 2) {
            mml.NU(attributes);
        } else if (mmj == 3) {
            mmm.ag(attributes);
        }
    }

    /// <summary>
    /// Commands for which JqY.bL is true return without connecting; otherwise code 1 runs on the
    /// shell object when mmj is 0, and code 3 on h when mmj is 1.
    /// </summary>
    public async Task tU(string command) {
        RequireChannelType(0, 1);
        if (JqY.bL(command)) return;
        if (mmj == 0) {
            await RunOperation(1, command);
        }
        if (mmj == 1) {
            await RunOperation(3, command);
        }
    }

    public async Task<string> to(string command) {
        RequireChannelType(0, 1);
        if (JqY.bL(command)) {
            return "";
        }
        if (mmj == 0) {
            return await RunOperation(2, command);
        }
        if (mmj == 1) {
            // After an asynchronous exec, the StdInFile value (h.L) and the data held by h.F are
            // cleared so the next command does not reuse them.
            string result = await RunOperation(4, command);
            h.L("");
            h.F(null);
            return result;
        }
        return "";
    }

    /// <summary>
    /// Central dispatcher; each public method maps to a code, and odd codes in the SFTP pairs (11,
    /// 13, 15 and so on) pass true to the underlying call and return an operation id.
    /// </summary>
    private async Task<string> RunOperation(int operation, object argument) {
        string result = "";
        JCh owner = null;
        // Every code except 9 connects first through r(true) when Ay() is false.
        if (operation != 9 && !Ay()) {
            await r(true);
        }
        // Codes 9 to 31 are SFTP work, so the SFTP object is connected here once the client is
        // connected, before the switch runs.
        if (operation >= 9 && operation <= 31 && !mmm.S() && Ay()) {
            await mmm.NA(this);
        }
        switch (operation) {
            case 1: {
                mmk.S((string)argument);
                if (!mmk.S()) {
                    await mmk.NA(this);
                }
                await mmk.q();
                break;
            }
            case 2: {
                // Codes 2, 4, 6 and 8 open a new channel through OpenChannel, pass the persistent
                // object of the same kind to IG, and make the new channel the owner of the
                // returned id.
                JCC shell = (JCC)(object)OpenChannel(0);
                shell.IG(mmk);
                shell.S((string)argument);
                ((JCh)shell).n(true);
                if (!shell.S()) {
                    await shell.NA(this);
                }
                result = await shell.q();
                owner = shell;
                break;
            }
            case 3: {
                h.S((string)argument);
                if (!h.S()) {
                    await h.NA(this);
                }
                await h.k();
                break;
            }
            case 4: {
                JCu exec = (JCu)(object)OpenChannel(1);
                exec.IG(h);
                exec.S((string)argument);
                ((JCh)exec).n(true);
                if (!exec.S()) {
                    await exec.NA(this);
                }
                result = await exec.k();
                owner = exec;
                break;
            }
            case 5: {
                // For SCP, Nd(true) comes with the download path (ss) and Nd(false) with the
                // upload path (sc).
                mml.Nd(true);
                if (!mml.S()) {
                    await mml.NA(this);
                }
                await mml.ss();
                break;
            }
            case 6: {
                JCY scp = (JCY)(object)OpenChannel(2);
                scp.IG(mml);
                scp.Nd(true);
                scp.n(true);
                if (!scp.S()) {
                    await scp.NA(this);
                }
                result = await scp.ss();
                owner = scp;
                break;
            }
            case 7: {
                mml.Nd(false);
                if (!mml.S()) {
                    await mml.NA(this);
                }
                await mml.sc();
                break;
            }
            case 8: {
                JCY scp = (JCY)(object)OpenChannel(2);
                scp.IG(mml);
                scp.Nd(false);
                scp.n(true);
                if (!scp.S()) {
                    await scp.NA(this);
                }
                result = await scp.sc();
                owner = scp;
                break;
            }
            case 9:
                await mmm.av((string)argument);
                // Clearing f after a path change, and before each listing in case 24, keeps
                // directory entries collected by WZ from mixing between directories.
                f.Clear();
                break;
            case 10:
            case 11:
                mmm.aa((string)argument);
                result = await mmm.ah(operation == 11);
                owner = mmm;
                break;
            case 12:
            case 13:
                mmm.aa((string)argument);
                result = await mmm.NM(operation == 13);
                owner = mmm;
                break;
            case 14:
            case 15:
                result = await mmm.B((string)argument, operation == 15);
                owner = mmm;
                break;
            case 16:
                V = await mmm.NW(false);
                break;
            case 17:
                mmn = await mmm.Nx(false);
                break;
            case 18:
            case 19:
                result = await mmm.D(mmn, operation == 19);
                owner = mmm;
                break;
            case 20:
            case 21:
                result = await mmm.k((string)argument, operation == 21);
                owner = mmm;
                break;
            case 22:
            case 23:
                result = await mmm.i((string)argument, operation == 23);
                owner = mmm;
                break;
            case 24:
            case 25:
                f.Clear();
                result = await mmm.NJ(operation == 25);
                owner = mmm;
                break;
            case 26:
            case 27:
                result = await mmm.NE(operation == 27);
                owner = mmm;
                break;
            case 28:
            case 29:
            case 30:
            case 31:
                // The first flag is true for 28 and 29 and the second for 29 and 31: 28 gives
                // (true,false), 29 (true,true), 30 (false,false) and 31 (false,true).
                result = await mmm.R(operation == 28 || operation == 29, operation == 31 || operation == 29);
                owner = mmm;
                break;
        }
        // A non-empty result with an owner is recorded in e under the result string; the callbacks
        // further down remove it when the operation ends.
        if (owner != null && !JqY.bL(result)) {
            Jq.l(e, result, new JCq(result, owner));
        }
        return result;
    }

    /// <summary>
    /// Looks up a pending id in e; SFTP operations are canceled through mmm.aB, others get error
    /// 1040 on their owner, and unknown ids are ignored.
    /// </summary>
    public async Task tJ(string operationId) {
        JCq operation = (JCq)Jq.O(e, operationId);
        if (operation != null) {
            if (operation.S is JSr) {
                mmm.aB(operationId);
            } else {
                operation.S.n(1040, "Operation has been canceled.");
            }
        }
    }

    private string ChannelTypeName(int channelType) {
      switch (channelType) {
        case 1: return "SExec";
        case 0: return "SShell";
        case 2: return "SCP";
        case 3: return "Sftp";
        default: return "Unknown";
      }
    }

    /// <summary>
    /// -1 stands for no alternative type, so only the single given type passes.
    /// </summary>
    private void RequireChannelType(int channelType) {
        this.RequireChannelType(channelType, -1);
    }

    /// <summary>
    /// With mmj at 0, RequireChannelType(2, 3) throws 1039 with "A channel of type 'SCP' or 'Sftp'
    /// is required but does not exist. Set ChannelType and try again."
    /// </summary>
    private void RequireChannelType(int channelType, int alternativeType) {
        if (channelType == mmj || alternativeType == mmj) return;
        string message = "This operation cannot be completed with the selected ChannelType. A channel of type '";
        message += ChannelTypeName(channelType);
        if (alternativeType != -1) {
          message += "' or '";
          message += ChannelTypeName(alternativeType);
        }
        message += "' is required but does not exist. Set ChannelType and try again.";
        throw new Jqo(1039, message);
    }

    /// <summary>
    /// Logs packets only when cG() is above 1 and passes true as the third argument to
    /// AsyncSftpSession.F when it is above 2.
    /// </summary>
    public void F(Kf data, bool outgoing) {
      if (cG() > 1) {
        K(cG(), AsyncSftpSession.F(data, outgoing, cG() > 2, base.w()), "Info");
      }
    }

    /// <summary>
    /// After the base step, the four persistent channel objects are registered in mci under their
    /// L() keys, alongside the channels OpenChannel adds.
    /// </summary>
    protected internal override async Task d() {
        await base.d();
        Jq.l(mci, ((JCt)mmk).L(), mmk);
        Jq.l(mci, ((JCt)h).L(), h);
        Jq.l(mci, mml.L(), mml);
        Jq.l(mci, mmm.L(), mmm);
    }

    /// <summary>
    /// For SCP and SFTP a flag (mmi or L) makes the shutdown run once; SFTP also skips it when Ay()
    /// is false, and other channel types call cd directly.
    /// </summary>
    public override async Task bv() {
        if (mmj == 2) {
            if (mmi) return;
            mmi = true;
            Jq.r(biz);
            await bT();
        } else if (mmj == 3) {
            if (!Ay()) return;
            if (L) return;
            L = true;
            Jq.r(biz);
            await base.cd();
        } else {
            await cd();
        }
    }

    /// <summary>
    /// Errors from cT(0) are caught and handed to every channel through n instead of being thrown,
    /// so each channel still gets its chance to finish.
    /// </summary>
    public override async Task bU() {
        Jqo error = null;
        try {
            await cT(0);
        } catch (Jqo ex) {
            error = ex;
        }
        // Keys are enumerated from mci but the channels are looked up in the collection returned
        // by JH(), where cA stores SCP channels.
        var channels = JH();
        Joi closed = new Joi();
        System.Collections.IEnumerator keys = Jq.J(mci);
        while (keys.MoveNext()) {
            string key = (string)keys.Current;
            JCh channel = (JCh)Jq.O(channels, key);
            if (error != null) channel.n(error.n(), error.S());
            if (channel is JCu) {
                if (channel.n() && channel.g() != 0) {
                    await channel.NQ();
                }
            } else if (channel is JCC) {
                if (channel.n()) {
                    await channel.NQ();
                }
            } else if (channel is JCY) {
                if (channel.n()) {
                    await channel.NQ();
                    // SCP channels whose PD() is true and whose S() is false are collected here
                    // and removed from mci only after enumeration ends, since changing mci during
                    // enumeration would disturb the loop.
                    if (channel.PD() && !channel.S()) closed.Add(channel.L());
                }
            } else if (channel is JSr) {
                if (!channel.PD()) {
                    await channel.NQ();
                }
            }
        }
        for (int index = closed.Count - 1; index >= 0; index--) {
            mci.Remove(closed[index]);
        }
    }

    /// <summary>
    /// Before the base call, every pending operation in e is canceled through tJ and bU is run
    /// until e is empty, with Jor.B used on each task.
    /// </summary>
    public override void m(bool force) {
      if (Jq.h(e) > 0) {
        System.Collections.IEnumerator keys = Jq.J(e);
        while (keys.MoveNext()) {
          string key = (string) keys.Current;
          Jor.B(tJ(key));
        }
        while (Jq.h(e) > 0) Jor.B(bU());
      }
      base.m(force);
    }

    /// <summary>
    /// SCP channels are also registered in JH() under their L() key, which makes them visible to
    /// bU's lookup.
    /// </summary>
    protected internal override async Task cA(JCt channel) {
        if (channel is JCY) Jq.l(JH(), channel.L(), channel);
        ((JCh)(object)channel).NI();
    }

    protected internal override async Task Q(JCt channel, Kf data) {
        await ((JCh)(object)channel).NQ(data);
    }

    protected internal override async Task Qs(JCt channel, Kf data) {
        await ((JCh)(object)channel).NK(data);
    }

    protected internal override void Q(JCt channel, string type, Kf data, bool[] handled) {
        ((JCh)(object)channel).As(type, data, handled);
    }

    /// <summary>
    /// Probes ids from mcj upward, wrapping modulo JC(); with mcj 5, JC() 8 and ids 5 and 6 taken,
    /// id 7 is chosen, and returning to mcj throws 1020.
    /// </summary>
    private JCh OpenChannel(int channelType) {
      int channelId = mcj;
      while (Jq.O(mci, channelId.ToString() ?? "") != null) {
        channelId = (channelId + 1) % JC();
        if (channelId == mcj) {
          throw new Jqo(1020, "No channels available.");
        }
      }
      // Storing the chosen id in mcj makes the next call start probing from it.
      mcj = channelId;
      OY("Attempting to open \"session\" channel [" + channelId + "].");
      JCh channel = null;
      switch (channelType) {
        case 0: channel = new JCC(channelId.ToString() ?? ""); break;
        case 1: channel = new JCu(channelId.ToString() ?? ""); break;
        case 2: channel = new JCY(channelId.ToString() ?? ""); break;
        case 3: channel = new JSr(channelId.ToString() ?? ""); break;
      }
      // The channel is set up and added to mci before being returned, so its id stays taken until
      // it is removed from mci.
      channel.t(channelId, Jt(), JG());
      Jq.l(mci, channelId.ToString() ?? "", channel);
      return channel;
    }

    public override async Task A(int count, string text) {
        if (mmo != null) {
            mmo.I(count, text);
        }
    }

    public override void W(string connectionId, int code, string message, string detail) {
        if (mmo != null) {
            mmo.Y(connectionId, code, message);
        }
    }

    /// <summary>
    /// For SFTP, mmm.Gn() and ((JCh)mmm).M() run before the event is passed on, whether or not mmo
    /// is set.
    /// </summary>
    public override async Task W(int count, string text) {
        if (mmj == 3) {
            mmm.Gn();
            ((JCh)mmm).M();
        }
        if (mmo != null) {
            mmo.f(count, text);
        }
    }

    public override void FireError(int code, string description) {
        if (mmo != null) {
            mmo.s("", code, description, "", "");
        }
    }

    public void X(string id, int code, string description) {
        if (mmo != null) {
            mmo.s(id, code, description, "", "");
        }
    }

    public void cc(string id, int code, string description, string first, string second) {
        if (mmo != null) {
            mmo.s(id, code, description, first, second);
        }
    }

    public void w(string id, JCt channel, byte[] data) {
        if (mmo != null) {
            mmo.e(id, data);
        }
    }

    public void n(string id, JCt channel, byte[] data) {
        if (mmo != null) {
            mmo.v(id, data);
        }
    }

    /// <summary>
    /// Entries whose o() value equals any G item lowercased with the invariant culture are dropped;
    /// entry.o() itself is not lowercased, so an entry name with capitals is not matched.
    /// </summary>
    public void WZ(string id, Kv entry) {
      for (int index = 0; index < G.Length; index++) {
        if (entry.o().Equals(G[index].ToLower(CultureInfo.InvariantCulture))) {
          return;
        }
      }
      // Only entries that pass the filter are added to f, the list that paths and listings clear.
      f.Add(entry);
      if (mmo != null) {
        mmo.A(id, entry.B(), entry.o(), entry.V(), entry.F(), entry.P(), entry.j());
      }
    }

    public void cb(string id, int code, string first, string second, string third) {
        if (mmo != null) {
            mmo.c(id, code, first, second, third);
        }
    }

    public void N(string id, int code, string first, string second, string third, string[] values) {
        if (mmo != null) {
            mmo.s(id, code, first, second, third, values);
        }
    }

    public void W(string id, int code, string first, string second, string third, long size, int kind, byte[] data) {
        if (mmo != null) {
            bool[] handled = new bool[1];
            mmo.A(id, code, first, second, third, size, kind, data, handled);
        }
    }

    public void A(string id, int code, string first, string second, string third, long size, int kind, byte[] data, bool[] handled) {
        if (mmo != null) {
            mmo.A(id, code, first, second, third, size, kind, data, handled);
        }
    }

    /// <summary>
    /// This and the following callbacks remove the id from e before notifying mmo, so tJ no longer
    /// finds a finished operation.
    /// </summary>
    public void n(string id, int code, string description, int status) {
        e.Remove(id);
        if (mmo != null) {
            mmo.b(id, code, description, status);
        }
    }

    public void m(string id, int code, string first, string second, string third, string fourth) {
        e.Remove(id);
        if (mmo != null) {
            mmo.c(id, code, first, second, third, fourth);
        }
    }

    public void T(string id, int code, string first, string second, string third, string fourth) {
        e.Remove(id);
        if (mmo != null) {
            mmo.b(id, code, first, second, third, fourth);
        }
    }

    public void O(string id, int code, string first, string second, string third, string fourth) {
        e.Remove(id);
        if (mmo != null) {
            mmo.A(id, code, first, second, third, fourth);
        }
    }

    public void cA(string id, int code, string first, string second, string third) {
        e.Remove(id);
        if (mmo != null) {
            mmo.b(id, code, first, second, third);
        }
    }

    public void cW(string id, int code, string first, string second, string third) {
        e.Remove(id);
        if (mmo != null) {
            mmo.A(id, code, first, second, third);
        }
    }

    public void Ab(string id, int code, string first, string second) {
        e.Remove(id);
        if (mmo != null) {
            mmo.v(id, code, first, second);
        }
    }

    public void AA(string id, int code, string first, string second) {
        e.Remove(id);
        if (mmo != null) {
            mmo.l(id, code, first, second);
        }
    }

    public void cQ(string id, int code, string first, string second, string third) {
        e.Remove(id);
        if (mmo != null) {
            mmo.W(id, code, first, second, third);
        }
    }

    public void v(string id, int code, string first, string second, string third, string fourth) {
        e.Remove(id);
        if (mmo != null) {
            mmo.W(id, code, first, second, third, fourth);
        }
    }

    public void cK(string id, int code, string first, string second, string third) {
        e.Remove(id);
        if (mmo != null) {
            mmo.Q(id, code, first, second, third);
        }
    }

    /// <summary>
    /// Delegates to bU, the same step m(bool) repeats while operations are pending.
    /// </summary>
    public override Task m() {
        return bU();
    }
  }
}
