// Stand-in for Google.Apis.PeopleService.v1 (Google's People API client, not served by NuGet here).
// Only what 007's GmailModelService calls: people.get and people.connections.list with a request mask
// and page token, sent as real REST calls through the Google.Apis client base classes.
using System.Collections.Generic;
using Google.Apis.Discovery;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;
using Newtonsoft.Json;

namespace Google.Apis.PeopleService.v1
{
    public class PeopleServiceService : BaseClientService
    {
        public PeopleServiceService(Initializer initializer) : base(initializer)
        {
            People = new PeopleResource(this);
        }

        public override string Name => "people";
        public override string BaseUri => "https://people.googleapis.com/";
        public override string BasePath => "";
        public override string BatchUri => "https://people.googleapis.com/batch";
        public override string BatchPath => "batch";
        public override IList<string> Features => new string[0];

        public PeopleResource People { get; }

        public class Scope
        {
            public static string ContactsReadonly = "https://www.googleapis.com/auth/contacts.readonly";
            public static string UserinfoProfile = "https://www.googleapis.com/auth/userinfo.profile";
        }
    }

    public class PeopleResource
    {
        private readonly IClientService service;

        public PeopleResource(IClientService service)
        {
            this.service = service;
            Connections = new ConnectionsResource(service);
        }

        public ConnectionsResource Connections { get; }

        public GetRequest Get(string resourceName)
        {
            return new GetRequest(service, resourceName);
        }

        public class GetRequest : PeopleRequest<Data.Person>
        {
            public GetRequest(IClientService service, string resourceName) : base(service, resourceName)
            {
            }

            public override string RestPath => "v1/{+resourceName}";
        }

        public class ConnectionsResource
        {
            private readonly IClientService service;

            public ConnectionsResource(IClientService service)
            {
                this.service = service;
            }

            public ListRequest List(string resourceName)
            {
                return new ListRequest(service, resourceName);
            }

            public class ListRequest : PeopleRequest<Data.ListConnectionsResponse>
            {
                public ListRequest(IClientService service, string resourceName) : base(service, resourceName)
                {
                }

                [RequestParameter("pageToken", RequestParameterType.Query)]
                public virtual string PageToken { get; set; }

                public override string RestPath => "v1/{+resourceName}/connections";

                protected override void InitParameters()
                {
                    base.InitParameters();
                    RequestParameters.Add("pageToken", new Parameter { Name = "pageToken", IsRequired = false, ParameterType = "query" });
                }
            }
        }
    }

    public abstract class PeopleRequest<TResponse> : ClientServiceRequest<TResponse>
    {
        protected PeopleRequest(IClientService service, string resourceName) : base(service)
        {
            ResourceName = resourceName;
            InitParameters();
        }

        [RequestParameter("resourceName", RequestParameterType.Path)]
        public virtual string ResourceName { get; private set; }

        [RequestParameter("requestMask.includeField", RequestParameterType.Query)]
        public virtual string RequestMaskIncludeField { get; set; }

        /// <summary>
        /// Both GetRequest and ListRequest take this fixed "get" method name. In the real People
        /// client, the connections list request's MethodName is "list".
        /// </summary>
        public override string MethodName => "get";
        public override string HttpMethod => "GET";

        protected override void InitParameters()
        {
            base.InitParameters();
            RequestParameters.Add("resourceName", new Parameter { Name = "resourceName", IsRequired = true, ParameterType = "path" });
            RequestParameters.Add("requestMask.includeField", new Parameter { Name = "requestMask.includeField", IsRequired = false, ParameterType = "query" });
        }
    }
}

namespace Google.Apis.PeopleService.v1.Data
{
    /// <summary>
    /// The People API's Person has many more fields, such as phoneNumbers, photos and metadata.
    /// This stub maps only names and emailAddresses, so any other field in a reply is ignored.
    /// </summary>
    public class Person : IDirectResponseSchema
    {
        [JsonProperty("names")]
        public virtual IList<Name> Names { get; set; }

        [JsonProperty("emailAddresses")]
        public virtual IList<EmailAddress> EmailAddresses { get; set; }

        public virtual string ETag { get; set; }
    }

    public class Name : IDirectResponseSchema
    {
        [JsonProperty("displayName")]
        public virtual string DisplayName { get; set; }

        [JsonProperty("familyName")]
        public virtual string FamilyName { get; set; }

        [JsonProperty("givenName")]
        public virtual string GivenName { get; set; }

        [JsonProperty("phoneticFamilyName")]
        public virtual string PhoneticFamilyName { get; set; }

        [JsonProperty("phoneticGivenName")]
        public virtual string PhoneticGivenName { get; set; }

        public virtual string ETag { get; set; }
    }

    public class EmailAddress : IDirectResponseSchema
    {
        [JsonProperty("value")]
        public virtual string Value { get; set; }

        public virtual string ETag { get; set; }
    }

    public class ListConnectionsResponse : IDirectResponseSchema
    {
        [JsonProperty("connections")]
        public virtual IList<Person> Connections { get; set; }

        [JsonProperty("nextPageToken")]
        public virtual string NextPageToken { get; set; }

        public virtual string ETag { get; set; }
    }
}
