using System.Runtime.Serialization;

namespace Obrotro.Web.JsonDataContract
{
    /// <summary>
    /// Json object that encapsulates the client detection status
    /// </summary>
    [DataContract]
    public class JsonClientDetectionStatusDto
    {
        /// <summary>
        /// Status of the client detection
        /// </summary>
        [DataMember]
        public string status { get; set; }

        /// <summary>
        /// If success, HDX version
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string hdxVersion { get; set; }

        /// <summary>
        /// Detected if Console.Session.IsPassthrough
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string hdxIsPassThrough { get; set; }

        /// <summary>
        /// Detected if Console.Session.IsPassthroughVariable
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string hdxIsPassThroughVariable { get; set; }
        
    }

    /// <summary>
    /// Json object that encapsulates the client detection ticket
    /// </summary>
    [DataContract]
    public class JsonClientDetectionTicketDto
    {
        /// <summary>
        /// Status of the request to client-detect.aspx to get STA ticket and ClientDetectionRequest postback url
        /// </summary>
        [DataMember]
        public string status { get; set; }

        /// <summary>
        /// ClientDetectionRequest postback URL where client will be sending detection information
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string postbackUrl { get; set; }

        /// <summary>
        /// XenApp launch protocol version
        /// Xen App launch protocol version on the server
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string serverProtocolVersion { get; set; }

        /// <summary>
        /// Client launch ticket to be sent(url encoded) in the clientDetectionRequest(for sta.aspx) 
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string clientDetectionTicket { get; set; }

        /// <summary>
        ///STA ticket to validate received client launch ticket from client using sta.aspx
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string clientDetectionStaTicket { get; set; }

        
    }

    /// <summary>
    /// Json object that encapsulates launch Session
    /// </summary>
    [DataContract]
    public class JsonSessionDto
    {
        /// <summary>
        /// Url where the launch status can be queried
        /// </summary>
        [DataMember]
        public string launchstatusurl { get; set; }

        /// <summary>
        /// Url to SFStart.aspx used to fetch the ICA file
        /// </summary>
        [DataMember]
        public string launchurl { get; set; }

        /// <summary>
        /// Initial app for AppFeed feature
        /// </summary>
        [DataMember]
        public string initialapp { get; set; }

        /// <summary>
        /// Name of the publisher.
        /// </summary>
        [DataMember]
        public string publishername { get; set; }
    }

    /// <summary>
    /// Json object that encapsulates the session status
    /// </summary>
    [DataContract]
    public class JsonSessionResultDto
    {
        /// <summary>
        /// Status of the session request. This can be "success" or "failed"
        /// </summary>
        [DataMember]
        public string status { get; set; }
    }
}
