// Stands in for the Microsoft Graph v4 client library (Microsoft.Graph 4.x; its Microsoft.Graph.Core 2.x
// is not served): the client, the token provider and the users/{id}/sendMail request, the only members
// 001_EmailClient calls. The request really posts the message as JSON to the Graph sendMail path with a
// bearer token from the Azure.Identity credential.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Azure.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Microsoft.Graph
{
    /// <summary>Adds authentication to each Graph request.</summary>
    public interface IAuthenticationProvider
    {
        Task AuthenticateRequestAsync(HttpRequestMessage request);
    }

    /// <summary>Authenticates requests with a bearer token taken from an Azure.Identity credential.</summary>
    public class TokenCredentialAuthProvider : IAuthenticationProvider
    {
        private readonly TokenCredential credential;
        private readonly string[] scopes;

        public TokenCredentialAuthProvider(TokenCredential tokenCredential, IEnumerable<string> scopes)
        {
            credential = tokenCredential;
            this.scopes = scopes.ToArray();
        }

        public async Task AuthenticateRequestAsync(HttpRequestMessage request)
        {
            AccessToken token = await credential.GetTokenAsync(new TokenRequestContext(scopes), CancellationToken.None).ConfigureAwait(false);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token.Token);
        }
    }

    public class GraphServiceClient
    {
        /// <summary>
        /// A plain HttpClient with none of the real library's middleware. The Microsoft.Graph
        /// client's pipeline retries throttled (429) and unavailable (503) responses and follows
        /// redirects; here the first answer is final.
        /// </summary>
        private static readonly HttpClient SharedHttpClient = new HttpClient();

        public GraphServiceClient(IAuthenticationProvider authenticationProvider, string baseUrl = "https://graph.microsoft.com/v1.0")
        {
            AuthenticationProvider = authenticationProvider;
            BaseUrl = baseUrl;
        }

        public IAuthenticationProvider AuthenticationProvider { get; }
        public string BaseUrl { get; }
        internal HttpClient HttpClient => SharedHttpClient;

        public GraphServiceUsersCollectionRequestBuilder Users => new GraphServiceUsersCollectionRequestBuilder(BaseUrl + "/users", this);
    }

    public class GraphServiceUsersCollectionRequestBuilder
    {
        private readonly string requestUrl;
        private readonly GraphServiceClient client;

        public GraphServiceUsersCollectionRequestBuilder(string requestUrl, GraphServiceClient client)
        {
            this.requestUrl = requestUrl;
            this.client = client;
        }

        public UserRequestBuilder this[string id] => new UserRequestBuilder(requestUrl + "/" + id, client);
    }

    public class UserRequestBuilder
    {
        private readonly string requestUrl;
        private readonly GraphServiceClient client;

        public UserRequestBuilder(string requestUrl, GraphServiceClient client)
        {
            this.requestUrl = requestUrl;
            this.client = client;
        }

        public UserSendMailRequestBuilder SendMail(Message Message)
            => new UserSendMailRequestBuilder(requestUrl + "/microsoft.graph.sendMail", client, Message);
    }

    public class UserSendMailRequestBuilder
    {
        private readonly string requestUrl;
        private readonly GraphServiceClient client;
        private readonly UserSendMailRequestBody body;

        public UserSendMailRequestBuilder(string requestUrl, GraphServiceClient client, Message message)
        {
            this.requestUrl = requestUrl;
            this.client = client;
            body = new UserSendMailRequestBody { Message = message };
        }

        public UserSendMailRequest Request() => new UserSendMailRequest(requestUrl, client, body);
    }

    public class UserSendMailRequestBody
    {
        public Message Message { get; set; }
    }

    public class UserSendMailRequest
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            NullValueHandling = NullValueHandling.Ignore,
            Converters = { new StringEnumConverter(new CamelCaseNamingStrategy()) },
        };

        private readonly GraphServiceClient client;

        public UserSendMailRequest(string requestUrl, GraphServiceClient client, UserSendMailRequestBody requestBody)
        {
            RequestUrl = requestUrl;
            this.client = client;
            RequestBody = requestBody;
        }

        public string RequestUrl { get; }
        public UserSendMailRequestBody RequestBody { get; }

        /// <summary>Posts the message; Graph answers 202 Accepted, any other failure throws.</summary>
        public async Task PostAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var request = new HttpRequestMessage(HttpMethod.Post, RequestUrl))
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(RequestBody, Settings), Encoding.UTF8, "application/json");
                await client.AuthenticationProvider.AuthenticateRequestAsync(request).ConfigureAwait(false);
                using (HttpResponseMessage response = await client.HttpClient.SendAsync(request, cancellationToken).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        string error = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        // Throws HttpRequestException carrying the raw status and body, unlike
                        // Microsoft.Graph, which throws ServiceException with the error parsed
                        // into code and message.
                        throw new HttpRequestException($"sendMail failed: {(int)response.StatusCode} {response.ReasonPhrase} {error}");
                    }
                }
            }
        }
    }
}
