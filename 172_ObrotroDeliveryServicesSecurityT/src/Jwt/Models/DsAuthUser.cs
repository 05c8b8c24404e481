namespace Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt.Models
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwe;

    /// <summary>
    /// The OIDC token data model - this is the type that will be serialsed to/from JSON
    /// </summary>
    [DataContract]
    public class DsAuthUser
    {
        /// <summary>
        /// Claim name under which this object travels in the token; matches the ctx_dsauth_user
        /// member of OidcIdToken.
        /// </summary>
        public const string ClaimName = "ctx_dsauth_user";

        /// <summary>
        /// Gets or sets the JUL user id
        /// </summary>
        [DataMember(Name = "user", Order = 1)]
        public string User { get; set; }

        /// <summary>
        /// Gets or sets the cloud customer path normally Athena Customer/Domain
        /// </summary>
        [DataMember(Name = "account", Order = 2)]
        public string Account { get; set; }

        /// <summary>
        /// Gets or sets the authentication method classification normally one of SAML, KERBEROS, SMARTCARD, EXPLICIT, ANONYMOUS or PASSTHROUGH.
        /// </summary>
        [DataMember(Name = "auth_method", Order = 3)]
        public string AuthenticationMethod { get; set; }

        /// <summary>
        /// Gets or sets a value authentications when the end user provided credentials
        /// </summary>
        [DataMember(Name = "authenticated", Order = 4)]
        public bool Authenticated { get; set; }

        /// <summary>
        /// Gets or sets a value for credential impersonation level
        /// </summary>
        [DataMember(Name = "imp_lvl", Order = 5)]
        public ImpersonationLevel ImpersonationLevel { get; set; }

        /// <summary>
        /// Gets or sets a list of key/value pairs of directory attributes
        /// </summary>
        [DataMember(Name = "attribs", EmitDefaultValue = false, Order = 6)]
        public Dictionary<string, string> DirectoryAttributes { get; set; }

        /// <summary>
        /// Gets or sets the claim type to value mapping for other claims not represented by properties in this class
        /// </summary>
        [DataMember(Name = "other", EmitDefaultValue = false, Order = 7)]
        public List<JsonClaim> OtherClaims { get; set; }
    }

}
