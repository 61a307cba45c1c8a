using System;
using System.IO;

namespace alviVia
{
    /// <summary>
    /// Where a received payload is written (the last stage of Jhr and the plain payloads of AsyncAs2ReceiverEngine): to the stream
    /// given, else to a file in the directory given (named by the payload's Content-Disposition filename or
    /// Content-Type name, else a new name), else kept in memory (j). D() is the payload's content type, t() its
    /// headers, S() the file written (or the name the headers give). A log stream gets a copy of the data (the
    /// twin of the sync eoS).
    /// </summary>
    internal sealed class JhS : JaJ
    {
        private readonly string directory;
        private readonly string headers;
        private readonly JaJ log;
        private readonly JaJ target;
        private readonly MemoryStream memory = new MemoryStream();
        private FileStream file;
        private string fileName = "";

        public JhS(string directory, string headers, bool parse, JaJ log, JaJ target, JSf owner)
            : this(directory, headers, parse, log, target, owner, "", 0)
        {
        }

        public JhS(string directory, string headers, bool parse, JaJ log, JaJ target, JSf owner, string rawHeaders, int nameSource)
        {
            this.directory = directory ?? "";
            this.headers = headers ?? "";
            this.log = log;
            this.target = target;
            Joi list = new Joi();
            Ya.S(list, this.headers);
            string name = hd.n(hd.B(Ya.w(list, "Content-Disposition")), "filename");
            if (JqY.bL(name)) name = hd.n(hd.B(Ya.w(list, "Content-Type")), "name");
            fileName = name == null ? "" : name.Trim('"');
        }

        public override void Wr(int value)
        {
            O(new[] { (byte)value }, 0, 1);
        }

        public override void O(byte[] data, int offset, int length)
        {
            if (log != null) log.O(data, offset, length);
            if (target != null)
            {
                target.O(data, offset, length);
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

        public override async System.Threading.Tasks.Task N(byte[] data, int offset, int length, System.Threading.CancellationToken token)
        {
            if (log != null) await log.N(data, offset, length, token);
            if (target != null)
            {
                await target.N(data, offset, length, token);
                return;
            }
            O(data, offset, length);
        }

        private void Open()
        {
            string name = Path.GetFileName(fileName);
            if (JqY.bL(name)) name = "msg" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".dat";
            Directory.CreateDirectory(directory);
            fileName = Path.Combine(directory, name);
            try
            {
                file = new FileStream(fileName, FileMode.Create, FileAccess.Write);
            }
            catch (IOException ex)
            {
                throw new Jqo(ex, 304, "Cannot write " + fileName + ": " + ex.Message);
            }
        }

        public override void QT()
        {
            if (target != null) target.QT();
            if (file != null) file.Flush();
        }

        public override void QN()
        {
            if (file != null) file.Close();
            file = null;
            if (target != null) target.QN();
        }

        /// <summary>The payload kept in memory (empty when it went to a stream or a file).</summary>
        public byte[] j()
        {
            return memory.ToArray();
        }

        /// <summary>The payload's content type.</summary>
        public string D()
        {
            Joi list = new Joi();
            Ya.S(list, headers);
            return Ya.i(Ya.w(list, "Content-Type"));
        }

        /// <summary>The payload's headers.</summary>
        public string t()
        {
            return headers;
        }

        /// <summary>The file written, or the name the payload's headers give.</summary>
        public string S()
        {
            return fileName;
        }
    }
}
