using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.Security.Claims
{
    /// <summary>
    /// This is a partial, read-only, class representing a Claim.
    /// This class is inspired by the SAML and AD FS implementation.
    /// </summary>
    public class Claim
    {
        /// <summary>
        /// Constructor taking all the required arguments.
        /// </summary>
        /// <param name="subject">The id subject.</param>
        /// <param name="type">Type.</param>
        /// <param name="value">Value.</param>
        /// <param name="valueType">ValueType.</param>
        /// <param name="issuer">Issuer.</param>
        /// <param name="original">Original.</param>
        /// <param name="props">The props.</param>
        /// <exception cref="System.ArgumentNullException">
        /// type
        /// or
        /// value
        /// or
        /// valueType
        /// or
        /// issuer
        /// or
        /// original
        /// </exception>
        public Claim(Interfaces.IClaimsPrincipal subject, string type, string value, string valueType, string issuer, string original, IDictionary<string, string> props)
        {
            // Empty strings are rejected as well as null, both with ArgumentNullException. Subject
            // and props may be null.
            if (string.IsNullOrEmpty(type)) { throw new ArgumentNullException(nameof(type)); }
            if (string.IsNullOrEmpty(value)) { throw new ArgumentNullException(nameof(value)); }
            if (string.IsNullOrEmpty(valueType)) { throw new ArgumentNullException(nameof(valueType)); }
            if (string.IsNullOrEmpty(issuer)) { throw new ArgumentNullException(nameof(issuer)); }
            if (string.IsNullOrEmpty(original)) { throw new ArgumentNullException(nameof(original)); }

            this.ClaimType = type;
            this.Value = value;
            this.ValueType = valueType;
            this.Issuer = issuer;
            this.OriginalIssuer = original;
            // The dictionary is stored by reference, so later changes to the caller's dictionary
            // show through.
            this.Properties = props;
            this.Subject = subject;
        }

        /// <summary>
        /// Constructor that initializes a claim whose issuer is also its original issuer.
        /// </summary>
        /// <param name="subject">The id subject.</param>
        /// <param name="type">The type of the claim.</param>
        /// <param name="value">The value of the claim.</param>
        /// <param name="valueType">The value type.</param>
        /// <param name="original">The original issuer of the claim.</param>
        /// <param name="props">The properties.</param>
        /// <exception cref="System.ArgumentNullException">
        /// type
        /// or
        /// value
        /// or
        /// valueType
        /// or
        /// issuer
        /// </exception>
        public Claim(Interfaces.IClaimsPrincipal subject, string type, string value, string valueType, string original, IDictionary<string, string> props)
            : this(subject, type, value, valueType, original, original, props)
        {
        }

        /// <summary>
        /// Copy constructor - with new Issuer.
        /// </summary>
        /// <param name="originalClaim">The original claim.</param>
        /// <param name="newIssuer">The new issuer.</param>
        /// <exception cref="System.ArgumentNullException">
        /// originalClaim
        /// or
        /// newIssuer
        /// </exception>
        public Claim(Claim originalClaim, string newIssuer)
        {
            // Only Issuer changes; OriginalIssuer is carried over, so a reissued claim still
            // records where it began.
            if (originalClaim == null) { throw new ArgumentNullException(nameof(originalClaim)); }
            if (string.IsNullOrEmpty(newIssuer)) { throw new ArgumentNullException(nameof(newIssuer)); }

            this.ClaimType = originalClaim.ClaimType;
            this.Value = originalClaim.Value;
            this.ValueType = originalClaim.ValueType;
            this.Issuer = newIssuer;
            this.OriginalIssuer = originalClaim.OriginalIssuer;
            // The dictionary is shared with the source claim, not copied.
            this.Properties = originalClaim.Properties;
            this.Subject = originalClaim.Subject;
        }

        /// <summary>
        /// Copy constructor - from serialized Claim.
        /// </summary>
        /// <param name="serializedClaim">The serialized XML Claim.</param>
        /// <exception cref="System.ArgumentNullException">serializedClaim</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">claimType
        /// or
        /// claimValue
        /// or
        /// valueType
        /// or
        /// issuer
        /// or
        /// original</exception>
        public Claim(Xml.Claim serializedClaim)
        {
            if (serializedClaim == null) { throw new ArgumentNullException(nameof(serializedClaim)); }
            // Unlike the other constructors, a missing field throws ArgumentOutOfRangeException
            // naming serializedClaim rather than the field.
            if (string.IsNullOrEmpty(serializedClaim.ClaimType)) { throw new ArgumentOutOfRangeException(nameof(serializedClaim)); }
            if (string.IsNullOrEmpty(serializedClaim.ClaimValue)) { throw new ArgumentOutOfRangeException(nameof(serializedClaim)); }
            if (string.IsNullOrEmpty(serializedClaim.ValueType)) { throw new ArgumentOutOfRangeException(nameof(serializedClaim)); }
            if (string.IsNullOrEmpty(serializedClaim.Issuer)) { throw new ArgumentOutOfRangeException(nameof(serializedClaim)); }
            if (string.IsNullOrEmpty(serializedClaim.Original)) { throw new ArgumentOutOfRangeException(nameof(serializedClaim)); }

            this.ClaimType = serializedClaim.ClaimType;
            this.Value = serializedClaim.ClaimValue;
            this.ValueType = serializedClaim.ValueType;
            this.Issuer = serializedClaim.Issuer;
            this.OriginalIssuer = serializedClaim.Original;
            // PropertyDictionary throws if Properties is null or holds duplicate names.
            this.Properties = serializedClaim.PropertyDictionary();
            // The subject is not part of the XML form, so a deserialized claim never has one.
            this.Subject = null;
        }

        /// <summary>
        /// Gets the claim type.
        /// </summary>
        /// <value>The claim type.</value>
        public string ClaimType { get; protected set; }

        /// <summary>
        /// Gets the claim value.
        /// </summary>
        /// <value>
        /// The claim value.
        /// </value>
        public string Value { get; protected set; }

        /// <summary>
        /// Gets the ValueType of the claim value.
        /// </summary>
        /// <value>The type of the value.</value>
        public string ValueType { get; protected set; }

        /// <summary>
        /// Gets the issuer of the claim.
        /// </summary>
        public string Issuer { get; protected set; }

        /// <summary>
        /// Gets the original issuer of the claim.
        /// </summary>
        public string OriginalIssuer { get; protected set; }

        /// <summary>
        /// Gets the subject of the claim. The ClaimsIdentity that this claim is associated with.
        /// </summary>
        /// <value>
        /// The subject.
        /// </value>
        public Interfaces.IClaimsPrincipal Subject { get; protected set; }

        /// <summary>
        /// Gets the per-claim properties as a dictionary of key-value pairs.
        /// </summary>
        public IDictionary<string, string> Properties { get; protected set; }

        /// <summary>
        /// Finds a list of claims based on the claim type as a list.
        /// </summary>
        /// <param name="claims">The collection of claims to check.</param>
        /// <param name="claimType">the type of the claim.</param>
        /// <returns>Claim.</returns>
        public static List<Claim> FindClaims(ICollection<Claim> claims, string claimType)
        {
            // A null collection gives null, not an empty list. The type match is an ordinal,
            // case-sensitive ==.
            if (claims == null) { return null; }
            return new List<Claim>(from claim in claims
                                   where claim.ClaimType == claimType
                                   select claim);
        }

        /// <summary>
        /// Finds the first claim based on the claim type.
        /// </summary>
        /// <param name="claims">The collection of claims to check.</param>
        /// <param name="claimType">the type of the claim.</param>
        /// <returns>Claim.</returns>
        public static Claim FindFirstClaim(ICollection<Claim> claims, string claimType)
        {
            if (claims == null) { return null; }
            // Returns the first match in enumeration order, or null when there is none.
            return claims.FirstOrDefault(claim => claim.ClaimType == claimType);
        }
    }
}
