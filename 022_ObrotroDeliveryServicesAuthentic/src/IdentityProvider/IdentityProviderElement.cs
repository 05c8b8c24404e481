using System;
using System.Configuration;
using Obrotro.StoreFront.Model.Authentication.SAML20;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Saml20.Configuration.IdentityProvider
{
	/// <summary>
	/// Represents a configuration element holding identity provider properties.
	/// </summary>
	/// <remarks>
	/// The identity provider exposes a binding (i.e. way to exchange messages) for single sign on, single logout, and (optionally) artifact resolution service.
	/// For the latter, the address must be defined where the service can be reached. For the sign on and sign out, the redirect and post address must be defined. 
	/// </remarks>
	public class IdentityProviderElement : ConfigurationElement, IConfigManagement
	{
		#region Constants

		#region Configuration File Property Names

		/* Do not change without backwards compatibility issues! */

		/// <summary>
		/// Name of the SingleSignOn element.
		/// </summary>
		private const string SingleSignOnElementName = "singleSignOnService";

		/// <summary>
		/// Name of the SingleLogout element.
		/// </summary>
		private const string SingleLogoutElementName = "singleLogoutService";

		/// <summary>
		/// Name of the ArtifactResolution element.
		/// </summary>
		public const string ArtifactResolutionElementName = "artifactResolutionService";

		/// <summary>
		/// Name of the SigningCertificate collection.
		/// </summary>
		private const string SigingCertificateCollectionName = "signingCertificates";

		#endregion Configuration File Property Names
		#endregion Constants

		#region Public Properties

		/// <summary>
		/// Gets the single sign on service endpoint of the identity provider.
		/// </summary>
		[ConfigurationProperty(SingleSignOnElementName, IsRequired = true)]
		public ServiceElement SingleSignOn
		{
			get { return (ServiceElement)this[SingleSignOnElementName]; }
			set { this[SingleSignOnElementName] = value; }
		}

		/// <summary>
		/// Gets the single logout service endpoint of the identity provider.
		/// </summary>
		[ConfigurationProperty(SingleLogoutElementName, IsRequired = true)]
		public ServiceElement SingleLogout
		{
			get { return (ServiceElement)this[SingleLogoutElementName]; }
			set { this[SingleLogoutElementName] = value; }
		}

		/// <summary>
		/// Gets the artifact resolution service endpoint.
		/// This is the address of the identity provider's interface that is responsible for handling resolution of artifacts.
		/// </summary>
		[ConfigurationProperty(ArtifactResolutionElementName, IsRequired = true)]
		public ArtifactResolutionElement ArtifactResolution
		{
			get { return (ArtifactResolutionElement)this[ArtifactResolutionElementName]; }
			set { this[ArtifactResolutionElementName] = value; }
		}

		/// <summary>
		/// Gets the collection of signing certificates used by the identity provider.
		/// </summary>
		[ConfigurationProperty(SigingCertificateCollectionName)]
		public SigningCertificateCollection SigningCertificateCollection
		{
			// The property is not marked required, so a file may omit the signing certificates
			// element.
			get { return this[SigingCertificateCollectionName] as SigningCertificateCollection; }
			set { this[SigingCertificateCollectionName] = value; }
		}

		#endregion Public Properties

		#region Member Methods

		/// <summary>
		/// Build the identity provider settings for use in the module.
		/// </summary>
		public IdentityProviderSettings IdentityProviderSettings
		{
			get
			{
				// Each read builds a fresh object from the current element values. Nothing is
				// cached.
				return new IdentityProviderSettings
						{
							SingleSignOnService = SingleSignOn.ServiceSettings,
							SingleLogoutService = SingleLogout.ServiceSettings,
							ArtifactResolutionAddress = UriUtilities.ToUri(ArtifactResolution.Address),
							SigningCertificates = SigningCertificateCollection.SigningCertificates
						};
			}
		}
		
		#endregion Member Methods

		#region IConfigManagement Members

		/// <summary>
		/// Stores the state of the configuration element.
		/// </summary>
		/// <param name="configurationObject">An object that has stored the configuration state.</param>
		public void Set(IConfigObject configurationObject)
		{
			if (configurationObject == null) throw new System.ArgumentNullException("configurationObject");

			var idp = configurationObject as Obrotro.StoreFront.Model.Authentication.SAML20.IdentityProvider;

			if (idp == null) throw new System.NullReferenceException("IdentityProvider");

			SingleSignOn.Set(idp.SingleSignOnService);
			SingleLogout.Set(idp.SingleLogoutService);

			// The artifact resolution element has no Set method, so its address is copied
			// directly. A null URI is stored as "", which the AllowMissing validator accepts.
			ArtifactResolution.Address = UriUtilities.FromUri(idp.ArtifactResolutionAddress);

			// Clear runs before Set so the identity provider's certificates are replaced, not
			// merged with the old ones.
			SigningCertificateCollection.Clear();
			SigningCertificateCollection.Set(idp.SigningCertificates);
		}

		/// <summary>
		/// Loads state from a configuration element.
		/// </summary>
		/// <returns>The current state of the configuration element.</returns>
		public IConfigObject Get()
		{
			var idpModel = new Obrotro.StoreFront.Model.Authentication.SAML20.IdentityProvider
			               	{
			               		SingleSignOnService = (Obrotro.StoreFront.Model.Authentication.SAML20.IdPService) SingleSignOn.Get(),
			               		SingleLogoutService = (Obrotro.StoreFront.Model.Authentication.SAML20.IdPService)SingleLogout.Get(),
			               		ArtifactResolutionAddress = UriUtilities.ToUri(ArtifactResolution.Address),
								SigningCertificates = (Obrotro.StoreFront.Model.Authentication.SAML20.SigningCertificates) SigningCertificateCollection.Get()
			               	};
			

			// Get returns a new model object on each call.
			return idpModel;
		}

		#endregion IConfigManagement Members
	}
}
