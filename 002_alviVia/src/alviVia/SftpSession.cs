using System;
using nsoftware.IPWorksEDI;

namespace alviVia {
internal sealed partial class SftpSession : eB, JCJ {
    public int lgd = 0;
    private int sftpVersion = 3;
    private int transferMode = 0;
    private bool stateFlag1 = false;
    private bool stateFlag2 = false;
    private bool stateFlag3 = false;
    private int counterA = 0;
    private int counterB = 0;
    private int connectionState = 0;
    private JCt currentOperation = null;
    private bool settingEnabled = true;
    private string currentPath = "";
    private string remotePath = "";
    private string localPath = "";
    private string remoteFileName = "";
    private bool localFlag = true;
    private JaJ inputStream = null;
    private JaJ outputStream = null;
    private long startOffset = 0L;
    private long endOffset = 0L;
    private int bufferSize = 0;
    private byte[] lengthBuffer = null;
    private int readPosition = 0;
    private int bufferedLength = 0;
    private byte[] transferBuffer = null;
    private int bufferOffset = 0;
    private Joi pendingRequests = new Joi();
    private int requestCounter = 0;
    private int requestId = 0;
    private byte[] fileHandle = alviVia.JY.bil;
    private JCe cachedEntry = null;
    private string statusMessage = "";
    private Joi entries = new Joi();
    private bool syncOption = false;
    private bool optionA = false;
    private bool optionB = true;
    private bool optionC = false;
    private int queueDepth = 8;
    private JCr owner = null;
    private byte[] primaryBytes = alviVia.JY.bin;
    private byte[] secondaryBytes = alviVia.JY.L;
    private bool optionD = false;
    private bool optionE = true;
    private int modeA = 1;
    private Joi queue = new Joi();
    private int retryLimit = 5;
    private int modeB = 1;
    private int timeoutMillis = 2000;
    private string[] extensions = new string[0];
    private string textA = "";
    private string textB = "";
    private string textC = "";
    private long bytesTransferred = 0L;
    private long totalBytes = 0L;
    private JSr delegateClient = null;
    private bool optionF = false;
    private bool optionG = false;
    private bool optionH = true;
    private bool optionI = true;
    private bool useDelegate = false;
    private Jqo lastError = null;
    private bool optionJ = false;
    private bool optionK = true;
    private bool optionL = false;
    private bool optionM = false;
    private string textD = "";
    private long valueA = 0L;
    private long valueB = 0L;
    private JCe secondaryEntry = null;

    public SftpSession(object parent, object context) : base(parent, context) {
        if (parent is JCr) {
            owner = (JCr)parent;
        }

        // Reset runs after owner is taken, because Reset does not touch owner, delegateClient,
        // useDelegate or timeoutMillis.
        this.Reset();
        base.Y(false);
    }
    
    private void Reset() {
        lgd = 0;
        sftpVersion = 3;
        transferMode = 0;
        stateFlag1 = false;
        stateFlag2 = false;
        stateFlag3 = false;
        counterA = 0;
        counterB = 0;
        connectionState = 0;
        currentOperation = null;
        settingEnabled = true;
        this.currentPath = "";
        remotePath = "";
        localPath = "";
        remoteFileName = "";
        localFlag = true;
        startOffset = 0;
        endOffset = 0;
        bufferSize = 0;
        bytesTransferred = 0;
        totalBytes = 0;
        lengthBuffer = null;
        this.readPosition = 0;
        bufferedLength = 0;
        transferBuffer = null;
        bufferOffset = 0;
        // New collections are made instead of clearing the old ones, so a list handed out earlier
        // by P() keeps its old contents.
        pendingRequests = new Joi();
        requestCounter = 0;
        requestId = 0;
        fileHandle = alviVia.JY.bil;
        cachedEntry = null;
        statusMessage = "";
        entries = new Joi();
        syncOption = false;
        optionA = false;
        optionB = true;
        optionC = false;
        queueDepth = 8;
        primaryBytes = alviVia.JY.bin;
        secondaryBytes = alviVia.JY.L;
        optionD = false;
        optionE = true;
        modeA = 1;
        queue = new Joi();
        retryLimit = 5;
        modeB = 1;
        extensions = new string[0];
        textA = "";
        // Close failures are swallowed so Reset always finishes. The stream is dropped even if
        // closing it threw.
        if (inputStream != null) {
            try {
                inputStream.QN();
            }
            catch (System.IO.IOException) {
            }
            inputStream = null;
        }

        if (outputStream != null) {
            try {
                outputStream.QN();
            }
            catch (System.IO.IOException) {
            }
            outputStream = null;
        }

        // Reallocates the 4-byte length buffer that was nulled above.
        lengthBuffer = new byte[4];
        ((Md)this).a(true);
        o(true);
        // Replaces transferBuffer: bufferSize becomes 32768 and the buffer 33024 bytes.
        this.F(32768);
        ((JY)this).R("UTF-8");
    }
    public override void G(object value) {
        // A value that is not a JCr leaves the current owner in place.
        if (value is JCr) {
            owner = (JCr)value;
        }

        base.G(value);
    }
    public void o(string value) {
        localPath = value;
    }

