using System;
using System.IO;

namespace alviVia
{
    /// <summary>
    /// Where a received payload is written (the last stage of eor and the plain payloads of SyncAs2ReceiverEngine): to the stream
    /// given, else to a file in the directory given (named by the payload's Content-Disposition filename or
    /// Content-Type name, else a new name), else kept in memory (B). M() is the payload's content type, w() its
    /// headers, g() the file written (or the name the headers give). A log stream gets a copy of the data.
    /// </summary>
    internal sealed class eoS : BSi
    {
        private readonly string directory;
        private readonly string headers;
        private readonly bool parse;
        private readonly BSi log;
        private readonly BSi target;
        private readonly eaf owner;
        private readonly string rawHeaders;
        private readonly int nameSource;
        private readonly MemoryStream memory = new MemoryStream();
        private FileStream file;
        private string fileName = "";

        public eoS(string directory, string headers, bool parse, BSi log, BSi target, eaf owner)
            : this(directory, headers, parse, log, target, owner, "", 0)
        {
        }

        public eoS(string directory, string headers, bool parse, BSi log, BSi target, eaf owner, string rawHeaders, int nameSource)
        {
            this.directory = directory ?? "";
            this.headers = headers ?? "";
            this.parse = parse;
            this.log = log;
            this.target = target;
            this.owner = owner;
            this.rawHeaders = rawHeaders ?? "";
            this.nameSource = nameSource;
            fileName = Name();
        }

        private string Name()
        {
            Bha list = new Bha();
            eLh.n(list, headers);
            string name = exP.g(exP.B(eLh.S(list, "Content-Disposition")), "filename");
            if (ewa.lP(name)) name = exP.g(exP.B(eLh.S(list, "Content-Type")), "name");
            return name == null ? "" : name.Trim('"');
        }

        public override void WQ(byte[] data, int offset, int length)
        {
            if (log != null) log.WQ(data, offset, length);
            if (target != null)
            {
                target.WQ(data, offset, length);
                return;
            }
            if (directory.Length > 0)
            {
                if (file == null) Open();
                file.Write(data, offset, length);
                return;
            }
            memory.Write(data, offset, length);
        }

        public override void vK(int value)
        {
            WQ(new[] { (byte)value }, 0, 1);
        }

        private void Open()
        {
            string name = Path.GetFileName(fileName);
            if (ewa.lP(name)) name = "msg" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".dat";
            Directory.CreateDirectory(directory);
            fileName = Path.Combine(directory, name);
            try
            {
                file = new FileStream(fileName, FileMode.Create, FileAccess.Write);
            }
            catch (IOException ex)
            {
                throw new ewr(ex, 304, "Cannot write " + fileName + ": " + ex.Message);
            }
        }

        public override void Uv()
        {
            if (target != null) target.Uv();
            if (file != null) file.Flush();
        }

        public override void vQ()
        {
            if (file != null) file.Close();
            file = null;
            if (target != null) target.vQ();
        }

        /// <summary>The payload kept in memory (empty when it went to a stream or a file).</summary>
        public byte[] B()
        {
            return memory.ToArray();
        }

        /// <summary>The payload's content type.</summary>
        public string M()
        {
            Bha list = new Bha();
            eLh.n(list, headers);
            return ewv.V(eLh.t(eLh.S(list, "Content-Type")));
        }

        /// <summary>The payload's headers.</summary>
        public string w()
        {
            return headers;
        }

        /// <summary>The file written, or the name the payload's headers give.</summary>
        public string g()
        {
            return fileName;
        }
    }
}
