namespace Obrotro.DeliveryServices.Security.Messages
{
    using System;
    using System.IO;
    using System.Xml.Serialization;
    using System.Security.Cryptography.X509Certificates;


    /// <summary>
    /// The request token response message.
    /// </summary>
    [XmlRoot(ElementName = RootElementName, Namespace = Namespace)]
    public class RequestTokenResponse
    {
        /// <summary>
        /// The request token response namespace.
        /// </summary>
        public const string Namespace = "http://obrotro.com/delivery-services/1-0/auth/requesttokenresponse";


        /// <summary>
        /// The root element name for the request token response.
        /// </summary>
        public const string RootElementName = "requesttokenresponse";

        /// <summary>
        /// The for service element name for the response.
        /// </summary>
        public const string ForServiceElementName = "for-service";

        /// <summary>
        /// The url with which this token was obtained.
        /// </summary>
        public const string ForServiceUrlElementName = "for-service-url";

        /// <summary>
        /// The element name for the issued on element.
        /// </summary>
        public const string IssuedElementName = "issued";

        /// <summary>
        /// The element name for the expiry element.
        /// </summary>
        public const string ExpiryElementName = "expiry";

        /// <summary>
        /// The element name for the lifetime element.
        /// </summary>
        public const string LifetimeElementName = "lifetime";

        /// <summary>
        /// The element name for the token template element.
        /// </summary>
        public const string TokenTemplateElementName = "token-template";

        /// <summary>
        /// The element name for the token element.
        /// </summary>
        public const string TokenElementName = "token";

        /// <summary>
        /// The content type of this response.
        /// </summary>
        public const string ContentType = "application/vnd.obrotro.requesttokenresponse+xml";

        /// <summary>
        /// Default encoding.
        /// </summary>
        public static System.Text.Encoding ContentEncoding = new System.Text.UTF8Encoding(false);


        /// <summary>
        /// Id of service that issued this token.
        /// </summary>
        private string serviceId = string.Empty;


        /// <summary>
        /// Date/time (UTC) when this token was issued.
        /// </summary>
        private string issued;


        /// <summary>
        /// Date/time (UTC) when this token expires.
        /// </summary>
        private string expiry;


        /// <summary>
        /// The duration (after the issued time) when this token expires.
        /// </summary>
        private string lifetime;


        /// <summary>
        /// The text the issuer expects the client to put inside a wrapper for later insertion
        /// in a request header.
        /// </summary>
        private string tokenTemplate;


        /// <summary>
        /// The token string.
        /// </summary>
        private string token;


        /// <summary>
        /// Constructor.
        /// </summary>
        public RequestTokenResponse()
        {
            // Maps Namespace as the default. Subclasses add their own prefixes to this same
            // instance before Write uses it.
            Namespaces = new XmlSerializerNamespaces();
            Namespaces.Add("", Namespace);
        }

        /// <summary>
        /// Gets/sets the namespaces for this intance.
        /// </summary>
        protected XmlSerializerNamespaces Namespaces { get; set; }

        /// <summary>
        /// Gets/sets the service identification.
        /// </summary>
        /// <exception cref="ArgumentNullException">Setting to a null/emtpy string.</exception>
        [XmlElement(ElementName=ForServiceElementName, IsNullable=false)]
        public string ServiceId
        {
            get { return serviceId; }
            set
            {
                // The field starts empty, so an id that was never set makes IsValid false.
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException("value", RequestTokenResponse.ForServiceElementName);
                    
                serviceId = value;
            }
        }
                                               
        /// <summary>
        /// The date/time when the token was issued.
        /// </summary>
        /// <exception cref="ArgumentNullException">The value is null or empty.</exception>
        /// <exception cref="FormatException">The value is not a valid xmlSchema datetime</exception>
        [XmlElement(ElementName=IssuedElementName, IsNullable=false)]
        public string Issued
        {
            get { return issued; }
            set
            {
                // The parse only rejects text that is not a date. The original string is stored
                // unchanged, so its exact text round-trips. Invariant culture keeps this
                // independent of server locale, and RoundtripKind honours a trailing Z or offset.
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException("value", IssuedElementName);

                // ensure string is valid
                DateTime dt = DateTime.Parse(value, System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat, System.Globalization.DateTimeStyles.RoundtripKind);

                issued = value;
            }
        }

