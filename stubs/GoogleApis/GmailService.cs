// Stand-in for Google.Apis.Gmail.v1 (Google's Gmail API client, not served by NuGet here).
// Only what 007's MailKitService calls: the send scope and users.messages.send with a raw MIME message,
// sent as a real REST call through the Google.Apis client base classes.
using System.Collections.Generic;
using Google.Apis.Discovery;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;
using Newtonsoft.Json;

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
        public override string BatchUri => "https://gmail.googleapis.com/batch";
        public override string BatchPath => "batch";
        public override IList<string> Features => new string[0];

        public UsersResource Users { get; }

        public class Scope
        {
            public static string GmailSend = "https://www.googleapis.com/auth/gmail.send";
        }
    }

    public class UsersResource
    {
        public UsersResource(IClientService service)
        {
            Messages = new MessagesResource(service);
        }

        public MessagesResource Messages { get; }

        public class MessagesResource
        {
            private readonly IClientService service;

            public MessagesResource(IClientService service)
            {
                this.service = service;
            }

            public SendRequest Send(Data.Message body, string userId)
            {
                return new SendRequest(service, body, userId);
            }

            public class SendRequest : GmailBaseServiceRequest<Data.Message>
            {
                public SendRequest(IClientService service, Data.Message body, string userId) : base(service)
                {
                    UserId = userId;
                    Body = body;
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
                    RequestParameters.Add("userId", new Parameter { Name = "userId", IsRequired = true, ParameterType = "path" });
                }
            }
        }
    }

    /// <summary>
    /// The real Gmail base request also declares the standard query parameters (alt, fields, key,
    /// prettyPrint, quotaUser and others) and registers them in InitParameters. This stub registers
    /// none.
    /// </summary>
    public abstract class GmailBaseServiceRequest<TResponse> : ClientServiceRequest<TResponse>
    {
        protected GmailBaseServiceRequest(IClientService service) : base(service)
        {
        }
    }
}

namespace Google.Apis.Gmail.v1.Data
{
    /// <summary>
    /// The Gmail API's Message also has id, threadId, labelIds, payload and other fields. This stub
    /// maps only raw, so a send reply's id and thread are dropped.
    /// </summary>
    public class Message : IDirectResponseSchema
    {
        [JsonProperty("raw")]
        public virtual string Raw { get; set; }

        public virtual string ETag { get; set; }
    }
}
