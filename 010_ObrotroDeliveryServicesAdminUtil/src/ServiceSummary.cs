using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.Commands;


namespace Obrotro.DeliveryServices.Admin.Utils
{
    /// <summary>
    /// ServiceSummary - Base class for Delivery Service.
    /// </summary>
    public abstract class ServiceSummary<T> : IServiceSummary  where T : SiteSummaryBase
    {
        /// <summary>        
        /// Constructor that populates the default common properties
        /// </summary>
        /// <param name="siteSummary">site summary base object</param>
        protected ServiceSummary(T siteSummary)
        {
            if (siteSummary == null)
            {
                throw new ArgumentNullException("siteSummary");
            }
            // Sorts the wrapped summary's own list in place, larger StatusType first, so every
            // holder of that SiteSummary sees the new order. List.Sort is not stable, so messages
            // of one type may swap places. Messages added later stay unsorted.
            siteSummary.StatusMessages.Sort(StatusMessage.CompareByType);
            SiteSummary = siteSummary;               
        }

        /// <summary>
        /// Friendly name property
        /// </summary>
        public string FriendlyName
        {
            // IISSiteName and IISVirtualPath likewise throw NullReferenceException when
            // IISSiteDetails is unset.
            get { return SiteSummary.IISSiteDetails.FriendlyName; }           
        }

        /// <summary>
        /// Url property
        /// </summary>
        public string Url
        {
            get
            {
                return SiteSummary.Url;
            }
        }

        /// <summary>
        /// Service id property
        /// </summary>
        public string ServiceId
        {
            get
            {
                return SiteSummary.ServiceId;
            }            
        }

        /// <summary>
        /// Service url name property
        /// </summary>
        public string ServiceUrlName
        {
            get
            {
                return SiteSummary.ServiceUrlName;                
            }           
        }

        /// <summary>
        /// Service url property
        /// </summary>
        public string ServiceUrl
        {
            get
            {
                return SiteSummary.ServiceUrl;
            }            
        }

        /// <summary>
        /// status messages list property
        /// </summary>
        public List<StatusMessage> StatusMessages
        {
            get { return SiteSummary.StatusMessages; }
        }
       
        /// <summary>
        /// copy URL command
        /// </summary>
        public System.Windows.Input.ICommand CopyUrlCommand
        {
            // A new command on each read, holding the Url current at that moment.
            get { return new CopyCommand(Url); }
        }

        /// <summary>
        /// IIS site name property
        /// </summary>
        public string IISSiteName
        {
            get { return SiteSummary.IISSiteDetails.SiteName; }
        }

        /// <summary>
        /// IIS virtual path property
        /// </summary>
        public string IISVirtualPath
        {
            get
            {
                return SiteSummary.IISSiteDetails.VirtualPath;
            }
        }

        /// <summary>
        /// Is IIS site protected bool property
        /// </summary>
        public bool IsIISProtectedWithSSL
        {
            get { return SiteSummary.UseHttps; }
        }
       
        /// <summary>
        /// IIS certificate property
        /// </summary>
        public ICertificateStatus IISCertificate
        {
            get
            {
                // Without https this is null even when an IIS certificate is set; with https a
                // null certificate is still wrapped.
                if (!IsIISProtectedWithSSL)
                {
                    return null;
                }
                return new CertificateStatus(SiteSummary.IISCertificate);
            }
        }

        /// <summary>
        /// Keys Container Status property
        /// </summary>
        public ICertificateStatus SecurityKeysContainer
        {
            get
            {
                if (SiteSummary.ServiceTokenCertificate == null)
                {
                    return null;
                }
                return new CertificateStatus(SiteSummary.ServiceTokenCertificate);
            }
        }

        /// <summary>
        /// Token Certificate Id used in Keys Container.
        /// </summary>
        public string TokenCertificateId
        {
            // The id is reported only while a token certificate is present.
            get { return (SiteSummary.ServiceTokenCertificate == null) ? null :  SiteSummary.ServiceTokenCertificateId; }
        }

        /// <summary>
        /// Token Issuer Url property
        /// </summary>
        public string TokenIssuerUrl
        {
            get { return SiteSummary.ServiceTokenIssuerUrl; }
        }

        /// <summary>
        /// Site summary property of type T
        /// </summary>
        public T SiteSummary { get; private set; }

        #region Custom Equal implementation

        public bool Equals(ServiceSummary<T> other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // StatusMessages compare by list reference and each SiteSummary owns its list, so two
            // summaries are equal only when they wrap the same SiteSummary instance.
            return Equals(other.IISSiteName, IISSiteName) && Equals(other.IISVirtualPath, IISVirtualPath) && Equals(other.StatusMessages, StatusMessages);
        }

        /// <summary>
        /// Overrides system's default behaviour and uses logic to compare all properties to determine hashcode equality
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Returns either true or false on match</returns>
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
            // Accepts any subclass with the same T, unlike SiteSummaryBase, which requires the
            // exact run-time type.
            if (!(obj is ServiceSummary<T>))
            {
                return false;
            }
            return Equals((ServiceSummary<T>)obj);
        }

        public override int GetHashCode()
        {
            int result = ((IISSiteName != null ? IISSiteName.GetHashCode() : 0)*397) ^ (IISVirtualPath != null ? IISVirtualPath.GetHashCode() : 0);
            // Hashes the list reference, matching the reference comparison in Equals.
            result = (result*397) ^ StatusMessages.GetHashCode();          
            return result;
        }

        /// <summary>
        /// Returns string representation of site summary base type sites
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("SiteName: {0}, VirtualPath: {1}", IISSiteName, IISVirtualPath);
        }

        #endregion
    }    
}
