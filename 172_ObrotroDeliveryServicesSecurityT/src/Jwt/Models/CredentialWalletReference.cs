namespace Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt.Models
{
    using System.Runtime.Serialization;

    /// <summary>
    /// The class models a user's preference for with which wallet account their identity mapped credentials will be stored
    /// It determines which wallet where the stored credentials will be saved as well as how clients can access that wallet
    /// to fetch those credentials (if stored) or overwrite without authentication
    /// In general it consists of a key that identifies which wallet to store the users 3rd-party credentials in and an index
    /// which allows for multiple 3rd party credentials to be wrapped in one SSO token for situations like domain to domain 
    /// trusts or critical highly available authentication chains
    /// </summary>
    [DataContract]
    public class CredentialWalletReference
    {
        /// <summary>
        /// Claim name; matches OidcIdToken's ctx_cred member.
        /// </summary>
        public const string ClaimName = "ctx_cred";

        /// <summary>
        /// Index and key are always written, even when null; expiry is omitted when null.
        /// </summary>
        [DataMember(Name = "index", Order = 1)]
        public string Index { get; set; }

        [DataMember(Name = "key", Order = 2)]
        public string Key { get; set; }

        [DataMember(Name = "expiry", Order = 3, EmitDefaultValue = false)]
        public string Expiry { get; set; }
    }
}
