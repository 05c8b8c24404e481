#pragma warning disable 1591 // Ignore missing XML comments.

namespace Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt
{
    using System;
    using System.Collections.Generic;
    using System.IdentityModel.Tokens;
    using System.Runtime.Serialization;
    using System.Security.Claims;
    using System.Text;

    using Obrotro.DeliveryServices.Security.Tokens.Jwt.Helpers;

    /// <summary>
    /// Payload whose JSON is built by hand: each entry's value goes through the
    /// DataContractJsonSerializer helper, so data-contract claim values keep their member names and
    /// order.
    /// </summary>
    [DataContract]
    public class JwtPayloadDataContract : JwtPayload
    {
        public JwtPayloadDataContract(string issuer, string audience, IEnumerable<Claim> claims, DateTime start, DateTime expiry)
            : base(issuer, audience, claims, start, expiry)
        {
        }

        /// <summary>
        /// Writes every payload entry as "key": value; keys go in unescaped, so a key holding a
        /// quote or backslash breaks the output.
        /// </summary>
        public override string SerializeToJson()
        {
            StringBuilder payload = new StringBuilder("{");

            foreach (KeyValuePair<string, object> keyPair in this)
            {
                // A null value throws here, since ToJson calls GetType on its target.
                payload.Append("\"" + keyPair.Key + "\": " + keyPair.Value.ToJson() + ",");
            }

            //Remove the excess comma
            payload.Remove(payload.Length - 1, 1);
            // With no entries the comma removal deletes the opening brace, so an empty payload
            // comes out as "}" alone.
            payload.Append("}");

            // Although a JSON parser would have no problem parsing a string such as http:\/\/example\/, it doesn't serve the correct purpose. 
            // Removing the back-slashes to maintain the validity of the JSON string.
            return payload.ToString().Replace("\\/", "/");
        }
    }
}
