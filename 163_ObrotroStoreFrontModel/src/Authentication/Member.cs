namespace Obrotro.StoreFront.Model.Authentication
{
    using Obrotro.StoreFront.Model.Common;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// The Member .NET class
    /// </summary>
    public class Member : IConfigObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Member"/> class.
        /// </summary> 
        public Member()
        {
            // Starts with an empty certificate collection because Clone calls Clone on it. Setting
            // it to null makes Clone throw.
            NetScalerTrustCertificates = new Certificates();
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the Netscaler trust certificates.
        /// </summary>
        public Certificates NetScalerTrustCertificates { get; set; }

        /// <summary>
        /// Clones this object.
        /// </summary>
        /// <returns>A Duplicate of this object</returns>
        public Member Clone()
        {
            // Certificates are cloned, so trust changes on the copy do not alter this member. Name
            // and Address are strings copied as they stand.
            return new Member { Name = Name, Address = Address, NetScalerTrustCertificates = NetScalerTrustCertificates.Clone() };
        }
    }
}
