using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.Authentication.Saml20.Configuration.ServiceProvider
{
	/// <summary>
	/// A list of certificates used for encryption.
	/// </summary>
	public class EncryptionCertificates : List<X509Certificate2>
	{
		/// <summary>
		/// Gets or sets our preferred encryption certificate, which will be displayed in the metadata.
		/// </summary>
		public X509Certificate2 Export
		{
			// Export may be null when no export id was configured. When it is set,
			// BuildEncryptionCertificates also places the same certificate in this list.
			get; 
			set;
		}
	}
}
