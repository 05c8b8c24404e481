/*
 * A web receiver site address as read from a data-contract "url" member. It can turn that address
 * into a Uri and check that it is an absolute http or https address, recording a failure under a
 * key built from the gateway and receiver positions.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration
{
    [Serializable]
    [DataContract]
    public class ReceiverForWebSite
    {
        [DataMember(Name = "url")]
        public string Url { get; set; }

        public Uri ReceiverUri
        {
            // A new Uri is built on every read. It is null when Url is null or empty.
            get { return !string.IsNullOrEmpty(Url) ? new Uri(Url) : null; }
        }

        public bool Validate(Dictionary<string, string> invalidFields, int gatewayPosition, int receiverPosition)
        {
            bool isValid = true;
            // The || stops early, so ReceiverUri is only built once the string is a well-formed
            // absolute URI. That keeps null and malformed values from reaching the Uri
            // constructor.
            if (!Uri.IsWellFormedUriString(Url, UriKind.Absolute)
                || (ReceiverUri.Scheme != Uri.UriSchemeHttp && ReceiverUri.Scheme != Uri.UriSchemeHttps))
            {
                // Dictionary.Add throws if the same key is added twice, so each gateway/receiver
                // position pair can be recorded only once per dictionary.
                invalidFields.Add(GetField("url", gatewayPosition, receiverPosition), Url);
                isValid = false;
            }

            return isValid;
        }

        private static string GetField(string fieldName, int gatewayPosition, int receiverPosition)
        {
            // For example, ("url", 2, 1) gives "Gateway (2) ReceiverUrl (1) url".
            return string.Format("Gateway ({0}) ReceiverUrl ({1}) {2}", gatewayPosition, receiverPosition, fieldName);
        }

        public ReceiverForWebSite Clone()
        {
            var clone = new ReceiverForWebSite
            {
                Url = this.Url
            };

            return clone;
        }
    }
}
