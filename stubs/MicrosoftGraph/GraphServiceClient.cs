// Stands in for Microsoft.Graph's v1 GraphServiceClient and its fluent request builders: each
// builder adds a URL segment, and Request() sends the REST call over HttpClient, with the
// authentication provider filling in the token. Only the calls GallaVan makes are here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Microsoft.Graph
{
    public interface IAuthenticationProvider
    {
        Task AuthenticateRequestAsync(HttpRequestMessage request);
    }

    public delegate Task AuthenticateRequestAsyncDelegate(HttpRequestMessage request);

    public class DelegateAuthenticationProvider : IAuthenticationProvider
    {
        public AuthenticateRequestAsyncDelegate AuthenticateRequestAsyncDelegate { get; set; }

        public DelegateAuthenticationProvider(AuthenticateRequestAsyncDelegate authenticateRequestAsyncDelegate)
        {
            AuthenticateRequestAsyncDelegate = authenticateRequestAsyncDelegate;
        }

        public Task AuthenticateRequestAsync(HttpRequestMessage request)
        {
            // A null delegate here completes at once and leaves the request unchanged.
            // Microsoft.Graph's provider calls the delegate directly, so a null delegate would
            // throw there.
            return AuthenticateRequestAsyncDelegate != null ? AuthenticateRequestAsyncDelegate(request) : Task.FromResult(0);
        }
    }

    public interface IHttpProvider
    {
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request);
    }

    /// <summary>
    /// Microsoft.Graph builds ServiceException from an Error object with a code and message. This
    /// stub holds only a message string of status code, reason phrase and response body, so there
    /// is no Error to inspect.
    /// </summary>
    public class ServiceException : Exception
    {
        public ServiceException(string message) : base(message) { }
    }

    public class GraphServiceClient
    {
        private static readonly HttpClient defaultHttpClient = new HttpClient();
        internal static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            NullValueHandling = NullValueHandling.Ignore,
        };

        public string BaseUrl { get; private set; }
        public IAuthenticationProvider AuthenticationProvider { get; private set; }
        public IHttpProvider HttpProvider { get; private set; }

        public GraphServiceClient(IAuthenticationProvider authenticationProvider, IHttpProvider httpProvider = null)
        {
            BaseUrl = "https://graph.microsoft.com/v1.0";
            AuthenticationProvider = authenticationProvider;
            HttpProvider = httpProvider;
        }

        public UserRequestBuilder Me { get { return new UserRequestBuilder(BaseUrl + "/me", this); } }
        public Indexed<SiteRequestBuilder> Sites { get { return new Indexed<SiteRequestBuilder>(id => new SiteRequestBuilder(BaseUrl + "/sites/" + id, this)); } }
        public Indexed<DriveRequestBuilder> Drives { get { return new Indexed<DriveRequestBuilder>(id => new DriveRequestBuilder(BaseUrl + "/drives/" + id, this)); } }

        internal async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
        {
            if (AuthenticationProvider != null)
            {
                await AuthenticationProvider.AuthenticateRequestAsync(request).ConfigureAwait(false);
            }
            HttpResponseMessage response = HttpProvider != null
                ? await HttpProvider.SendAsync(request).ConfigureAwait(false)
                : await defaultHttpClient.SendAsync(request).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                string body = response.Content != null ? await response.Content.ReadAsStringAsync().ConfigureAwait(false) : string.Empty;
                throw new ServiceException(string.Format("{0} {1}: {2}", (int)response.StatusCode, response.ReasonPhrase, body));
            }
            return response;
        }

        internal async Task<T> SendJsonAsync<T>(HttpMethod method, string url, object body)
        {
            var request = new HttpRequestMessage(method, url);
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body, JsonSettings), Encoding.UTF8, "application/json");
            }
            using (HttpResponseMessage response = await SendAsync(request).ConfigureAwait(false))
            {
                string json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                return ReadJson<T>(json);
            }
        }

        internal static T ReadJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
                return default(T);
            return JsonConvert.DeserializeObject<T>(json, JsonSettings);
        }
    }

    /// <summary>
    /// A collection addressed by id, as in Sites["root"] or Items[id].
    /// </summary>
    public class Indexed<T>
    {
        private readonly Func<string, T> make;
        internal Indexed(Func<string, T> make) { this.make = make; }
        public T this[string id] { get { return make(Uri.EscapeDataString(id).Replace("%3A", ":").Replace("%2F", "/")); } }
    }

    public abstract class BaseRequestBuilder
    {
        public string RequestUrl { get; private set; }
        public GraphServiceClient Client { get; private set; }

        protected BaseRequestBuilder(string requestUrl, GraphServiceClient client)
        {
            RequestUrl = requestUrl;
            Client = client;
        }
    }

    /// <summary>
    /// GET (and POST for creation) of one resource or collection of type T.
    /// </summary>
    public class JsonRequest<T>
    {
        private readonly string url;
        private readonly GraphServiceClient client;

        internal JsonRequest(string url, GraphServiceClient client) { this.url = url; this.client = client; }

        public Task<T> GetAsync() { return client.SendJsonAsync<T>(HttpMethod.Get, url, null); }
    }

    public class UserRequestBuilder : BaseRequestBuilder
    {
        internal UserRequestBuilder(string url, GraphServiceClient client) : base(url, client) { }
        public JsonRequest<User> Request() { return new JsonRequest<User>(RequestUrl, Client); }
        public DriveRequestBuilder Drive { get { return new DriveRequestBuilder(RequestUrl + "/drive", Client); } }
    }

    public class SiteRequestBuilder : BaseRequestBuilder
    {
        internal SiteRequestBuilder(string url, GraphServiceClient client) : base(url, client) { }
        public JsonRequest<Site> Request() { return new JsonRequest<Site>(RequestUrl, Client); }
        public CollectionRequestBuilder<Site> Sites { get { return new CollectionRequestBuilder<Site>(RequestUrl + "/sites", Client); } }
        public CollectionRequestBuilder<Drive> Drives { get { return new CollectionRequestBuilder<Drive>(RequestUrl + "/drives", Client); } }
    }

    public class CollectionRequestBuilder<T> : BaseRequestBuilder
    {
        internal CollectionRequestBuilder(string url, GraphServiceClient client) : base(url, client) { }
        public CollectionRequest<T> Request() { return new CollectionRequest<T>(RequestUrl, Client); }
    }

    public class CollectionRequest<T>
    {
        private readonly string url;
        private readonly GraphServiceClient client;

        internal CollectionRequest(string url, GraphServiceClient client) { this.url = url; this.client = client; }

        public async Task<CollectionPage<T>> GetAsync()
        {
            // A collection response carries its items under "value", and the next page's URL under
            // "@odata.nextLink" while more pages follow.
            JObject json = await client.SendJsonAsync<JObject>(HttpMethod.Get, url, null).ConfigureAwait(false);
            CollectionPage<T> page = json["value"].ToObject<CollectionPage<T>>(JsonSerializer.Create(GraphServiceClient.JsonSettings));
            if (json["@odata.nextLink"] != null)
                page.NextPageRequest = new CollectionRequest<T>((string)json["@odata.nextLink"], client);
            return page;
        }

        public Task<T> AddAsync(T item) { return client.SendJsonAsync<T>(HttpMethod.Post, url, item); }
    }

    public class DriveRequestBuilder : BaseRequestBuilder
    {
        internal DriveRequestBuilder(string url, GraphServiceClient client) : base(url, client) { }
        public DriveItemRequestBuilder Root { get { return new DriveItemRequestBuilder(RequestUrl + "/root", Client); } }
        public Indexed<DriveItemRequestBuilder> Items { get { return new Indexed<DriveItemRequestBuilder>(id => new DriveItemRequestBuilder(RequestUrl + "/items/" + id, Client)); } }
    }

    public class DriveItemRequestBuilder : BaseRequestBuilder
    {
        internal DriveItemRequestBuilder(string url, GraphServiceClient client) : base(url, client) { }

        public CollectionRequestBuilder<DriveItem> Children { get { return new CollectionRequestBuilder<DriveItem>(RequestUrl + "/children", Client); } }
        public ContentRequestBuilder Content { get { return new ContentRequestBuilder(RequestUrl + "/content", Client); } }

        public DriveItemRequestBuilder ItemWithPath(string path)
        {
            // Microsoft.Graph appends the path as given, after adding a leading slash. This stub
            // escapes the whole trimmed path with Uri.EscapeDataString, so a nested path such as
            // "a/b.txt" is sent as "a%2Fb.txt".
            return new DriveItemRequestBuilder(RequestUrl + ":/" + Uri.EscapeDataString(path.TrimStart('/')) + ":", Client);
        }

        public ActionRequestBuilder<Permission> CreateLink(string type, string scope = null)
        {
            return new ActionRequestBuilder<Permission>(RequestUrl + "/createLink", Client, new { type = type, scope = scope });
        }

        public ActionRequestBuilder<UploadSession> CreateUploadSession()
        {
            return new ActionRequestBuilder<UploadSession>(RequestUrl + "/createUploadSession", Client, new { });
        }
    }

    public class ActionRequestBuilder<T> : BaseRequestBuilder
    {
        private readonly object body;
        internal ActionRequestBuilder(string url, GraphServiceClient client, object body) : base(url, client) { this.body = body; }
        public ActionRequest<T> Request() { return new ActionRequest<T>(RequestUrl, Client, body); }
    }

    public class ActionRequest<T>
    {
        private readonly string url;
        private readonly GraphServiceClient client;
        private readonly object body;

        internal ActionRequest(string url, GraphServiceClient client, object body) { this.url = url; this.client = client; this.body = body; }

        public Task<T> PostAsync() { return client.SendJsonAsync<T>(HttpMethod.Post, url, body); }
    }

    public class ContentRequestBuilder : BaseRequestBuilder
    {
        internal ContentRequestBuilder(string url, GraphServiceClient client) : base(url, client) { }
        public ContentRequest Request() { return new ContentRequest(RequestUrl, Client); }
    }

    public class ContentRequest
    {
        private readonly string url;
        private readonly GraphServiceClient client;

        internal ContentRequest(string url, GraphServiceClient client) { this.url = url; this.client = client; }

        public async Task<Stream> GetAsync()
        {
            HttpResponseMessage response = await client.SendAsync(new HttpRequestMessage(HttpMethod.Get, url)).ConfigureAwait(false);
            var copy = new MemoryStream();
            await response.Content.CopyToAsync(copy).ConfigureAwait(false);
            copy.Position = 0;
            return copy;
        }

        public async Task<T> PutAsync<T>(Stream content)
        {
            var request = new HttpRequestMessage(HttpMethod.Put, url) { Content = new StreamContent(content) };
            using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
            {
                return GraphServiceClient.ReadJson<T>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
        }
    }
}
