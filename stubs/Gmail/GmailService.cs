// Stands in for the Gmail API client library (Google.Apis.Gmail.v1, not served): the service, its
// users.messages.send request and the Message resource, the only members 001_EmailClient calls.
// The request is a real Google.Apis request: it posts the message JSON to the Gmail send path with
// the credential's bearer token and returns the Message the server created.
using System.Collections.Generic;
using Google.Apis.Discovery;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;

namespace Google.Apis.Gmail.v1
{
    public class GmailService : BaseClientService
    {
        public GmailService(Initializer initializer) : base(initializer)
        {
            Users = new UsersResource(this);
        }

        public override string Name => "gmail";
        public override string BaseUri => "https://gmail.googleapis.com/";
        public override string BasePath => "";
        public override IList<string> Features => new string[0];

        public virtual UsersResource Users { get; }

        /// <summary>OAuth 2.0 scopes of the Gmail API.</summary>
        public static class Scope
        {
            public const string GmailSend = "https://www.googleapis.com/auth/gmail.send";
            public const string MailGoogleCom = "https://mail.google.com/";
        }
    }

    public class UsersResource
    {
        public UsersResource(IClientService service)
        {
            Messages = new MessagesResource(service);
        }

        public virtual MessagesResource Messages { get; }

        public class MessagesResource
        {
            private readonly IClientService service;

            public MessagesResource(IClientService service)
            {
                this.service = service;
            }

            /// <summary>Sends the message (its Raw field) as the given user; "me" is the authorised user.</summary>
            public virtual SendRequest Send(Data.Message body, string userId) => new SendRequest(service, body, userId);

            public class SendRequest : ClientServiceRequest<Data.Message>
            {
                public SendRequest(IClientService service, Data.Message body, string userId) : base(service)
                {
                    Body = body;
                    UserId = userId;
                    InitParameters();
                }

                [RequestParameter("userId", RequestParameterType.Path)]
                public virtual string UserId { get; private set; }

                private Data.Message Body { get; set; }

                protected override object GetBody() => Body;

                public override string MethodName => "send";
                public override string HttpMethod => "POST";
                public override string RestPath => "gmail/v1/users/{userId}/messages/send";

                protected override void InitParameters()
                {
                    base.InitParameters();
                    RequestParameters.Add("userId", new Parameter
                    {
                        Name = "userId",
                        IsRequired = true,
                        ParameterType = "path",
                    });
                }
            }
        }
    }
}

namespace Google.Apis.Gmail.v1.Data
{
    /// <summary>An email message; Raw is the RFC 2822 text in base64url.</summary>
    public class Message : IDirectResponseSchema
    {
        [Newtonsoft.Json.JsonProperty("id")]
        public virtual string Id { get; set; }

        [Newtonsoft.Json.JsonProperty("raw")]
        public virtual string Raw { get; set; }

        public virtual string ETag { get; set; }
    }
}
