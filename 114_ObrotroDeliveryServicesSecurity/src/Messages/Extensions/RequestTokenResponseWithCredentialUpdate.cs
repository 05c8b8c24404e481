using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Security.Messages.Extensions
{
    using Obrotro.DeliveryServices.CoreUtilities;


    /// <summary>
    /// An extension of the RequestTokenResponse to support password credential update
    /// information (List of CredentialUpdateInformation)
    /// </summary>
    [XmlRoot(ElementName = RequestTokenResponse.RootElementName, Namespace = RequestTokenResponse.Namespace)]
    public class RequestTokenResponseWithCredentialUpdate : RequestTokenResponse, ICredentialUpdateContainer
    {
        /// <summary>
        /// Namespace used for contents that are in the auth response namespace.
        /// </summary>
        const string FormsNamespace = "http://obrotro.com/authentication/response/1";


        /// <summary>
        /// The element name of the description of password updates.
        /// </summary>
        public const string CredentialUpdateInfoListName = "CredentialUpdateInformationList";


        /// <summary>
        /// The element name of a single CredentialUpdateInformation.
        /// </summary>
        public const string CredentialUpdateInfoName = "CredentialUpdateInformation";

        /// <summary>
        /// Constructor.
        /// </summary>
        public RequestTokenResponseWithCredentialUpdate()
        {
            // Starts as an empty list, not null, so callers can add entries without a null check.
            this.CredentialUpdateList = new List<CredentialUpdateInfo>();

            // Added to the base class's namespace set, so credential elements are written with the
            // "ar" prefix beside the default namespace.
            this.Namespaces.Add("ar", FormsNamespace);
        }


        /// <summary>
        /// A list of information that is required in the event that there password
        /// credentials will need updating.
        /// </summary>
        [XmlArray(ElementName = RequestTokenResponseWithCredentialUpdate.CredentialUpdateInfoListName, 
            Namespace = FormsNamespace, IsNullable = false)]
        [XmlArrayItem(ElementName=RequestTokenResponseWithCredentialUpdate.CredentialUpdateInfoName, 
            Namespace = FormsNamespace, IsNullable = false)]
        public List<CredentialUpdateInfo> CredentialUpdateList { get; set; }
    }


    /// <summary>
    /// REtains information that can be used to update credentials
    /// </summary>
    [Serializable]
    public class CredentialUpdateInfo
    {
        private string expiryTime;

        /// <summary>
        /// A past or present expiry is clamped to now, so TimeRemaining is never negative, which
        /// its setter would reject. An expiry two hours after now gives TimeRemaining "0.02:00:00".
        /// </summary>
        public void SetExpirationTime(DateTime credentialExpiry)
        {
            // Now is read once so the clamp and the difference use the same instant.
            DateTime now = SystemTime.Now;
            if (credentialExpiry <= now)
            {
                credentialExpiry = now;
            }

            TimeRemaining = (credentialExpiry - now).ToString();
            // Not converted to UTC, unlike the token times. The "o" text shows the argument's own
            // kind: a Z, an offset, or neither.
            Expiry = credentialExpiry.ToString("o");
        }


        /// <summary>
        /// The XML element name for the display name.
        /// </summary>
        public const string DisplayName = "CredentialDisplayName";

        /// <summary>
        /// The XML element name for the authentication information id.
        /// </summary>
        public const string AuthenticationInfoIdName = "AuthenticationInfoId";

        /// <summary>
        /// The XML element name for the time at which the credentials expire.
        /// </summary>
        public const string ExpiryTimeName = "ExpiryTime";
        
        /// <summary>
        /// The XML element name for the time remaining until the credentials expire.
        /// </summary>
        public const string TimeRemainingName = "TimeRemaining";
        
        /// <summary>
        /// The XML element name for the service that can update expired conditions.
        /// </summary>
        public const string UpdateServiceName = "CredentialUpdateService";


        /// <summary>
        /// Gets/sets the expiry time.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">Value could not be parsed.</exception>
        [XmlElement(ElementName=ExpiryTimeName, IsNullable=false)]
        public string Expiry
        {
            get { return expiryTime; }
            set
            {
                // Empty or unparsable text both become ArgumentOutOfRangeException. Valid text is
                // stored exactly as given.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentOutOfRangeException("value", ExpiryTimeName);
                }

                try
                {
                    DateTime.Parse(value, System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat, System.Globalization.DateTimeStyles.RoundtripKind);
                }
                catch (FormatException)
                {
                    throw new ArgumentOutOfRangeException("value", ExpiryTimeName);
                }

                expiryTime = value;
            }
        }

        /// <summary>
        /// The authentication information id if required.
        /// </summary>
        private string authId;

        /// <summary>
        /// XmlSerializer omits ExpiryTime while this is false, that is, until an expiry has been
        /// set.
        /// </summary>
        [XmlIgnore]
        public bool ExpirySpecified
        {
            get { return expiryTime != null; }
        }

        /// <summary>
        /// Gets/sets the string representation of the time remaining TimeSpan that indicates when these credentials will expire.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">Null or empty string or could not be parsed into a TimeSpan.</exception>
        [XmlElement(ElementName=TimeRemainingName, IsNullable=false)]
        public string TimeRemaining
        {
            get { return timeRemaining; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentOutOfRangeException("value", TimeRemainingName);
                }

                try
                {
                    TimeSpan ts = TimeSpan.Parse(value);

                    // A negative span is rejected. That exception is not a FormatException, so it
                    // passes the catch below unchanged. An OverflowException from Parse also
                    // passes through unconverted.
                    if (ts.Ticks < 0)
                    {
                        throw new ArgumentOutOfRangeException("value", TimeRemainingName);
                    }

                    // Store a normalized representation.
                    timeRemaining = ts.ToCanonicalString();
                }
                catch (FormatException)
                {
                    throw new ArgumentOutOfRangeException("value", TimeRemainingName);
                }
            }
        }
        private string timeRemaining;

        /// <summary>
        /// TimeRemaining is omitted from the XML until it has been set.
        /// </summary>
        [XmlIgnore]
        public bool TimeRemainingSpecified
        {
            get { return this.timeRemaining != null; }
        }

        /// <summary>
        /// The name of the credential.
        /// </summary>
        private string name = "_";

        /// <summary>
        /// The URL of the service that can update these credentials.
        /// </summary>
        private string serviceUrl = string.Empty;

        /// <summary>
        /// Gets/sets the display name.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">Null or empty string.</exception>
        [XmlElement(ElementName=DisplayName, IsNullable=false)]
        public string Name
        {
            get { return name; }
            set
            {
                // The default "_" keeps this required element non-empty when no name is given.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentOutOfRangeException("value", DisplayName);
                }
                name = value;
            }
        }

        /// <summary>
        /// Sets the authentication information id. This will be forced to empty string if not set.
        /// </summary>
        /// <exception cref="ArgumentNullException">Null string specified.</exception>
        [XmlElement(ElementName=AuthenticationInfoIdName, IsNullable=false)]
        public string Id
        {
            get { return authId; }
            set
            {
                // Only null is rejected; an empty id is allowed.
                if (value == null)
                {
                    throw new ArgumentNullException("value", AuthenticationInfoIdName);
                }
                authId = value;
            }
        }

        /// <summary>
        /// Gets/sets the URL of the service that will do the credential updating.
        /// </summary>
        /// <exception cref="ArgumentNullException">Null string specified.</exception>
        [XmlElement(ElementName=UpdateServiceName, IsNullable=false)]
        public string UpdateServiceUrl
        {
            get { return serviceUrl; }
            set
            {
                // Only null is rejected; an empty URL is allowed.
                if (value == null)
                {
                    throw new ArgumentNullException("value", UpdateServiceName);
                }

                serviceUrl = value;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public CredentialUpdateInfo()
        {
            // Goes through the setters, so a new instance serializes Name as "_" and writes Id and
            // UpdateServiceUrl as empty elements.
            this.Name = "_";
            this.Id = string.Empty;
            this.UpdateServiceUrl = string.Empty;
        }
    }

    /// <summary>
    /// Request token response that includes a weblogoff url.
    /// </summary>
    [XmlRoot(ElementName = RequestTokenResponse.RootElementName, Namespace = RequestTokenResponse.Namespace)]
    public class RequestTokenResponseWithCredentialUpdateWebLogoff : RequestTokenResponseWithCredentialUpdate, IWebLogoffUrlContainer
    {
        /// <summary>
        /// Namespace used for contents that are in the web logoff namespace.
        /// </summary>
        const string WebLogoffNamespace = "http://obrotro.com/delivery-services/1-0/auth/weblogoff";

        /// <summary>
        /// The web logoff url element name.
        /// </summary>
        const string WebLogoffUrlElementName = "webLogoffUrl";

        /// <summary>
        /// The url that can be used for web logoff.
        /// </summary>
        [XmlElement(ElementName=WebLogoffUrlElementName, Namespace=WebLogoffNamespace, IsNullable=false)]
        public string WebLogoffUrl { get; set; }
    }
}
