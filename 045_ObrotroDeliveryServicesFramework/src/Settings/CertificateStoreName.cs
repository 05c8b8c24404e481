using System.ComponentModel;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Framework.Settings
{
    /// <summary>
    /// Captures the certificate store used by DS. 
    /// This is meant for override capability for automation purposes and should **not be used in production**.
    /// </summary>
    public static class CertificateStoreName
    {       
        [Localizable(false)] public static readonly string ValueName = "CertificateStoreName";
        public const string DefaultCertificateStoreName = "Obrotro Delivery Services";

        /// <summary>
        /// Gets or sets the certificate store name.
        /// </summary>
        /// <value>
        /// The certificate store name.
        /// </value>
        public static string Name
        {
            get
            {
                // Falls back to the default when the property is missing or is not a string.
                var csName = StoreFrontRegistry.GetPlatformProperty(ValueName) as string;
                return csName ?? DefaultCertificateStoreName;
            }

            set
            {
                // Empty is rejected as well as null, so a stored name never reads back as empty.
                if (string.IsNullOrEmpty(value))
                {
                    throw new System.ArgumentNullException("value");
                }

                StoreFrontRegistry.SetPlatformProperty(ValueName, value);
            }
        }
    }
}