        /// <summary>
        /// The date/time when the token will expire.
        /// </summary>
        /// <exception cref="ArgumentNullException">The value is null or empty.</exception>
        /// <exception cref="FormatException">The value is not a valid xmlSchema datetime</exception>
        [XmlElement(ElementName=ExpiryElementName, IsNullable=false)]
        public string Expiry
        {
            get { return expiry; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException("value", ExpiryElementName);

                // Validation only, as in Issued; the text is stored as given.
                DateTime dt = DateTime.Parse(value, System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat, System.Globalization.DateTimeStyles.RoundtripKind);

                expiry = value;
            }
        }

        /// <summary>
        /// The lifetime of the token.
        /// </summary>
        /// <exception cref="ArgumentNullException">The value is null or empty.</exception>
        /// <exception cref="FormatException">The value is not a valid timespan</exception>
        [XmlElement(ElementName=LifetimeElementName, IsNullable=false)]
        public string Lifetime
        {
            get { return lifetime; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException("value", LifetimeElementName);

                // Throws FormatException or OverflowException on bad input. The stored form is
                // canonical, not the input: "12:30" is stored as "0.12:30:00".
                TimeSpan ts = TimeSpan.Parse(value);

                // set a canonicalized version
                lifetime = ts.ToCanonicalString();
            }
        }

        /// <summary>
        /// Calculates and sets the lifetime, issued and expiry times for this token.
        /// </summary>
        /// <param name="dtIssued">The date/time when this token was issued.</param>
        /// <param name="dtExpiry">The date/time when this token will expire.</param>
        /// <exception cref="ArgumentOutOfRangeException">dtExpiry is earlier than dtIssued.</exception>
        public void SetTokenLifetime(DateTime dtIssued, DateTime dtExpiry)
        {
            // Equal times are allowed and give a lifetime of "0.00:00:00".
            if (dtExpiry < dtIssued)
                throw new ArgumentOutOfRangeException("dtExpiry");

            // DateTime subtraction ignores Kind, so both arguments need the same kind for the
            // lifetime to match the issued and expiry strings.
            TimeSpan lt = dtExpiry - dtIssued;

            // This will set the lifetime according to the content of the span
            lifetime = lt.ToCanonicalString();

            // Writes the fields directly, without the setters. "o" after conversion to UTC gives
            // text such as 2008-08-20T11:54:07.5030000Z. An Unspecified kind is treated as local
            // time.
            issued = dtIssued.ToUniversalTime().ToString("o");
            expiry = dtExpiry.ToUniversalTime().ToString("o");
        }

        /// <summary>
        /// The client should wrap the token in a template as it would
        /// like it to be included in request headers. ALWAYS LEAVE THIS
        /// NULL IF THIS TOKEN IS BEING CREATED FROM A REQUEST TOKEN. This is only of use to the
        /// STA!
        /// </summary>
        /// <exception cref="ArgumentNullException">The specified value is null.</exception>
        [XmlElement(ElementName=TokenTemplateElementName, IsNullable=false)]
        public string TokenTemplate
        {
            get { return tokenTemplate; }
            set
            {
                // Only null is rejected. An empty template is valid, but it must still be set,
                // because the field starts null and IsValid requires non-null.
                if (value == null)
                    throw new ArgumentNullException("value", TokenTemplateElementName);

                tokenTemplate = value;
            }
        }

        /// <summary>
        /// The actual token
        /// </summary>
        [XmlElement(ElementName=TokenElementName, IsNullable=false)]
        public string Token
        {
            get { return token; }
            set
            {
                // A null or empty token throws.
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException("value", TokenElementName);

                token = value;
            }
        }

