/*
 * Carries one outgoing message as settable properties: sender, recipient lists, subject, body
 * entries, attachments and headers. Both send paths iterate TO, CC, BCC and Attachments, so none
 * of these may be null, even when empty.
 */
using System.Collections.Generic;

namespace EmailClient
{
    public class Email
    {
        public Email(string Sender_,
                    List<string> TO_,
                    string Subject_,
                    List<string> Message_,
                    List<string> CC_,
                    List<string> BCC_,
                    List<Attachment> Attachments_,
                    Dictionary<string, string> Headers_)
        {
            Sender = Sender_;
            TO = TO_;
            Subject = Subject_;
            Message = Message_;
            CC = CC_;
            BCC = BCC_;
            Attachments = Attachments_;
            Headers = Headers_;
        }

        public string Sender { get; set; }
        public List<string> TO { get; set; }
        public string Subject { get; set; }
        /// <summary>
        /// Each send path uses only Message[0] as the body, so an empty list throws there.
        /// </summary>
        public List<string> Message { get; set; }
        public List<string> CC { get; set; }
        public List<string> BCC { get; set; }
        public List<Attachment> Attachments { get; set; }
        public Dictionary<string, string> Headers { get; set; }
        /// <summary>
        /// Timestamp and MimeType are not set by the constructor and stay null unless assigned.
        /// </summary>
        public string Timestamp { get; set; }
        public string MimeType { get; set; }
    }
}
