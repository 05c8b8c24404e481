using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.Utils
{
    /// <summary>
    /// SiteSummaryBase - Base class for each summary type model which inherits from this class
    /// </summary>
    public abstract class SiteSummaryBase
    {
        /// <summary>
        /// The list instance is fixed for the object's lifetime; callers change only its contents,
        /// and Equals and GetHashCode depend on that reference.
        /// </summary>
        private readonly List<StatusMessage> statusMessages = new List<StatusMessage>();

        /// <summary>
        /// Url property
        /// </summary>
        public string Url { get; set; }           
               
        /// <summary>
        /// Bool property
        /// </summary>
        public bool UseHttps { get; set; }

        /// <summary>
        /// Service id property to have an unique identifier for each service 
        /// e.g. FarmService - need to have unique identifier for each farm
        /// </summary>
        public string ServiceId { get; set; }

        /// <summary>
        /// IISSiteDetailsModel property
        /// </summary>
        public IISSiteDetails IISSiteDetails { get; set; }
               
        /// <summary>
        /// IISCert model property
        /// </summary>
        public ICertificate IISCertificate { get; set; }

        /// <summary>
        /// Service Token cert model property
        /// </summary>
        public ICertificate ServiceTokenCertificate { get; set; }

        /// <summary>
        /// Used for CAG only
        /// </summary>
        public string ServiceTokenCertificateId { get; set; }

        /// <summary>
        /// Used for CAG only.
        /// </summary>
        public string ServiceTokenIssuerUrl { get; set; }

        /// <summary>
        /// Status Messages list
        /// </summary>
        public List<StatusMessage> StatusMessages
        {
            get { return statusMessages; }
        }

        /// <summary>
        /// Service url name property to populate the Url column when exporting as csv
        /// </summary>
        public abstract string ServiceUrlName { get; }
        /// <summary>
        /// Service url property to generate urls for copying
        /// </summary>
        public abstract string ServiceUrl { get; }

        /// <summary>
        /// Populates status messages based upon the summary base model
        /// </summary>
        public virtual void SetStatusMessages()
        {            
        }
        /// <summary>
        /// Custom Equal implementation.
        /// </summary>
        /// <param name="other">object to compare</param>
        /// <returns>Returns true if equals else returns false</returns>
        public bool Equals(SiteSummaryBase other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // StatusMessages compare by reference and each instance owns its list, so this is true
            // only for the same instance. UseHttps, ServiceId and the token certificate id and
            // issuer URL are not compared.
            return Equals(other.Url, Url) &&
                    Equals(other.IISSiteDetails, IISSiteDetails) &&
                    Equals(other.IISCertificate, IISCertificate) &&
                    Equals(other.StatusMessages, StatusMessages) &&
                    Equals(other.ServiceTokenCertificate, ServiceTokenCertificate);
        }

        /// <summary>
        /// Overrides system's default behaviour and uses logic to compare all properties to determine hashcode equality
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Returns either true or false based upon the properties values</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires the exact same run-time type, so instances of two different subclasses are
            // never equal.
            return obj.GetType() == GetType() && Equals((SiteSummaryBase)obj);
        }

        public override int GetHashCode()
        {
            // Url and the other inputs are settable, so the hash changes if they change while the
            // object sits in a hash-based collection.
            int result = Url != null ? Url.GetHashCode() : 0;
            result = (result * 397) ^ (IISSiteDetails != null ? IISSiteDetails.GetHashCode() : 0);
            result = (result * 397) ^ (IISCertificate != null ? IISCertificate.GetHashCode() : 0);
            result = (result * 397) ^ statusMessages.GetHashCode();
            result = (result * 397) ^ (ServiceTokenCertificate != null ? ServiceTokenCertificate.GetHashCode() : 0);
            return result;
        }
    }
}
