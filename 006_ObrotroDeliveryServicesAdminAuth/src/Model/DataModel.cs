/*
 * Per-site settings record: the IIS site, whether a password is required, and the associated
 * gateway ids. Equality and hashing cover all three properties, so the type can be compared and
 * used as a dictionary key.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Model
{
    public class DataModel
    {
        public IISSiteDetails IisSiteDetails { get; set; }
        public bool PasswordRequired { get; set; }
        public List<string> GatewayIds { get; set; }

        public bool Equals(DataModel other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // GatewayIds is compared through List's reference equality, so two models whose lists
            // hold the same ids are unequal unless they share one list.
            return Equals(other.IisSiteDetails, IisSiteDetails) && Equals(other.PasswordRequired, PasswordRequired) && Equals(other.GatewayIds, GatewayIds);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // The exact type check means an instance of a derived class never equals a DataModel.
            return obj.GetType() == typeof (DataModel) && Equals((DataModel) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var result = (IisSiteDetails != null ? IisSiteDetails.GetHashCode() : 0);
                // Multiplying by 397 before each XOR mixes the fields; unchecked lets overflow
                // wrap instead of throwing.
                result = (result*397) ^ PasswordRequired.GetHashCode();
                result = (result*397) ^ (GatewayIds != null ? GatewayIds.GetHashCode() : 0);
                return result;
            }
        }
    }
}
