using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.StoreFront.Model.Authentication.SAML20;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Saml20.Configuration.IdentityProvider
{
	/// <summary>
	/// Configuration element for holding properties for the SAML single sign on or single logout service.
	/// </summary>
	/// <remarks>
	/// A service has two URIs.
	/// The "redirect" attribute is used when performing a redirect HTTP operation (GET).
	/// The "post" attribute is used when performing a posting HTTP operation (POST).
	/// The "binding" attribute specifies which URI of the two above must actually be used.
	/// </remarks>
	public class ServiceElement : ConfigurationElement, IConfigManagement
	{
		#region Constants

		#region Configuration File Property Names

		/* Do not change without backwards compatibility issues! */

		/// <summary>
		/// Name of the RedirectAddress element.
		/// </summary>
		private const string RedirectAddressPropertyName = "redirect";

		/// <summary>
		/// Name of the PostAddress element.
		/// </summary>
		private const string PostAddressPropertyName = "post";

		/// <summary>
		/// Name of the Binding element.
		/// </summary>
		public const string BindingPropertyName = "binding";

		#endregion	
		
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
		/// Gets or sets the redirect address (HTTP GET) of the single sign on service.
		/// </summary>
		[ConfigurationProperty(RedirectAddressPropertyName, IsRequired = true, DefaultValue = "http://localhost")]
		[UriValidator(UriSchemeHttp, UriSchemeHttps, AllowQuery = true, AllowFragment = false, AllowMissing = true)]
		public string RedirectAddress
		{
			// Queries are allowed here, unlike the artifact address, but fragments are not. The
			// default applies only when the attribute is absent.
			get { return (string)this[RedirectAddressPropertyName]; }
			set { this[RedirectAddressPropertyName] = value; }
		}

		/// <summary>
		/// Gets or sets the post address (HTTP POST) of the single sign on service.
		/// </summary>
		[ConfigurationProperty(PostAddressPropertyName, IsRequired = true, DefaultValue = "http://localhost")]
		[UriValidator(UriSchemeHttp, UriSchemeHttps, AllowQuery = true, AllowFragment = false, AllowMissing = true)]
		public string PostAddress
		{
			// The same rules apply as for RedirectAddress.
			get { return (string)this[PostAddressPropertyName]; }
			set { this[PostAddressPropertyName] = value; }
		}

		/// <summary>
		/// Gets or sets which address should be used by the single sign on service. Valid values: "post" and "redirect".
		/// </summary>
		[ConfigurationProperty(BindingPropertyName, IsRequired = true, DefaultValue = Service.PostBinding)]
		[AllowedStringsValidator(Service.PostBinding, Service.RedirectBinding, CaseSensitive = false)]
		public string Binding
		{
			// The validator accepts "post" or "redirect" in any letter case, and the stored value
			// keeps the case it was given.
			get { return (string)this[BindingPropertyName]; }
			set { this[BindingPropertyName] = value; }
		}

		/// <summary>
		/// Gets the settings for the single sign on service.
		/// </summary>
		public Service ServiceSettings
		{
			// Each read builds a new Service. Empty addresses become null URIs rather than causing
			// an error.
			get
			{
				return new Service
						{
							RedirectAddress = UriUtilities.ToUri(RedirectAddress),
							PostAddress = UriUtilities.ToUri(PostAddress),
							Binding = Binding
						};
			}
		}
		#endregion Public Properties

		#region IConfigManagement Members

		/// <summary>
		/// Stores the state of the configuration element.
		/// </summary>
		/// <param name="configurationObject">An object that has stored the configuration state.</param>
		public void Set(IConfigObject configurationObject)
		{
			if (configurationObject == null) throw new System.ArgumentNullException("configurationObject");

			var idpService = configurationObject as Obrotro.StoreFront.Model.Authentication.SAML20.IdPService;

			if (idpService == null) throw new System.NullReferenceException("IdPService");
			// Null model URIs are stored as "". Get and ServiceSettings turn them back into null.
			RedirectAddress = UriUtilities.FromUri(idpService.RedirectAddress);
			PostAddress = UriUtilities.FromUri(idpService.PostAddress);
			// The binding is assigned as given, so a value outside the allowed strings fails the
			// validator on assignment.
			Binding = idpService.Binding;
		}

		/// <summary>
		/// Loads state from a configuration element.
		/// </summary>
		/// <returns>The current state of the configuration element.</returns>
		public IConfigObject Get()
		{
			return new Obrotro.StoreFront.Model.Authentication.SAML20.IdPService
			{
				RedirectAddress = UriUtilities.ToUri(RedirectAddress),
				PostAddress = UriUtilities.ToUri(PostAddress),
				Binding = Binding
			};
		}

		#endregion IConfigManagement Members
	}
}
