/*
 * Holds one attachment's name, MIME type, content id, bytes and inline flag; both mail clients
 * read these properties to build their outgoing attachment.
 */
namespace EmailClient
{
    public class Attachment
    {
        public Attachment() { }

        public Attachment(string name,
                   string contentType,
                   string contentId,
                   byte[] contentBytes,
                   bool inline)
        {
            Name = name;
            ContentType = contentType;
            ContentId = contentId;
            // The array reference is stored as given, so the caller's later changes to it show
            // here.
            ContentBytes = contentBytes;
            Inline = inline;
        }

        public string Name { get; set; }
        public string ContentType { get; set; }
        public string ContentId { get; set; }
        public byte[] ContentBytes { get; set; }
        public bool Inline { get; set; }
    }
}
