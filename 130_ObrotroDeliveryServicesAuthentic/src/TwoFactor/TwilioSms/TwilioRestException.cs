/*
 * Holds the error body that Twilio returns in JSON, with four string fields mapped by DataMember
 * names. The two FromJson overloads, one for a string and one for bytes, return null when given no
 * input. When parsing fails they do not throw; they return a synthetic error instead.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.TwoFactor.TwilioSms
{
    /// <summary>
    /// Class to encapsulate the error returned by Twilio, if the Create SMS Message API fails.
    /// </summary>
    [DataContract]
    public class TwilioRestException
    {
        [DataMember(Name = "code")]
        public string Code { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        [DataMember(Name = "more_info")]
        public string MoreInfo { get; set; }

        [DataMember(Name = "status")]
        public string Status { get; set; }

        /// <summary>
        /// Helper method to deserialize JSON into <see cref="TwilioRestException"/>.
        /// </summary>
        public static TwilioRestException FromJson(string json)
        {
            // Null, empty or whitespace-only input yields null rather than an error object, so
            // callers must check for null.
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            try
            {
                using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                {
                    var serializer = new DataContractJsonSerializer(typeof(TwilioRestException),
                        new DataContractJsonSerializerSettings {UseSimpleDictionaryFormat = true});
                    return (TwilioRestException) serializer.ReadObject(ms);
                }
            }
            catch (Exception ex)
            {
                // The exception text goes into Message, and Code "-3" marks a failure in the
                // string overload. The byte overload uses "-4", so the two failures can be told
                // apart.
                return new TwilioRestException()
                {
                    Code = "-3",
                    Message = ex.ToString(),
                    MoreInfo = "Failed error deserialization",
                    Status = "failed"
                };
            }
        }

        /// <summary>
        /// Helper method to deserialize json bytes into <see cref="TwilioRestException"/>.
        /// </summary>
        public static TwilioRestException FromJson(byte[] json)
        {
            // An empty array is treated like null. Unlike the string overload, whitespace-only
            // bytes still go on to the parser.
            if (json == null || json.Length == 0)
            {
                return null;
            }

            try
            {
                using (var ms = new MemoryStream(json))
                {
                    var serializer = new DataContractJsonSerializer(typeof(TwilioRestException),
                        new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true });
                    return (TwilioRestException)serializer.ReadObject(ms);
                }
            }
            catch (Exception ex)
            {
                // Mirrors the string overload's fallback, but Code is "-4" so the failing path
                // stays identifiable.
                return new TwilioRestException()
                {
                    Code = "-4",
                    Message = ex.ToString(),
                    MoreInfo = "Failed error deserialization",
                    Status = "failed"
                };
            }
        }
    }
}