    /// <summary>
    /// Returns the live collection, not a copy.
    /// </summary>
    public Joi P() {
        return entries;
    }

    public bool j() {
        return connectionState == 0;
    }

    public void V(bool value) {
        localFlag = value;
    }

    public bool M() {
        return localFlag;
    }

    public void F(int size) {
        // Clamps the block size to 4096..131072. The buffer gets 256 bytes more, and never less
        // than 32768: F(1000) gives 4096 and 32768, F(200000) gives 131072 and 131328.
        bufferSize = System.Math.Max(4096, System.Math.Min(size, 131072));
        int capacity = System.Math.Max(bufferSize + 256, 32768);
        transferBuffer = new byte[capacity];
    }

    public int R() {
        return bufferSize;
    }
    private string GetSecondaryText() {
        return JqY.UQ(secondaryBytes);
    }
    private void SetSecondaryText(string value) {
        secondaryBytes = JqY.Ux(value);
    }
    private string GetPrimaryText() {
        return JqY.UQ(primaryBytes);
    }
    private void SetPrimaryText(string value) {
        primaryBytes = JqY.Ux(value);
    }
    public void L(int mode) {
        // Only 0 and 1 are accepted. Any other value throws error 202 and leaves transferMode
        // unchanged.
        if (mode != 0 && !(mode == 1)) {
            throw new Jqo(202, "TransferMode must be either tmBinary or tmASCII.");
        }

        transferMode = mode;
    }

    public int C() {
        return transferMode;
    }

    public void j(bool value) {
        syncOption = value;
        // Keeps the delegate, when there is one, in step with this setting.
        if (delegateClient != null) delegateClient.M(value);
    }

    public bool a() {
        return syncOption;
    }

    public void k(string value) {
        remoteFileName = value;
    }

    public string B() {
        return remoteFileName;
    }

    public void E(string value) {
        // With the delegate active the path goes to it and remotePath keeps its old value. The
        // cached entry is cleared in both cases.
        if (useDelegate) delegateClient.aa(value); else remotePath = value;
        cachedEntry = null;
    }

    public string k() {
        if (useDelegate) return delegateClient.B(); else return remotePath;
    }

    public long S() {
        return startOffset;
    }

    public void w(long value) {
        startOffset = value;
    }

    public long z() {
        return endOffset;
    }

    public void g(long value) {
        endOffset = value;
    }
    public string wd() {
        if (useDelegate) return delegateClient.w(); else {
            return this.currentPath;
        }
    }

    public void YY(bool value) {
        settingEnabled = value;
    }

