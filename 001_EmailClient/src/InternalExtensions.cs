/*
 * Serializes a MailMessage into RFC 2822 message text and provides two small string helpers.
 * ToRfc2822String writes the Date header, the address headers, any remaining custom headers and
 * the subject, followed by the body. When there are attachments or alternate views, it wraps
 * everything in a multipart/mixed container with a random boundary and closes that container at
 * the end. GetRFC2060Date formats a date in the IMAP date style. IsHTML decides whether both send
 * paths treat a body as HTML.
 */
using Microsoft.Graph;
using System.Collections.Generic;
using System.Net.Mail;
using System;
using System.Globalization;
using System.Linq;
using System.Net.Mime;
using System.IO;
using System.Text;
using Google.Apis.Auth;
using System.Text.RegularExpressions;

namespace EmailClient
{
    internal static class InternalExtensions
    {
        /// <summary>
        /// A fixed en-US culture keeps day and month names in English, which mail date headers
        /// need, whatever the machine's culture is.
        /// </summary>
        private static CultureInfo _enUsCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
        /// <summary>
        /// These headers are written from MailMessage properties or set explicitly, so any custom
        /// header with one of these names, in any case, is skipped to avoid writing it twice.
        /// </summary>
        private static readonly string[] SpecialHeaders = "Date,To,Cc,Reply-To,Bcc,Sender,From,Message-ID,Importance,Subject".Split(',');

