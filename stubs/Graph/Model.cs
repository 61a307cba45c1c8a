// Stands in for the Microsoft Graph v4 model classes that 001_EmailClient builds a message from;
// they are serialised as Graph JSON (camelCase, "@odata.type" on attachments, enums as lower case).
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Microsoft.Graph
{
    public class Message
    {
        public Recipient From { get; set; }
        public string Subject { get; set; }
        public ItemBody Body { get; set; }
        public IEnumerable<Recipient> ToRecipients { get; set; }
        public IEnumerable<Recipient> CcRecipients { get; set; }
        public IEnumerable<Recipient> BccRecipients { get; set; }
        public MessageAttachmentsCollectionPage Attachments { get; set; }
        public IEnumerable<InternetMessageHeader> InternetMessageHeaders { get; set; }
    }

    public class Recipient
    {
        public EmailAddress EmailAddress { get; set; }
    }

    public class EmailAddress
    {
        public string Address { get; set; }
    }

    public enum BodyType
    {
        Text,
        Html,
    }

    public class ItemBody
    {
        public BodyType? ContentType { get; set; }
        public string Content { get; set; }
    }

    public class InternetMessageHeader
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class MessageAttachmentsCollectionPage : List<Attachment>
    {
    }

    public class Attachment
    {
        [JsonProperty("@odata.type", Order = -2)]
        public string ODataType { get; set; }
        public string Name { get; set; }
        public string ContentType { get; set; }
        public bool? IsInline { get; set; }
    }

    public class FileAttachment : Attachment
    {
        public FileAttachment()
        {
            ODataType = "#microsoft.graph.fileAttachment";
        }

        public byte[] ContentBytes { get; set; }
        public string ContentId { get; set; }
    }
}

namespace Microsoft.Graph.TermStore
{
    // The library's term store namespace, which 001_EmailClient imports but takes nothing from.
    internal static class TermStoreNamespace
    {
    }
}
