namespace Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt.Models
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// The OIDC token data model - this is the type that will be serialsed to/from JSON
    /// </summary>
    [DataContract]
    public class User
    {
        /// <summary>
        /// Key names for the ctx_user JSON object; claim names shared with readers of the token.
        /// </summary>
        public const string ClaimName = "ctx_user";

        public const string UpnName = "upn";

        public const string SidName = "sid";

        public const string OidName = "oid";

        public const string EmailName = "email";

        /// <summary>
        /// Members without an Order serialise after the ordered ones, alphabetically. Null members
        /// are left out of the JSON.
        /// </summary>
        public const string CustomersName = "customers";

        /// <summary>
        /// Gets or sets the Full User Principle Name (e.g. MyUpn@customer.example)
        /// </summary>
        [DataMember(Name = UpnName, Order = 1, EmitDefaultValue = false)]
        public string Upn { get; set; }

        /// <summary>
        /// Gets or sets the Universal Security Identifier
        /// </summary>
        [DataMember(Name = SidName, Order = 2, EmitDefaultValue = false)]
        public string Sid { get; set; }

        /// <summary>
        /// Gets or sets the Universal Object Identifier
        /// </summary>
        [DataMember(Name = OidName, EmitDefaultValue = false)]
        public string Oid { get; set; }

        /// <summary>
        /// Gets or sets the email address of the user
        /// </summary>
        [DataMember(Name = EmailName, EmitDefaultValue = false)]
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets the SF aliases of the customers that this user can access
        /// </summary>
        [DataMember(Name = CustomersName, EmitDefaultValue = false)]
        public IList<string> Customers { get; set; }
    }

}
