/*
 * Sends an Email through the Gmail API, using a service account that acts as one mailbox.
 * InitCredentials stores the account and the key JSON, Connect builds the service from them, and
 * SendEmail turns the Email into a MailMessage. SendEmail then serializes it with ToRfc2822String,
 * base64url-encodes the text and submits it as a raw message. Connect must run before SendEmail,
 * because gmailService stays null until then.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Services;
using System;
using System.Net.Mail;
using System.IO;
using System.Text;
using static Google.Apis.Gmail.v1.UsersResource.MessagesResource;
using System.Security.AccessControl;
using Google.Apis.Auth;
using System.Net.Mime;

namespace EmailClient
{
    public class GmailClient
    {
        private string user = "";
        private string gmailAccount = "";
        private string credentialJson = "";

        private GmailService gmailService;
        static string ApplicationName = "EFT";

        /// <summary>
        /// These are the scopes for sending mail and for full mailbox access; Connect applies both
        /// when it scopes the credential.
        /// </summary>
        static string[] Scopes = new string[] { GmailService.Scope.GmailSend, GmailService.Scope.MailGoogleCom };

        public void InitCredentials(string user_, string gmailAccount_, string credentialJson_) { 
            user = user_;
            gmailAccount =gmailAccount_;
            credentialJson = credentialJson_;
        }

        public bool Connect()
        {
           // The service-account key JSON is parsed, scoped and set to impersonate gmailAccount,
           // so the message is sent as that mailbox.
           GoogleCredential googleCredential = CredentialFactory.FromJson<ServiceAccountCredential>(credentialJson)
                                                                           .ToGoogleCredential()
                                                                           .CreateScoped(Scopes)
                                                                           .CreateWithUser(gmailAccount);

        gmailService = new GmailService(new BaseClientService.Initializer()
            {
                HttpClientInitializer = googleCredential.UnderlyingCredential,
                ApplicationName = ApplicationName
            });

        // Returns true whenever construction does not throw; it is not a check that the
        // credentials work.
        return true;
        }

        public bool SendEmail(Email msg)
        {
            // Create the raw email
            MailMessage mailMessage = new MailMessage
            {
                Subject = msg.Subject.Trim(),
                Body = msg.Message[0],
                From = new MailAddress(msg.Sender),
                Sender = new MailAddress(msg.Sender)
            };

            // The body counts as HTML only when IsHTML finds a whole <html>...</html> element in
            // it.
            mailMessage.IsBodyHtml = mailMessage.Body.IsHTML();

            // MailAddress throws FormatException on an invalid address, so a bad entry aborts the
            // send before any request is made.
            foreach (string s in msg.TO)
            {
                mailMessage.To.Add(new MailAddress(s));
            }


            foreach (string s in msg.CC)
            {
                mailMessage.CC.Add(new MailAddress(s));

            }

            foreach (string s in msg.BCC)
            {
                mailMessage.Bcc.Add(new MailAddress(s));
            }

            foreach (Attachment attachmentInfo in msg.Attachments)
            {
                // Only the name, content type and bytes are passed on; ContentId and Inline are
                // not carried over on this path.
                mailMessage.Attachments.Add(new System.Net.Mail.Attachment(new MemoryStream(attachmentInfo.ContentBytes), attachmentInfo.Name, attachmentInfo.ContentType));
            }

            byte[] bytesRaw = Encoding.UTF8.GetBytes(mailMessage.ToRfc2822String());
            // Gmail takes the raw message as base64url: '+' becomes '-', '/' becomes '_' and the
            // '=' padding is dropped. For example, the bytes of 'ab?' encode to 'YWI/' and are
            // sent as 'YWI_'.
            var encodedRaw = Convert.ToBase64String(bytesRaw).Replace('+', '-')
                .Replace('/', '_')
                .Replace("=", "");

            //Then send the encodedRaw through the Gmail API
            var message = new Google.Apis.Gmail.v1.Data.Message
            {
                Raw = encodedRaw
            };
            // "me" stands for the mailbox the credential impersonates.
            var request = gmailService.Users.Messages.Send(message, "me");
            var result = request.Execute();

            // Success means the API returned a message with a non-empty id; API errors throw from
            // Execute rather than returning false.
            return result != null && !string.IsNullOrEmpty(result.Id);
        }
    }
}
