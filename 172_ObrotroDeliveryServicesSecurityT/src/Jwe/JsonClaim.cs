/*
 * Carries a claim's fields as a data contract so they can be written to and read from JSON under
 * short member names, and ToClaim turns it back into a Claim. The constructor copies each field
 * and builds its own properties dictionary. Equality compares all six fields, with properties
 * compared entry by entry.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwe
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    using Obrotro.DeliveryServices.Security.Claims;

    /// <summary>
    /// Data contract to allow a Obrotro.DeliveryServices.Security.Claims.Claim to be serialse to/from JSON
    /// </summary>
    [DataContract]
    public class JsonClaim
    {
        /// <summary>
        /// Default constructor for serialisation
        /// </summary>
        public JsonClaim()
        {
        }

        /// <summary>
        /// Constructor that serialses a Obrotro.DeliveryServices.Security.Claims.Claim
        /// </summary>
        /// <param name="claim">
        /// The claim to serialse to JSON
        /// </param>
        public JsonClaim(Claim claim)
        {
            if (claim == null)
            {
                throw new ArgumentNullException("claim");
            }

            this.ClaimType = claim.ClaimType;
            this.ClaimValue = claim.Value;
            this.ValueType = claim.ValueType;
            this.Issuer = claim.Issuer;
            this.Original = claim.OriginalIssuer;
            // ToDictionary builds a new dictionary, so later changes to the claim's properties do
            // not show here. Null stays null rather than becoming empty.
            this.Properties = claim.Properties == null 
                ? null 
                : claim.Properties.ToDictionary(i => i.Key, i => i.Value);
        }

        public Claim ToClaim()
        {
            // The first Claim argument is always null here. The other six values round-trip from
            // the fields in constructor order.
            return new Claim(null, this.ClaimType, this.ClaimValue, this.ValueType, this.Issuer, this.Original, this.Properties);
        }

        /// <summary>
        /// Order fixes the JSON member sequence and Name sets the key, so ClaimType is written as
        /// "type".
        /// </summary>
        [DataMember(Order = 1, Name = "type")]
        public string ClaimType { get; set; }

        [DataMember(Order = 2, Name = "value")]
        public string ClaimValue { get; set; }

        [DataMember(Order = 3, Name = "valueType")]
        public string ValueType { get; set; }

        [DataMember(Order = 4, Name = "issuer")]
        public string Issuer { get; set; }

        [DataMember(Order = 5, Name = "original")]
        public string Original { get; set; }

        /// <summary>
        /// EmitDefaultValue is left on, so a null dictionary is still written as "properties":
        /// null.
        /// </summary>
        [DataMember(Order = 6, Name = "properties")]
        public Dictionary<string, string> Properties { get; set; }

        #region GetHashCode/Equals

        public override bool Equals(object other)
        {
            var otherAsClaim = other as JsonClaim;
            if (otherAsClaim == null)
            {
                return false;
            }

            // The type check runs first, so null or a non-JsonClaim returns false before this
            // shortcut.
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The static Equals treats two nulls as equal and one null as unequal. String
            // comparison is ordinal and case-sensitive.
            return Equals(otherAsClaim.ClaimType, this.ClaimType)
                   && Equals(otherAsClaim.ClaimValue, this.ClaimValue)
                   && Equals(otherAsClaim.ValueType, this.ValueType)
                   && Equals(otherAsClaim.Issuer, this.Issuer)
                   && Equals(otherAsClaim.Original, this.Original)
                   && this.PropertiesEqual(otherAsClaim);
        }

        private bool PropertiesEqual(JsonClaim other)
        {
            if (other.Properties == null && this.Properties == null)
            {
                return true;
            }

            // Exactly one side being null makes the claims unequal.
            if ((other.Properties != null && this.Properties == null) || (other.Properties == null && this.Properties != null))
            {
                return false;
            }

            // Pairs are compared in each dictionary's enumeration order, not as unordered sets.
            return other.Properties.SequenceEqual(this.Properties);
        }

        /// <summary>
        /// Mixes the field hashes by multiplying by 397 and xoring. unchecked lets the
        /// multiplication wrap on overflow instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (this.ClaimType != null ? this.ClaimType.GetHashCode() : 0);
                // A null field contributes 0. With a ClaimType hash of 1 and a ClaimValue hash of
                // 2, this step gives 397 ^ 2 = 399.
                hashCode = (hashCode * 397) ^ (this.ClaimValue != null ? this.ClaimValue.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.ValueType != null ? this.ValueType.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.Issuer != null ? this.Issuer.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.Original != null ? this.Original.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.Properties != null ? this.Properties.GetHashCode() : 0);
                return hashCode;
            }
        }

        #endregion
    }
}
