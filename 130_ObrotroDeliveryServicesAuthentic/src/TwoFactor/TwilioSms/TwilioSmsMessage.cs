using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.TwoFactor.TwilioSms
{
    /// <summary>
    /// Data contract for a message reply from the SMS service; JSON member names follow that
    /// service's snake_case fields.
    /// </summary>
    [DataContract]
    public class TwilioSmsMessage
    {
        [DataMember(Name = "account_sid")]
        public string AccountSid { get; set; }

        /// <summary>
        /// The version of the Programmable Messaging REST API used to handle this message.
        /// </summary>
        [DataMember(Name = "api_version")]
        public string ApiVersion { get; set; }

        [DataMember(Name = "body")]
        public string Body { get; set; }

        /// <summary>
        /// The date and time that the message was created.
        /// </summary>
        [DataMember(Name = "date_created")]
        public string DateCreated { get; set; }

        /// <summary>
        /// The date and time that the message was sent by Twilio.
        /// </summary>
        [DataMember(Name = "date_sent")]
        public string DateSent { get; set; }

        /// <summary>
        /// The date and time that the message was last updated.
        /// </summary>
        /// <seealso cref="DateCreated"/> <seealso cref="DateSent"/>
        [DataMember(Name = "date_updated")]
        public string DateUpdated { get; set; }

        [DataMember(Name = "direction")]
        public string Direction { get; set; }

        [DataMember(Name = "from")]
        public string From { get; set; }

        /// <summary>
        /// The amount billed for this message.
        /// </summary>
        [DataMember(Name = "price")]
        public string Price { get; set; }

        [DataMember(Name = "sid")]
        public string Sid { get; set; }

        [DataMember(Name = "status")]
        public string Status { get; set; }

        [DataMember(Name = "to")]
        public string To { get; set; }

        /// <summary>
        /// This property has no DataMember attribute, so deserialization never fills it; only the
        /// failure paths in FromJson below set it.
        /// </summary>
        public TwilioRestException RestException { get; set; }

        /// <summary>
        /// Helper method to deserialize JSON into <see cref="TwilioSmsMessage"/>.
        /// </summary>
        public static TwilioSmsMessage FromJson(string json)
        {
            // Null, empty or whitespace-only input returns null instead of a failed message, so a
            // null result means there was no body at all.
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            try
            {
                using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                {
                    var serializer = new DataContractJsonSerializer(typeof(TwilioSmsMessage),
                        new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true });
                    return (TwilioSmsMessage)serializer.ReadObject(ms);
                }
            }
            catch (Exception ex)
            {
                // On a parse failure, callers get a message with Status "failed" and a
                // RestException coded "-1" that carries the exception text, so checking Status
                // alone catches both service failures and parse failures.
                return new TwilioSmsMessage()
                {
                    Status = "failed",
                    RestException = new TwilioRestException()
                    {
                        Code = "-1",
                        Message = ex.ToString(),
                        MoreInfo = "Failed deserialization",
                        Status = "failed"
                    }
                };
            }
        }

        /// <summary>
        /// Helper method to deserialize JSON bytes into <see cref="TwilioSmsMessage"/>.
        /// </summary>
        public static TwilioSmsMessage FromJson(byte[] json)
        {
            // A null or zero-length array returns null, the same as an empty string.
            if (json == null || json.Length == 0)
            {
                return null;
            }

            try
            {
                using (var ms = new MemoryStream(json))
                {
                    var serializer = new DataContractJsonSerializer(typeof(TwilioSmsMessage),
                        new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true });
                    return (TwilioSmsMessage)serializer.ReadObject(ms);
                }
            }
            catch (Exception ex)
            {
                // Both overloads use code "-1" for a parse failure, so the code does not show
                // which overload failed.
                return new TwilioSmsMessage()
                {
                    Status = "failed",
                    RestException = new TwilioRestException()
                    {
                        Code = "-1",
                        Message = ex.ToString(),
                        MoreInfo = "Failed deserialization",
                        Status = "failed"
                    }
                };
            }
        }
    }
}