    public bool ww() {
        return settingEnabled;
    }
    /// <summary>
    /// Builds one readable log line for an SFTP packet, with the direction, type, request id, size
    /// and fields decoded for common types, plus an optional hex dump.
    /// </summary>
    public static string F(Kf packet, bool outgoing, bool includeDump, bool dumpData) {
        JaP text = new JaP();
        text.mQ("[SFTP] ");
        text.mQ(outgoing ? "Outgoing" : "Incoming");
        text.mQ(" packet type ");
        // Outgoing packets are read from offset 4, past their 4-byte length field; incoming ones
        // start at the type byte.
        int start = outgoing ? 4 : 0;
        string typeName = "------";
        // Masks to 0..255 so type bytes of 128 and up print as positive numbers.
        int type = packet.C(start) & 255;
        text.mQ("(" + type.ToString() + ")");
        // Pads after the type number so the colons line up, e.g. "(5)  : ", "(16) : ", "(101): ".
        text.mQ(type >= 100 ? ": " : type >= 10 ? " : " : "  : ");
        // Unknown types keep the "------" placeholder.
        switch ((byte)type) {
            case 1: {
                typeName = "SSH_FXP_INIT";
                break;
            }

            case 2: {
                typeName = "SSH_FXP_VERSION";
                break;
            }

            case 3: {
                typeName = "SSH_FXP_OPEN";
                break;
            }

            case 4: {
                typeName = "SSH_FXP_CLOSE";
                break;
            }

            case 5: {
                typeName = "SSH_FXP_READ";
                break;
            }

            case 6: {
                typeName = "SSH_FXP_WRITE";
                break;
            }

            case 7: {
                typeName = "SSH_FXP_LSTAT";
                break;
            }

            case 8: {
                typeName = "SSH_FXP_FSTAT";
                break;
            }

            case 9: {
                typeName = "SSH_FXP_SETSTAT";
                break;
            }

            case 10: {
                typeName = "SSH_FXP_FSETSTAT";
                break;
            }

            case 11: {
                typeName = "SSH_FXP_OPENDIR";
                break;
            }

            case 12: {
                typeName = "SSH_FXP_READDIR";
                break;
            }

            case 13: {
                typeName = "SSH_FXP_REMOVE";
                break;
            }

            case 14: {
                typeName = "SSH_FXP_MKDIR";
                break;
            }

            case 15: {
                typeName = "SSH_FXP_RMDIR";
                break;
            }

            case 16: {
                typeName = "SSH_FXP_REALPATH";
                break;
            }

            case 17: {
                typeName = "SSH_FXP_STAT";
                break;
            }

            case 18: {
                typeName = "SSH_FXP_RENAME";
                break;
            }

            case 19: {
                typeName = "SSH_FXP_READLINK";
                break;
            }

            case 20: {
                typeName = "SSH_FXP_SYMLINK";
                break;
            }

            case 101: {
                typeName = "SSH_FXP_STATUS";
                break;
            }

            case 102: {
                typeName = "SSH_FXP_HANDLE";
                break;
            }

            case 103: {
                typeName = "SSH_FXP_DATA";
                break;
            }

            case 104: {
                typeName = "SSH_FXP_NAME";
                break;
            }

            case 105: {
                typeName = "SSH_FXP_ATTRS";
                break;
            }

            case 200: {
                typeName = "SSH_FXP_EXTENDED";
                break;
            }

            case 201: {
                typeName = "SSH_FXP_EXTENDED_REPLY";
                break;
            }
        }

        text.mQ(typeName);
        Kf reader = new Kf(packet.k());
        reader.UT(start);
        // INIT and VERSION carry a version number where other packets carry a request id, so no id
        // is printed for them.
        if (packet.C(start) != 1 && !(packet.C(start) == 2)) {
            text.mQ(", RequestId: " + packet.w(start + 1).ToString());
        }

        text.mQ(", Size: " + (packet.B() - start).ToString());
        long length = 0L;
        long offset = 0L;
        byte[] handle = alviVia.JY.bil;
        switch (packet.C(start)) {
            case 5: {
                // The type byte and request id come before the handle, offset and length read
                // here.
                reader.F();
                reader.YD();
                handle = reader.YW();
                offset = reader.Yx();
                // Masks to the unsigned 32-bit length, so a field read as -1 prints as 4294967295.
                length = reader.YD() & 4294967295L;
                text.mQ(" (Offset=" + offset.ToString() + " Len=" + length.ToString() + " Handle=" + JqY.Uh(handle) + ")");
                break;
            }

            case 6: {
                reader.F();
                reader.YD();
                handle = reader.YW();
                offset = reader.Yx();
                length = reader.YD() & 4294967295L;
                text.mQ(" (Offset=" + offset.ToString() + " Len=" + length.ToString() + " Handle=" + JqY.Uh(handle) + ")");
                // Write payloads are hex-dumped only when dumpData is set, even if includeDump was
                // requested.
                if (!dumpData) includeDump = false;
                break;
            }

            case 17: {
                reader.F();
                reader.YD();
                text.mQ(" (Path=" + reader.UQ("UTF-8") + ")");
                break;
            }

            case 7: {
                reader.F();
                reader.YD();
                text.mQ(" (Path=" + reader.UQ("UTF-8") + ")");
                break;
            }

            case 103: {
                reader.F();
                reader.YD();
                text.mQ(" (Len=" + reader.YD().ToString() + ")");
                // Data replies follow the same rule as writes: no payload dump without dumpData.
                if (!dumpData) includeDump = false;
                break;
            }

            case 102: {
                reader.F();
                reader.YD();
                handle = reader.YW();
                text.mQ(" (Handle=" + JqY.Uh(handle) + ")");
                break;
            }

            case 3: {
                reader.F();
                reader.YD();
                text.mQ(" (Path=" + reader.UQ("UTF-8") + ")");
                break;
            }
        }

        if (includeDump) {
            JoP dump = new JoP();
            dump.j("\r\n");
            // The dump covers the packet from the type byte to its end, so the length prefix of
            // outgoing packets is left out.
            dump.wG(packet.h(start, packet.B() - start));
            text.mQ(dump.F());
        }

        return text.V();
    }

    public void w(Kf packet, bool outgoing) {
        // Packets are logged only above level 1, and hex dumps are added only above level 2.
        if (cG() > 1) {
            K(cG(), F(packet, outgoing, (cG() > 2), base.w()), "Info");
        }
    }
    private void SetCurrentPath(string value) {
        this.currentPath = value;
    }
    private bool IsInTransferState() {
        // True only when connectionState is 3, 4 or 8.
        return !(connectionState != 3 && connectionState != 4) || connectionState == 8;
    }
    protected internal override bool NA() {
        return base.NA() && !mfh;
    }
}

}
