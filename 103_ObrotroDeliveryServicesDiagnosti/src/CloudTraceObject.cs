/*
 * Data contract for one cloud trace event, serialized to JSON by BufferedCloudWriter with members
 * in Order 0 to 9. The constructor fills level, role, version, caller IP and message from its
 * arguments. When called inside an ASP.NET request that has a handler, it also copies the host,
 * transaction header, method with URL, and user agent.
 */
using System.Diagnostics;
using System;
using System.Web;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Diagnostics
{
    [DataContract]
    public class CloudTraceObject
    {
        private const string TransactionIdHeaderKey = "X-Cws-TransactionId";

        [DataMember(Order = 0)]
        internal string Level;

        [DataMember(Order = 1)]
        internal string RoleId;

        [DataMember(Order = 2)]
        internal string RoleName;

        [DataMember(Order = 3)]
        internal string Version;

        [DataMember(Order = 4)]
        internal string CustomerDomain;

        [DataMember(Order = 5)]
        internal string TransactionId;

        [DataMember(Order = 6)]
        internal string Request;

        [DataMember(Order = 7)]
        internal string CallerIp;

        [DataMember(Order = 8)]
        internal string Message;

        [DataMember(Order = 9)]
        internal string UserAgent;

        public CloudTraceObject(string service, string ipAddress, string shardId, string trace, string deploymentName, string productVersion, TraceEventType eventType)
        {
            this.Level = eventType.ToString();
            // Example: shard "s1", deployment "d1" on machine "WEB01" gives "s1_d1_WEB01".
            this.RoleId = $"{shardId}_{deploymentName}_{Environment.MachineName}";
            this.RoleName = $"SFaaS - {service}";
            this.Version = productVersion;

            var httpContext = HttpContext.Current;
            // Outside a request, or before a handler is assigned, the four request fields stay
            // null.
            if (httpContext?.Handler != null)
            {
                this.CustomerDomain = httpContext.Request.Url.Host;
                // Null when the request does not carry this header.
                this.TransactionId = httpContext.Request.Headers[TransactionIdHeaderKey];
                this.Request = $"{httpContext.Request.RequestType} - {httpContext.Request.Url}";
                this.UserAgent = httpContext.Request.UserAgent;
            }

            this.CallerIp = ipAddress;
            this.Message = trace;

        }

    }
}
