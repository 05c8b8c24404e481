/*
 * A gateway STA entry with a URL and an id, both data-contract members. Validate checks that the
 * URL is absolute and well-formed, recording a failure under a key built from the gateway and STA
 * positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration
{
    [Serializable]
    [DataContract]
    public class Sta
    {
        [DataMember(Name = "url")]
        public string Url;

        [DataMember(Name = "id")]
        public string Id;

        public bool Validate(Dictionary<string, string> invalidFields, int gatewayPosition, int staPosition)
        {
            // The only check is that the URL is absolute and well-formed; the id is not checked.
            if (!Uri.IsWellFormedUriString(Url, UriKind.Absolute))
            {
                invalidFields.Add(GetField("url", gatewayPosition, staPosition), Url);
            }

            // True if there aren't any validation errors
            return !invalidFields.Any();
        }

        private static string GetField(string fieldName, int gatewayPosition, int staPosition)
        {
            // For example, ("url", 0, 3) gives "Gateway (0) Sta (3) url".
            return string.Format("Gateway ({0}) Sta ({1}) {2}", gatewayPosition, staPosition, fieldName);
        }

        public Sta Clone()
        {
            var clone = new Sta
            {
                Url = this.Url,
                Id = Id
            };
            return clone;
        }
    }
}
