namespace Obrotro.DeliveryServices.Authentication.Saml20.Models
{
    using System.IO;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Json;

    using Obrotro.DeliveryServices.CoreUtilities;

    /// <summary>
    /// The results from a webview authentication.
    /// </summary>
    [DataContract]
    public class SamlWebViewResult
    {
        /// <summary>
        /// Gets or sets the SAML response string.
        /// </summary>
        /// <value>
        /// The saml response.
        /// </value>
        [DataMember(Name = SamlConstants.SamlResponseFieldName)]
        public string SamlResponse { get; set; }

        /// <summary>
        /// Creates a compressed string with the <see cref="SamlWebViewResult" /> members.
        /// </summary>
        /// <returns>A compressed json string.</returns>
        public string ToWebViewResult()
        {
            // The JSON is compressed before encoding so the payload stays short enough to hand
            // back through an embedded browser view.
            string json = this.ToJson();
            byte[] raw = json.Compress();
            // Web-safe Base64 keeps the packed result usable in URLs and form fields;
            // FromWebViewResult must reverse exactly these steps in the opposite order.
            return raw.ToWebsafeBase64(true);
        }

        /// <summary>
        /// Converts the web view result to an instance of <see cref="SamlWebViewResult" />.
        /// </summary>
        /// <param name="result">The compressed SamlWebViewResult.</param>
        /// <returns>An initialized <see cref="SamlWebViewResult" />.</returns>
        public static SamlWebViewResult FromWebViewResult(string result)
        {
            // Empty or whitespace input yields null rather than an exception, so callers must
            // check for null.
            if (string.IsNullOrWhiteSpace(result))
            {
                return null;
            }

            // Reverses ToWebViewResult: web-safe Base64 decode, then decompress, then JSON parse.
            return FromJson(result.FromWebsafeBase64().Decompress());
        }

        /// <summary>
        /// Returns the <see cref="SamlWebViewResult" /> as a json string.
        /// </summary>
        /// <returns>A json string representation of the <see cref="SamlWebViewResult" />.</returns>
        public string ToJson()
        {
            using (var stream = new MemoryStream())
            {
                // Uses the runtime type, so a derived class serializes its own data members too;
                // FromJson always reads back as the base type.
                var jsonSerializer = new DataContractJsonSerializer(
                    GetType(), 
                    new DataContractJsonSerializerSettings
                        {
                            UseSimpleDictionaryFormat = true
                        });
                jsonSerializer.WriteObject(stream, this);
                // The stream must be rewound after writing, or the reader would start at the end
                // and return an empty string.
                stream.Position = 0;
                using (var sr = new StreamReader(stream))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Converts the specified json string to a <see cref="SamlWebViewResult" />.
        /// </summary>
        /// <param name="json">The json string representation.</param>
        /// <returns>An initialized <see cref="SamlWebViewResult" />.</returns>
        public static SamlWebViewResult FromJson(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            // The JSON text is read as UTF-8, matching what DataContractJsonSerializer writes by
            // default.
            using (var jsonStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(json)))
            {
                return FromJson(jsonStream);
            }
        }

        /// <summary>
        /// Converts the specified json stream to a <see cref="SamlWebViewResult" />.
        /// </summary>
        /// <param name="jsonStream">The json stream.</param>
        /// <returns>An initialized <see cref="SamlWebViewResult" />.</returns>
        /// <exception cref="System.ArgumentNullException">jsonStream</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">jsonStream</exception>
        public static SamlWebViewResult FromJson(Stream jsonStream)
        {
            if (jsonStream == null)
            {
                throw new System.ArgumentNullException("jsonStream");
            }

            // A closed or write-only stream is rejected up front instead of failing inside the
            // serializer.
            if (!jsonStream.CanRead)
            {
                throw new System.ArgumentOutOfRangeException("jsonStream");
            }

            var ser = new DataContractJsonSerializer(
                typeof(SamlWebViewResult), 
                new DataContractJsonSerializerSettings
                    {
                        UseSimpleDictionaryFormat = true
                    });
            // The field is bound by the data member name SAMLResponse, so the JSON key must match
            // that constant exactly.
            return (SamlWebViewResult)ser.ReadObject(jsonStream);
        }
    }
}
