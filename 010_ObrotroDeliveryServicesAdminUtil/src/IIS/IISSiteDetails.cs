using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Utils.IIS
{
    /// <summary>
    /// Simple class for holding basic data about an IIS Site.
    /// </summary>
    public class IISSiteDetails
    {
        /// <summary>
        /// Name of the IIS site, used for display purposes only.
        /// </summary>
        public string FriendlyName { get; set; }
        /// <summary>
        /// IIS Id of the IIS site.
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// Name of the IIS site.
        /// </summary>
        public string SiteName { get; set; }
        /// <summary>
        /// Virtual path of the services within the IIS site.
        /// </summary>
        public string VirtualPath { get; set; }

        #region Equality

        /// <summary>
        /// Compares this instance to another instance of an IISSite.
        /// If the IISSite has the same SiteId and VirtualPath they will be considered equal.
        /// </summary>
        /// <param name="other"> The <see cref="IISSiteDetails"/> instance to compare to. </param>
        /// <returns> True if the other instance is the same as this instances else false. </returns>
        public bool Equals(IISSiteDetails other)
        {
            if(other == null)
            {
                return false;
            }

            if(ReferenceEquals(this, other))
            {
                return true;
            }

            // Only Id and VirtualPath take part in equality. FriendlyName and SiteName are
            // ignored, so sites that differ only in name compare equal.
            return other.Id == Id && Equals(other.VirtualPath, VirtualPath);
        }

        /// <summary>
        /// Compares this instance to another object. 
        /// If the other object is a <see cref="IISSiteDetails"/> then this call <see cref="IISSiteDetails.Equals(Obrotro.DeliveryServices.Admin.Utils.IIS.IISSiteDetails)"/>
        /// </summary>
        /// <param name="obj"> The instance to compare to should be of type <see cref="IISSiteDetails"/> </param>
        /// <returns> Returns true if the other instance is an object of the same type and have the same values for <see cref="IISSiteDetails.Id"/> and <see cref="IISSiteDetails.VirtualPath"/> </returns>
        public override bool Equals(object obj)
        {
            if(obj == null)
            {
                return false;
            }

            if(ReferenceEquals(this, obj))
            {
                return true;
            }

            // An exact type check, so a subclass never equals a base instance.
            if(obj.GetType() != typeof(IISSiteDetails))
            {
                return false;
            }

            return Equals((IISSiteDetails)obj);
        }

        /// <summary>
        /// Overriden GetHashCode which will use the Hash code of <see cref="IISSiteDetails.Id"/> and <see cref="IISSiteDetails.VirtualPath"/>.
        /// If <see cref="IISSiteDetails.VirtualPath"/> equals null then just use the hash code from <see cref="IISSiteDetails.Id"/>.
        /// </summary>
        /// <returns> The hash code of the instance. </returns>
        public override int GetHashCode()
        {
            // Multiplying by 397 spreads the Id before the XOR. With Id 1 and a null path the hash
            // is 397.
            return (Id.GetHashCode() * 397) ^ (VirtualPath != null ? VirtualPath.GetHashCode() : 0);
        }
        #endregion
        /// <summary>
        /// Overriden ToString. Used for Tracing and Debugging.
        /// </summary>
        /// <returns> A string representation of the <see cref="IISSiteDetails"/> instance in the form 
        /// "FriendlyName (Id: Id, VirtualPath: VirtualPath)" </returns>
        [Localizable(false)]
        public override string ToString()
        {
            // A null FriendlyName or VirtualPath shows as empty text.
            return string.Format("{0} (Id: {1}, VirtualPath: {2})", FriendlyName, Id, VirtualPath);
        }
    }
}
