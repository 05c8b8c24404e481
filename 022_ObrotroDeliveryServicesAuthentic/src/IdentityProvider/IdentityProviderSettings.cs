using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Authentication.Saml20.Configuration.IdentityProvider
{
	/// <summary>
	/// Represents a configuration element holding identity provider settings.
	/// </summary>
	public class IdentityProviderSettings
	{
		/// <summary>
		/// Identity provider single sign on service endpoint.
		/// </summary>
		public Service SingleSignOnService { get; set; }

		/// <summary>
		/// Identity provider single log out service endpoint.
		/// </summary>
		public Service SingleLogoutService { get; set; }

		/// <summary>
		/// Gets or sets the URI of the identity provider's artifact resolution interface.
		/// </summary>
		public Uri ArtifactResolutionAddress { get; set; }

		/// <summary>
		/// This holds whatever SigningCertificateCollection.SigningCertificates returns. Its keys
		/// and values are taken from that collection unchanged.
		/// </summary>
		public Dictionary<String, String> SigningCertificates { get; set; }
	}
}
