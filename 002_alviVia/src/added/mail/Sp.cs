using System;

namespace alviVia
{
    /// <summary>
    /// One part of a message as an IMAP BODYSTRUCTURE describes it (the public MessagePart): its
    /// id for FETCH BODY[id] (j), size (n), content type (B), file name (E), transfer encoding (q),
    /// parameters (D), multipart subtype for a multipart entry (i), content id (t) and disposition (k).
    /// </summary>
    internal sealed class Sp : ICloneable
    {
        private readonly string id, type, filename, encoding, parameters, multipart, contentId, disposition;
        private readonly long size;

        public Sp(string id, long size, string type, string filename, string encoding, string parameters, string multipart, string contentId, string disposition)
        {
            this.id = id ?? "";
            this.size = size;
            this.type = type ?? "";
            this.filename = filename ?? "";
            this.encoding = encoding ?? "";
            this.parameters = parameters ?? "";
            this.multipart = multipart ?? "";
            this.contentId = contentId ?? "";
            this.disposition = disposition ?? "";
        }

        public string j() { return id; }
        public long n() { return size; }
        public string B() { return type; }
        public string E() { return filename; }
        public string q() { return encoding; }
        public string D() { return parameters; }
        public string i() { return multipart; }
        public string t() { return contentId; }
        public string k() { return disposition; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
