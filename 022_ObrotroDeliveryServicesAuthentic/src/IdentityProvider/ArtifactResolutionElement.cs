using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Authentication.Saml20.Configuration.IdentityProvider
{
	/// <summary>
	/// Represents an artifact resolution endpoint of an identity provider.
	/// </summary>
	public class ArtifactResolutionElement : ConfigurationElement
	{
		#region Constants

		#region Configuration File Property Names

		/* Do not change without backwards compatibility issues! */

		/// <summary>
		/// Name of the Address element.
		/// </summary>
		private const string AddressPropertyName = "address";

		#endregion Configuration File Property Names

		/// <summary>
		/// Value of the HTTP uri scheme.
		/// </summary>
		private const string UriSchemeHttp = "http";

		/// <summary>
		/// Value of the HTTPS uri scheme.
		/// </summary>
		private const string UriSchemeHttps = "https";

		#endregion Constants
		
		#region Public Properties

		/// <summary>
		/// Gets or sets the URI of the identity provider's artifact resolution interface.
		/// </summary>
		[ConfigurationProperty(AddressPropertyName, IsRequired = true)]
		[UriValidator(UriSchemeHttp, UriSchemeHttps, AllowQuery = false, AllowFragment = false, AllowMissing = true)]
		public string Address
		{
			// The validator allows only http or https, with no query or fragment. AllowMissing
			// lets the address stay empty, which ToUri then turns into a null
			// ArtifactResolutionAddress.
			get { return (string)this[AddressPropertyName]; }
			set { this[AddressPropertyName] = value; }
		}

		#endregion Public Properties
	}
}
