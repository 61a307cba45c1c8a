/*
 * Sends an Email through Microsoft Graph using app-only client-secret credentials. InitCredentials
 * stores the tenant, client id, secret and sending address, and Connect builds the Graph client
 * from them. SendEmail maps the recipients, subject, body, headers and attachments into a Graph
 * message. It then posts that message to the sendMail action of the user at fromAddress and waits
 * a bounded time for the result. Connect must run first, because graphServiceClient stays null
 * until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Graph;
using Microsoft.Graph.TermStore;
using Azure.Identity;
using System.Net;

namespace EmailClient
{
    public class OutlookClient
    {
        string clientId = "";
        string tenantId = "";
        string clientSecret = "";
        string fromAddress = "";

        GraphServiceClient graphServiceClient;

        public void InitCredentials(string tenantId_, string clientId_, string clientSecret_, string fromAddress_)
        {
            tenantId = tenantId_;
            clientId = clientId_;
            clientSecret = clientSecret_;
            fromAddress = fromAddress_;
        }
        
        public bool Connect()
        {

            // The OR adds TLS 1.2 to the process-wide allowed protocols without removing any, so
            // it affects every connection in the process.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

            //*****************************
            //build connection to outlook
            //*****************************
            var credential = new ClientSecretCredential(tenantId, clientId, clientSecret);

            // Define the scopes you need
            var scopes = new[] { "https://graph.microsoft.com/.default" };

            // Create an authentication provider
            var authProvider = new TokenCredentialAuthProvider(credential, scopes);

            // Initialize the GraphServiceClient
            graphServiceClient = new GraphServiceClient(authProvider);

            // Returns true whenever construction does not throw; no token is requested here, so
            // bad credentials only show up when a message is sent.
            return true;

        }

        /// <summary>
        /// The email is passed by reference but never reassigned here. Headers must not be null.
        /// </summary>
        public bool SendEmail(ref Email cSmtpMessage)
        {
            // Create the sender
            var from = new Recipient
            {
                EmailAddress = new EmailAddress
                {
                    Address = fromAddress
                }
            };

            // Construct the message body
            Microsoft.Graph.ItemBody body = new Microsoft.Graph.ItemBody
            {
                Content = cSmtpMessage.Message[0],
                ContentType = cSmtpMessage.Message[0].IsHTML() ? BodyType.Html : BodyType.Text
            };

            // Create the message
            List<Recipient> toRecipients = new List<Recipient>(cSmtpMessage.TO.Count);

            // Each TO address becomes a Recipient holding only the address, with no display name;
            // the list is presized to the input count.
            foreach (string s in cSmtpMessage.TO)
            {
                toRecipients.Add(new Recipient
                {
                    EmailAddress = new EmailAddress
                    {
                        Address = s
                    }
                });
            }

            // CC is mapped the same way as TO; an empty input list gives an empty recipient
            // collection rather than null.
            List<Recipient> ccRecipients = new List<Recipient>(cSmtpMessage.CC.Count);

            foreach (string s in cSmtpMessage.CC)
            {
                ccRecipients.Add(new Recipient
                {
                    EmailAddress = new EmailAddress
                    {
                        Address = s
                    }
                });
            }

            // BCC follows the same mapping; these addresses get delivery but are not shown to the
            // other recipients.
            List<Recipient> bccRecipients = new List<Recipient>(cSmtpMessage.BCC.Count);

            foreach (string s in cSmtpMessage.BCC)
            {
                bccRecipients.Add(new Recipient
                {
                    EmailAddress = new EmailAddress
                    {
                        Address = s
                    }
                });
            }

            // A null Headers dictionary throws here before anything is sent; each entry becomes
            // one InternetMessageHeader, in dictionary enumeration order.
            List<Microsoft.Graph.InternetMessageHeader> headers = new List<Microsoft.Graph.InternetMessageHeader>(cSmtpMessage.Headers.Count);

            foreach(KeyValuePair<string, string> item in cSmtpMessage.Headers)
            {
                headers.Add(new Microsoft.Graph.InternetMessageHeader
                {
                    Name = item.Key,
                    Value = item.Value
                });
            }

            // Unlike the Gmail path, ContentId and the inline flag are passed on, so an HTML body
            // can refer to an inline attachment by its content id.
            Microsoft.Graph.MessageAttachmentsCollectionPage attachments = new Microsoft.Graph.MessageAttachmentsCollectionPage();

            foreach (Attachment attachmentInfo in cSmtpMessage.Attachments)
            {
                attachments.Add(new Microsoft.Graph.FileAttachment
                {
                    ContentBytes = attachmentInfo.ContentBytes,
                    ContentType = attachmentInfo.ContentType,
                    Name = attachmentInfo.Name,
                    ContentId = attachmentInfo.ContentId,
                    IsInline = attachmentInfo.Inline
                });
            }

            // From is the configured fromAddress, not Email.Sender, and a null Subject throws at
            // Trim.
            var message = new Microsoft.Graph.Message
            {
                From = from,
                Subject = cSmtpMessage.Subject.Trim(),
                Body = body,
                ToRecipients = toRecipients,
                CcRecipients = ccRecipients,
                BccRecipients = bccRecipients,
                Attachments = attachments,
                InternetMessageHeaders = headers,
            };

            // Send the email
            var info = graphServiceClient.Users[fromAddress]
                                            .SendMail(message)
                                            .Request()
                                            .PostAsync();

            // Blocks for up to 30 seconds (30 * 1000 ms). False means the post was still running
            // when the wait ended, not that it failed. A faulted post makes Wait throw
            // AggregateException instead of returning.
            bool hasCompleted = info.Wait(30 * 1000);
            // True only when the post finished within the timeout without faulting.
            return hasCompleted;
        }
    }
}
