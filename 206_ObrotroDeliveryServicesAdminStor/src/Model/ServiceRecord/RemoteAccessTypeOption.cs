/*
 * Wraps a RemoteAccessTypeDto value for display. Each text property switches on that value and
 * returns localized resource text for StoresOnly and FullVPN, with an empty string for any other
 * value. Equality and hashing use only the wrapped value, so two separately built options for the
 * same type compare equal and hash alike, for example when a selected option is matched against a
 * list.
 */
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Stores.Properties;

namespace Obrotro.DeliveryServices.Admin.Stores.Model.ServiceRecord
{
    public class RemoteAccessTypeOption
    {
        public RemoteAccessTypeOption(RemoteAccessTypeDto type)
        {
            this.RemoteAccessType = type;
        }

        public RemoteAccessTypeDto RemoteAccessType { get; private set; }

        public string RemoteAccessTypeString
        {
            get
            {
                return this.RemoteAccessType.ToString();
            }
        }

        /// <summary>
        /// Caption returns this same text, so both names bind to one string.
        /// </summary>
        public string LabelText
        {
            get
            {
                switch (this.RemoteAccessType)
                { 
                    case RemoteAccessTypeDto.StoresOnly:
                        return Resources.RemoteAccessTypeDto_StoresOnly_Caption;
                    case RemoteAccessTypeDto.FullVPN:
                        return Resources.RemoteAccessTypeDto_FullVPN_Caption;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// StoresOnly deliberately yields an empty string, so only FullVPN shows explanatory text.
        /// </summary>
        public string InfoText
        {
            get
            {
                switch (this.RemoteAccessType)
                {
                    case RemoteAccessTypeDto.StoresOnly:
                        return string.Empty;
                    case RemoteAccessTypeDto.FullVPN:
                        return Resources.RemoteAccessTypeDto_FullVPN_InfoText;
                    default:
                        return string.Empty;
                }
            }
        }

        public string TooltipText
        {
            get
            {
                switch (this.RemoteAccessType)
                {
                    case RemoteAccessTypeDto.StoresOnly:
                        return Resources.RemoteAccessTypeTooltip_StoreOnly;
                    case RemoteAccessTypeDto.FullVPN:
                        return Resources.RemoteAccessTypeTooltip_FullVPN;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Requires the exact runtime type, so an instance of a subclass never equals a
        /// RemoteAccessTypeOption, even when it wraps the same type value.
        /// </summary>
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

            if (obj.GetType() != typeof(RemoteAccessTypeOption))
            {
                return false;
            }

            return this.Equals((RemoteAccessTypeOption)obj);
        }

        /// <summary>
        /// Callers must pass a non-null argument; the public override filters null out before
        /// calling this.
        /// </summary>
        protected bool Equals(RemoteAccessTypeOption other)
        {
            return this.RemoteAccessType == other.RemoteAccessType;
        }

        /// <summary>
        /// Hashes the same single value Equals compares, which keeps equal options in the same hash
        /// bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return this.RemoteAccessType.GetHashCode();
        }

        public string Caption
        {
            get
            {
                return this.LabelText;
            }
        }
    }
}