        /// <summary>
        /// Flag to check if the security token data is in a consistent state, i.e. all
        /// required fields are populated and the XML serialization can be shared.
        /// </summary>
        [XmlIgnore]
        public virtual bool IsValid
        {
            get
            {
                DateTime tst;
                TimeSpan tsp;
                // Every field must be set. Only the template may be empty.
                bool result = !string.IsNullOrEmpty(this.ServiceId)
                        && !string.IsNullOrEmpty(this.Token)
                        && (this.TokenTemplate != null)
                        && !string.IsNullOrEmpty(this.Expiry) && DateTime.TryParse(Expiry, out tst)
                        && !string.IsNullOrEmpty(this.Issued) && DateTime.TryParse(Issued, out tst)
                        && !string.IsNullOrEmpty(this.Lifetime) && TimeSpan.TryParse(Lifetime, out tsp);

                if (!result)
                {
                    Obrotro.DeliveryServices.Diagnostics.Tracer tracer = Diagnostics.Trace.Tracer;
                    // The check skips building the trace lines when error tracing is off.
                    if (tracer.TraceError)
                    {
                        tracer.WriteError("RequestTokenResponse Error, was invalid.");
                        tracer.WriteError("\tExpiry: {0}", Expiry);
                        tracer.WriteError("\tIssued: {0}", Issued);
                        tracer.WriteError("\tLifetime: {0}", Lifetime);
                        tracer.WriteError("\tFor service: {0}", this.ServiceId);
					    tracer.WriteError("\tRequired Token Template: {0}", this.TokenTemplate);
					    tracer.WriteError("\tToken: {0}", Token);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Writes the data of this instance as XML to the given stream.
        /// The Format of the written stream is as follows:
        /// 
        ///     UTF-8 encoded, XML
        ///     </?xml version="1.0" encoding="utf-8"?>
        ///     <requesttokenresponse xmlns="http://obrotro.com/delivery-services/1-0/auth/requesttokenresponse">
        ///         <for-service>...</for-service>
        ///         <issued>2008-08-20T11:54:07.503Z</issued>
        ///         <expiry>2008-08-21T11:58:27.1614824Z</expiry>
        ///         <lifetime>1.00:00:00</lifetime>
        ///         <token-template></token-template>
        ///         <token>
        ///             fVACQZHzFihKhSi9c4GyRqfSWrBnEbvX1qSSz4vaJwN6fpPsoX2+ykqZka6vFvKRPBdbaNqJRFlpvuBoq9/ZRgf2p53MPCTt+veo8C1rItYo+JJYLOZLHsZH7mTjd/wGSch56JOlGQbaEZo6G6AXo25+Fq5GuoPs2I/NpwsLjNA=
        ///         </token>
        ///     </requesttokenresponse>
        /// 
        /// <exception cref="ArgumentNullException">stream is null.</exception>
        /// <exception cref="RequestTokenResponseException">The content of this instance is incomplete or otherwise invalid.</exception>
        /// </summary>
        /// <param name="stream">The stream to which to write.</param>
        public void Write(Stream stream)
        {
            // An incomplete response is never written. The exception carries no message, and the
            // reason appears only in the error trace.
            if (!this.IsValid)
                throw new Exceptions.RequestTokenResponseException();

            // GetType() makes subclasses serialize their extra members under the same root
            // element. Namespaces carries their prefixes.
            XmlSerializer serializer = new XmlSerializer(this.GetType());
            // No BOM. The writer is not closed, so the caller owns the stream.
            System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(stream, ContentEncoding);

            serializer.Serialize(writer, this, Namespaces);
        }
    }

    /// <summary>
    /// Provides extension methods for the timespan class.
    /// </summary>
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// Converts a TimeSpan to a canonical version of its serialization. This is because it does not seem to always give us the same result and this
        /// is important in situations where onesper tests equality for string content deserialized verses string contents serialized.
        /// </summary>
        /// <param name="timeSpan">Timespan to convert.</param>
        /// <returns>String serialization of the timespan value in canonical format - [-][d.]hh:mm:ss[.fffffff]</returns>
        [System.ComponentModel.Localizable(false)]
        public static string ToCanonicalString(this TimeSpan timeSpan)
        {
            // The sign is taken first and Duration() removes it, so every part prints as positive
            // after a single leading "-": minus 90 minutes gives "-0.01:30:00".
            var isNegative = timeSpan < TimeSpan.Zero;
            var duration = timeSpan.Duration();
            // This is not likely to ever happen since we serialize StoreFront intervals to whole seconds and the TimeSpan representation
            // is in ticks, but we can use it...
            if (duration.Milliseconds > 0)
            {
                // Only whole milliseconds are kept. 1.5 seconds gives "0.00:00:01.500", and finer
                // ticks are dropped.
                return string.Format("{0}{1}.{2:00}:{3:00}:{4:00}.{5:000}", isNegative ? "-" : string.Empty, duration.Days, duration.Hours, duration.Minutes,
                                     duration.Seconds, duration.Milliseconds);
            }
            else
            {
                // Days are always written, even when zero: one day gives "1.00:00:00", matching
                // the sample lifetime.
                return string.Format("{0}{1}.{2:00}:{3:00}:{4:00}", isNegative ? "-" : string.Empty, duration.Days, duration.Hours, duration.Minutes,
                                     duration.Seconds);
            }
        }
    }
}
