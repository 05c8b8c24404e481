namespace Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt.Models
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Json;
    using System.Security.Claims;
    using System.Text;

    /// <summary>
    /// This is the JWT token that will be exchanged between the dumb CILP/unify sites
    /// </summary>
    [DataContract]
    public class OidcIdToken
    {
        /// <summary>
        /// Gets or sets the Issuer - which identifies Unify tokens
        /// </summary>
        [DataMember(Name = "iss")]
        public string Issuer { get; set; }

        /// <summary>
        /// Gets or sets the Issuer's subject - which is the set of DumbSite identities that will consume
        /// the Unify token instance 
        /// </summary>
        [DataMember(Name = "sub")]
        public string Subject { get; set; }

        /// <summary>
        /// Gets or sets the OIDC format name for the service recipient of the token
        /// </summary>
        [DataMember(Name = "name", EmitDefaultValue = false)]
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the Audience - in clearpass they archetype the audience as RelyingParty
        /// </summary>
        [DataMember(Name = "aud")]
        public string Audience { get; set; }

        /// <summary>
        /// Gets or sets the Expiry time as #seconds since Jan 1, 1970 (UTC)
        /// </summary>
        [DataMember(Name = "exp")]
        public string ExpiryTime { get; set; }

        /// <summary>
        /// Gets or sets the Issued at time as #seconds since Jan 1, 1970 (UTC)
        /// </summary>
        [DataMember(Name = "iat")]
        public string IssuedAtTime { get; set; }

        /// <summary>
        /// Gets or sets the Original authentication time as #seconds since Jan 1, 1970 (UTC) - 
        /// This is used when we decide to "refresh" the effective credentials
        /// </summary>
        [DataMember(Name = "auth_time", EmitDefaultValue = false)]
        public string AuthenticationTime { get; set; }

        /// <summary>
        /// Gets or sets the Recipient's nonce - to be returned in the JWE containing specific subject claims for
        /// the CloudServices identity used when requesting an OAuth token
        /// </summary>
        [DataMember(Name = "nonce", EmitDefaultValue = false)]
        public string Nonce { get; set; }

        /// <summary>
        /// Gets or sets the Auth Context Class reference - the suggested higher level action that will impact the approved "authentication context classes":
        /// e.g. password protected transport (PPT) versus smart card versus multi-factor confirmed
        /// </summary>
        [DataMember(Name = "acr", EmitDefaultValue = false)]
        public string AuthenticationContextClass { get; set; }

        /// <summary>
        /// Gets or sets the OIDC list of authentication method specifics - this is useful for audit tracing but never checked at time of use by other parties
        /// e.g. url:samlv2:assertion, pwd, smartcard arrays of authentication method(s)
        /// used to authenticate the authorised end-user. There is also no requirement 
        /// that a specific amr value to be used to qualify the type or strength of the
        /// authentication performed, nor what amr values to assert. The profile 
        /// definition itself must specify how amr values are to be used if the profile 
        /// is to convey such information. Actual amr values are defined in section 2.4.11 
        /// of JWT.
        /// </summary>
        [DataMember(Name = "amr", EmitDefaultValue = false)]
        public List<string> AuthenticationMethods { get; set; }

        /// <summary>
        /// Gets or sets the Authorised Party - version of hte Audience value - AUDIENCE is optional if this claim is present - apparently
        /// replicated from an earlier oidc tuple
        /// </summary>
        [DataMember(Name = "azp", EmitDefaultValue = false)]
        public string AuthorizedParty { get; set; }

        /// <summary>
        /// Gets or sets an OAuth token - for performance and when utilised - a scoped limited privilege oauth token
        /// that can be used to access specific resources on that saas service. It is important
        /// that SAAS use this token as a proof of resource and ensure the resource given
        /// the oauth token matches that resource being requested by the user.
        /// </summary>
        [DataMember(Name = "ctx_token", EmitDefaultValue = false)]
        public string AccessToken { get; set; }

        /// <summary>
        /// Gets or sets the authentication domain id - the domain scope of authentication that produced
        /// this jwt. Containing services need to know this value for auto-mapping or JIT provisioning reasons.
        /// </summary>
        [DataMember(Name = "ctx_auth_domain", EmitDefaultValue = false)]
        public string AuthDomain { get; set; }

        /// <summary>
        /// Gets or sets the CredentialWalletReference - provided its a valid obrotro site - this provides a site preferences for storing or accessing members of the intersection credential ids ( if any )
        /// </summary>
        [DataMember(Name = "ctx_cred", EmitDefaultValue = false)]
        public CredentialWalletReference WalletReference { get; set; }

        /// <summary>
        /// Gets or sets the user - a catch all set of of other user attributes that tie together different end-user identity "attributes" that can be resolved
        /// by different services - oid=&lt;archetype&gt;/&lt;domain&gt;:&lt;guid&gt;, upn=&lt;archetype&gt;/&lt;domain&gt;?&lt;ns&gt;, sid=&lt;archetype&gt;/&lt;domain&gt;/&ns&<guid>, email=?&lt;ns&gt;
        /// </summary>
        [DataMember(Name = "ctx_user", EmitDefaultValue = false)]
        public User User { get; set; }

        /// <summary>
        /// Gets or sets the Frankenstein authentication object that allows the migration of the old DSAuth to recieve and parse the OIDC token
        /// </summary>
        [DataMember(Name = "ctx_dsauth_user", EmitDefaultValue = false)]
        public DsAuthUser DsAuthUser { get; set; }

        /// <summary>
        /// Gets or sets the user's composite group membership list
        /// </summary>
        [DataMember(Name = "ctx_groups", EmitDefaultValue = false)]
        public List<string> Groups { get; set; }

        /// <summary>
        /// Gets or sets the user's arbitrary attributes
        /// </summary>
        [DataMember(Name = "ctx_tags", EmitDefaultValue = false)]
        public List<string> Tags { get; set; }

        /// <summary>
        /// Gets or sets a value especially for the urn client type on URNs containing the URL of this endpoint
        /// </summary>
        [DataMember(Name = "ctx_srv_url", EmitDefaultValue = false)]
        public string ServiceUrl { get; set; }

        /// <summary>
        /// Omitted from the JSON when null, like the other ctx_ members.
        /// </summary>
        [DataMember(Name = "ctx_rtt", EmitDefaultValue = false)]
        public string RequestTokenTemplate { get; set; }

        /// <summary>
        /// Deserialize a JSON string to a unify token
        /// </summary>
        /// <param name="json">The JSON serialised string</param>
        /// <returns>
        /// A hydrated unify token instance
        /// </returns>
        public static OidcIdToken FromJson(string json)
        {
            // Blank input gives null rather than an exception; malformed JSON still throws from
            // the serializer.
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                // Simple dictionary format reads dictionaries as plain JSON objects, which the
                // nested attribs and properties maps expect.
                var serializer = new DataContractJsonSerializer(typeof(OidcIdToken), new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true });
                // Members missing from the JSON stay null; time values stay strings and are not
                // parsed here.
                return (OidcIdToken)serializer.ReadObject(stream);
            }
        }
    }

}
