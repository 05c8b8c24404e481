using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Security.Claims.Xml
{
    /// <summary>
    /// This is a public XML object representing a ClaimsIdentity.
    /// <para>Obrotro specific implementation.</para>
    /// <list type="bullet">
    /// <item>There is only one per ClaimsPrincipal.</item>
    /// <item>IsAuthenticated is set if the original authentication trust chain is still authenticated.</item>
    /// <item>AuthMethod is described in ClaimsPrincipal.AuthenticationMethod</item>
    /// </list>
    /// </summary>
    [Serializable()]
    public class Identity
    {
        /// <summary>
        /// The Name attribute name.
        /// </summary>
        public const string NameAttributeName = "name";

        /// <summary>
        /// The IsAuthenticated attribute name.
        /// </summary>
        public const string AuthenticatedAttributeName = "isAuthenticated";

        /// <summary>
        /// The AuthMethod attribute name.
        /// </summary>
        public const string AuthMethodAttributeName = "authMethod";

        /// <summary>
        /// Gets or sets the name of the authenticated principal.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [XmlAttribute(AttributeName = NameAttributeName, DataType = "string")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Identity" /> is authenticated.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is authenticated; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// A not authenticated identity will cause the deserialization process to fail.
        /// </remarks>
        [XmlAttribute(AttributeName = AuthenticatedAttributeName)]
        public bool IsAuthenticated { get; set; }

        /// <summary>
        /// Gets or sets the authentication method.
        /// </summary>
        /// <value>
        /// The authentication method.
        /// </value>
        [XmlAttribute(AttributeName = AuthMethodAttributeName, DataType = "string")]
        public string AuthMethod { get; set; }

        /// <summary>
        /// Verifies if the xml identity element is valid.
        /// </summary>
        /// <returns><c>true</c> if valid, otherwise <c>false</c>.</returns>
        public bool IsValid()
        {
            // IsAuthenticated is not checked, so an unauthenticated identity with a name and
            // method still counts as valid. Whitespace-only values also pass.
            return !string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(AuthMethod);
        }
    }
}
