namespace Obrotro.DeliveryServices.Authentication.Saml20.Configuration.IdentityProvider
{
	/// <summary>
	/// Represents a signing certificate of an identity provider.
	/// </summary>
	public class SigningCertificate
	{
		/// <summary>
		/// Gets or sets the thumbprint of the certificate.
		/// </summary>
		public string Thumbprint { get; set; }

		/// <summary>
		/// Gets or sets the subject of the certificate.
		/// </summary>
		public string Subject { get; set; }
	}
}