        public static string ToRfc2822String(this MailMessage mailMessage)
        {
            StringBuilder entireMessageBuilder = new StringBuilder();

            // The local time and offset are used; the offset is written as hours and minutes,
            // such as +0200.
            DateTime now = DateTime.Now;
            // The first pattern ends in a space, so the offset follows the time, as in '...
            // 14:05:09 +0200'.
            entireMessageBuilder.AppendLine("Date: " + now.ToString("ddd, dd MMM yyyy HH:mm:ss ", _enUsCulture) + now.ToString("zzz", _enUsCulture).Replace(":", ""));

            // Each address header is written only when its collection is non-empty;
            // MailAddress.ToString includes the display name when one is set.
            if (mailMessage.To != null && mailMessage.To.Count > 0)
            {
                // Addresses are joined with ", " and the lines end in a bare newline, unlike
                // AppendLine which emits the platform line ending.
                entireMessageBuilder.AppendFormat("To: {0}\n", string.Join(", ", mailMessage.To.Select(x => x.ToString())));
            }

            if (mailMessage.CC != null && mailMessage.CC.Count > 0)
            {
                entireMessageBuilder.AppendFormat("Cc: {0}\n", string.Join(", ", mailMessage.CC.Select(x => x.ToString())));
            }

            if (mailMessage.ReplyToList != null && mailMessage.ReplyToList.Count > 0)
            {
                entireMessageBuilder.AppendFormat("Reply-To: {0}\n", string.Join(", ", mailMessage.ReplyToList.Select(x => x.ToString())));
            }

            if (mailMessage.Bcc != null && mailMessage.Bcc.Count > 0)
            {
                entireMessageBuilder.AppendFormat("Bcc: {0}\n", string.Join(", ", mailMessage.Bcc.Select(x => x.ToString())));
            }

            // Sender comes before From; GmailClient sets both to the same address.
            if (mailMessage.Sender != null)
            {
                entireMessageBuilder.AppendLine(String.Format("Sender: {0}", mailMessage.Sender));
            }

            if (mailMessage.From != null)
            {
                entireMessageBuilder.AppendLine(String.Format("From: {0}", mailMessage.From));
            }

            // The header collection is a NameValueCollection, so its keys are paired with their values.
            IEnumerable<KeyValuePair<string, string>> headers = mailMessage.Headers.AllKeys.Select(k => new KeyValuePair<string, string>(k, mailMessage.Headers[k]))
                .Where(x => !SpecialHeaders.Contains(x.Key, StringComparer.InvariantCultureIgnoreCase));

            // Remaining custom headers are written in the collection's key order, before Subject.
            foreach (var header in headers)
            {
                entireMessageBuilder.AppendLine(header.Key + ": " + header.Value);
            }

            // The subject is appended as plain text, without MIME encoded-word encoding.
            entireMessageBuilder.AppendLine("Subject: " + mailMessage.Subject);

            string boundary = null;
            // With no attachments and no alternate views, boundary stays null and the message is a
            // single part whose Content-Type header follows the other headers directly.
            if (mailMessage.Attachments.Any() || mailMessage.AlternateViews.Any())
            {
                // A new GUID wrapped in '=' gives a boundary of the form '=<guid>=' for this
                // message.
                boundary = string.Format("={0}=", Guid.NewGuid());
                // The blank line ends the top-level headers, and the first delimiter then opens
                // the body part.
                entireMessageBuilder.AppendLine("Content-Type: multipart/mixed; boundary=" + boundary)
                    .AppendLine()
                    .AppendLine("--" + boundary);
            }

            // In the multipart case this Content-Type belongs to the first part; otherwise it is a
            // header of the message itself.
            if (mailMessage.IsBodyHtml)
            {
                entireMessageBuilder.AppendLine("Content-Type: text/html; charset=utf-8");
            }
            else
            {
                entireMessageBuilder.AppendLine("Content-Type: text/plain; charset=utf-8");
            }

            // The blank line separates the headers from the body text.
            entireMessageBuilder.AppendLine().AppendLine(mailMessage.Body);

            // Each alternate view becomes another part after the body. Its content is written as
            // base64 when its transfer encoding is Base64, and decoded as UTF-8 text otherwise.
            mailMessage.AlternateViews.ToList().ForEach(view =>
            {
                entireMessageBuilder.AppendLine("--" + boundary)
                    .AppendLine(String.Format("Content-Type: {0}", view.ContentType));
                if (view.TransferEncoding == TransferEncoding.Base64)
                {
                    entireMessageBuilder.AppendLine(String.Format("Content-Transfer-Encoding: {0}", view.TransferEncoding));
                }
                entireMessageBuilder.AppendLine();
                var contentStream = view.ContentStream;
                // The cast throws InvalidCastException unless the stream is a MemoryStream;
                // ToArray reads the whole buffer regardless of the stream's position.
                using (MemoryStream ms = (MemoryStream)contentStream)
                {
                    entireMessageBuilder.AppendLine(view.TransferEncoding == TransferEncoding.Base64
                        ? Convert.ToBase64String(ms.ToArray())
                        : Encoding.UTF8.GetString(ms.ToArray()));
                }
            });

            // Attachments use the same part layout as alternate views, with an extra
            // Content-Disposition line.
            mailMessage.Attachments.ToList().ForEach(attachment =>
            {
                entireMessageBuilder.AppendLine("--" + boundary)
                    .AppendLine(String.Format("Content-Type: {0}", attachment.ContentType))
                    .AppendLine(String.Format("Content-Disposition: {0}", attachment.ContentDisposition));
                // Only Base64 gets a Content-Transfer-Encoding line; with any other encoding the
                // bytes are written as UTF-8 text and no encoding header is added.
                if (attachment.TransferEncoding == TransferEncoding.Base64)
                {
                    entireMessageBuilder.AppendLine(String.Format("Content-Transfer-Encoding: {0}", attachment.TransferEncoding));
                }
                entireMessageBuilder.AppendLine();
                var contentStream = attachment.ContentStream;
                using (MemoryStream ms = (MemoryStream)contentStream)
                {
                    entireMessageBuilder.AppendLine(attachment.TransferEncoding == TransferEncoding.Base64
                        ? Convert.ToBase64String(ms.ToArray())
                        : Encoding.UTF8.GetString(ms.ToArray()));
                }
            });

            // The closing delimiter '--boundary--' is written only when a multipart container was
            // opened.
            if (boundary != null)
            {
                entireMessageBuilder.AppendLine("--" + boundary + "--");
            }

            return entireMessageBuilder.ToString();
        }

        /// <summary>Returns the RFC2060 date</summary>
        /// <param name="date">the date</param>
        /// <returns>the RFC2060 date</returns>
        public static string GetRFC2060Date(this DateTime date)
        {
            // The 'zz' pattern writes the offset as signed hours only, so the string ends like
            // '... 14:05:09 +02'.
            return date.ToString("dd-MMM-yyyy HH:mm:ss zz", _enUsCulture);
        }

        /// <summary>
        /// Matches only a whole &lt;html ...&gt;...&lt;/html&gt; element, across lines and in any
        /// case; a fragment such as '&lt;p&gt;Hi&lt;/p&gt;' counts as plain text. The 50 ms timeout
        /// makes IsMatch throw RegexMatchTimeoutException when matching runs too long.
        /// </summary>
        private static readonly Regex Regex = new Regex("<html\\b[^>]*>.*</html>", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(50));
        public static bool IsHTML(this string value)
        {
            // A null value makes IsMatch throw ArgumentNullException.
            return Regex.IsMatch(value);
        }
    }
}
