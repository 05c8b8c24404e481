namespace Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt.Models
{
    using System.Runtime.Serialization;

    /// <summary>
    /// The data contract for a customer or parent alias object
    /// </summary>
    [DataContract]
    public class CustomerAlias
    {
        /// <summary>
        /// Serialised under its member name "Type", as no Name is given.
        /// </summary>
        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public string Alias { get; set; }

        /// <summary>
        /// Return a string value meaningful for logging
        /// </summary>
        /// <returns>String format for logging</returns>
        public override string ToString()
        {
            // Gives "cust:/<type>/<alias>", e.g. Type "sf", Alias "store1" gives
            // "cust:/sf/store1"; FromString reads this same shape back.
            return "cust:/" + this.Type + "/" + this.Alias;
        }

        /// <summary>
        /// Parses the ToString form, dropping the first segment; returns null, not an exception,
        /// for blank input or any count of '/' segments other than three.
        /// </summary>
        public static CustomerAlias FromString(string alias)
        {
            if (string.IsNullOrWhiteSpace(alias))
            {
                return null;
            }

            var tokens = alias.Split('/');
            // An alias or type holding '/' gives more than three segments, so it cannot
            // round-trip.
            if (tokens.Length != 3)
            {
                return null;
            }

            return new CustomerAlias {Alias = tokens[2], Type = tokens[1]};
        }
    }

}
