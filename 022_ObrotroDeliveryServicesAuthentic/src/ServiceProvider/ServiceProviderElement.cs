using System;
using System.Configuration;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Authentication.Saml20.Configuration.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Saml20.Configuration.Properties;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Obrotro.StoreFront.Model.Authentication.SAML20;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Saml20.Configuration.ServiceProvider
{
	/// <summary>
	/// Represents a configuration element holding service provider properties.
	/// </summary>
	/// <remarks>
	/// The service provider has a unique identifier (URI), a name claim type that might be requested from an identity provider,
	/// a security token handler factory that indicates which security token handlers might be used, and a flag that shows whether
	/// an artifact request is required for the assertion consumer service (e.g. when using an identity provider that supports artifacts).
	/// The encryption certificates indicate which certificates may be used for encryption and which one is exported in the metadata.
	/// The request signing element indicates whether requests must be signed, which certificate to use and
	/// which algorithm must be used for signing.
	/// </remarks>
	public class ServiceProviderElement : ConfigurationElement, IConfigManagement
	{
		#region Constants

		#region Configuration File Property Names

		/* Do not change without backwards compatibility issues! */

		/// <summary>
		/// Name of the property unique identifier.
		/// </summary>
		private const string UriPropertyName = "uri";

		/// <summary>
		/// Name of the property for the requested name claim type.
		/// </summary>
		private const string NameClaimTypePropertyName = "nameClaimType";

		/// <summary>
		/// Name of the property for the security token handler factory.
		/// </summary>
		private const string SecurityTokenHandlerFactoryPropertyName = "securityTokenHandlerFactory";

		/// <summary>
		/// Name of the property artifact resolution request.
		/// </summary>
		private const string RequireArtifactResolutionPropertyName = "requireArtifactResolution";

		/// <summary>
		/// Name of the RequestSigning element.
		/// </summary>
		private const string RequestSigningElementName = "requestSigning";

		/// <summary>
		/// Name of the collection for encryption certificates.
		/// </summary>
		private const string EncryptionCertificatesCollectionName = "encryptionCertificates";

		#endregion Configuration File Property Names

		#endregion Constants

		#region Public Properties

		/// <summary>
		/// Gets or sets the unique identifier.
		/// </summary>
		[ConfigurationProperty(UriPropertyName, IsRequired = true)]
		public string Uri
		{
			// The value is stored as a string. It is parsed to Uri only by
			// BuildServiceProviderSettings.
			get { return (string)this[UriPropertyName]; }
			set { this[UriPropertyName] = value; }
		}

		/// <summary>
		/// Gets or sets the name claim type.
		/// </summary>
		[ConfigurationProperty(NameClaimTypePropertyName, IsRequired = true)]
		public string NameClaimType
		{
			get { return (string)this[NameClaimTypePropertyName]; }
			set { this[NameClaimTypePropertyName] = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether an artifact is required to resolve the SAML request.
		/// </summary>
		[ConfigurationProperty(RequireArtifactResolutionPropertyName, IsRequired = true)]
		public bool RequireArtifactResolution
		{
			// The attribute is required and has no default, so the file must state it. When it is
			// true, BuildServiceProviderSettings demands request signing as well.
			get { return (bool)this[RequireArtifactResolutionPropertyName]; }
			set { this[RequireArtifactResolutionPropertyName] = value; }
		}

		/// <summary>
		/// Gets or sets the name of the security token handler factory.
		/// </summary>
		[ConfigurationProperty(SecurityTokenHandlerFactoryPropertyName, IsRequired = true)]
		public string SecurityTokenHandlerFactoryName
		{
			get { return (string)this[SecurityTokenHandlerFactoryPropertyName]; }
			set { this[SecurityTokenHandlerFactoryPropertyName] = value; }
		}

		/// <summary>
		/// Gets the element containing the settings for signing the generated SAML requests.
		/// </summary>
		[ConfigurationProperty(RequestSigningElementName, IsRequired = true)]
		public RequestSigningElement RequestSigning
		{
			get { return (RequestSigningElement)this[RequestSigningElementName]; }
			set { this[RequestSigningElementName] = value; }
		}

		/// <summary>
		/// Gets the encryption certificates collection.
		/// </summary>
		[ConfigurationProperty(EncryptionCertificatesCollectionName, IsDefaultCollection = true, IsRequired = true)]
		public CertificateCollection EncryptionCertificates
		{
			// The getter has no setter. Set updates the collection in place through Clear and Set.
			get { return this[EncryptionCertificatesCollectionName] as CertificateCollection; }
		}

		#endregion Public Properties

		#region Member Methods

		/// <summary>
		/// Builds settings for use in the module.
		/// </summary>
		/// <param name="certificateManager">The certificate manager object.</param>
		/// <returns>Service provider settings</returns>
		public ServiceProviderSettings BuildServiceProviderSettings(ICertificateManager certificateManager)
		{
			// new Uri throws for a null, empty or relative value. A settings object is built only
			// after every property has been converted successfully.
			var settings = new ServiceProviderSettings
			{
				Uri = new Uri(Uri),
				NameClaimType = NameClaimType,
				EncryptionCertificates = BuildEncryptionCertificates(certificateManager),
				RequestSigning = RequestSigning.BuildRequestSigningSettings(certificateManager),
				RequireArtifactResolution = RequireArtifactResolution,
				SecurityTokenHandlerFactoryName = SecurityTokenHandlerFactoryName
			};

			// This rule runs after request signing has been built and validated, so a signing
			// misconfiguration is reported before the artifact rule.
			if (settings.RequireArtifactResolution && settings.RequestSigning.Enabled == false)
			{
				SamlConfigurationTracer.Tracer.WriteError("Artifact resolution is required, but SAML request signing has not been enabled.");
				throw new ConfigurationErrorsException(Resources.ArtifactResolutionRequiredButRequestSigningNotEnabled);
			}

			return settings;
		}

		/// <summary>
		/// Configured ids that the manager does not hold are dropped silently. Only the export id
		/// is checked strictly. For example, ids A, B and X with only A and B known give a list of
		/// two.
		/// </summary>
		private EncryptionCertificates BuildEncryptionCertificates(ICertificateManager certificateManager)
		{
			var encryptionCertificates = new EncryptionCertificates();
			// This dereferences certificateManager without a null check, so a null manager throws
			// here when the collection has entries.
			var certificatesForMetadata = EncryptionCertificates.Cast<CertificateElement>()
				.Where(certElement => certificateManager.ContainsKey(certElement.Id))
				.Select(certElement => certificateManager[certElement.Id])
				.ToList();
			// When ExportId is empty, no certificate is exported and Export stays null. Note that
			// a missing attribute still reads as "_", not as empty.
			if (!string.IsNullOrEmpty(EncryptionCertificates.ExportId))
            {
                if (!certificateManager.ContainsKey(EncryptionCertificates.ExportId))
                {
                    SamlConfigurationTracer.Tracer.WriteError("The configured certificate to use for exporting in the metadata, could not be found.");
                    throw new ConfigurationErrorsException(Resources.ExportCertificateNotFound);
                }
                X509Certificate2 exportCert = certificateManager[EncryptionCertificates.ExportId];

                // Membership uses X509Certificate2 equality, so the export certificate must match
                // one of the resolved encryption certificates.
                if (!certificatesForMetadata.Contains(exportCert))
                {
                    SamlConfigurationTracer.Tracer.WriteError("The configured certificate to use for exporting in the metadata, is not in the list of encryption certificates.");
                    throw new ConfigurationErrorsException(Resources.ExportCertificateNotInList);
                }
                encryptionCertificates.Export = exportCert;
			}
			// The list is filled after the export checks, so a failed check leaves no partly built
			// result behind.
			encryptionCertificates.AddRange(certificatesForMetadata);
			return encryptionCertificates;
		}

		#endregion Member Methods

		#region IConfigManagement Members

		///<inheritdoc/>
		public void Set(IConfigObject configurationObject)
		{
			if (configurationObject == null) throw new System.ArgumentNullException("configurationObject");

			var serviceProvider = configurationObject as Obrotro.StoreFront.Model.Authentication.SAML20.ServiceProvider;

			if (serviceProvider == null) throw new System.NullReferenceException("ServiceProvider");
			// GetUri turns a null model URI into "". Because the attribute is required, the empty
			// value then fails later in BuildServiceProviderSettings.
			Uri = GetUri(serviceProvider.Uri);
			NameClaimType = serviceProvider.NameClaimType;
			RequireArtifactResolution = serviceProvider.RequireArtifactResolution;
			SecurityTokenHandlerFactoryName = serviceProvider.SecurityTokenHandlerFactoryName;
			// This Clear repeats the one inside CertificateCollection.Set; either one alone would
			// give replace semantics.
			EncryptionCertificates.Clear();
			EncryptionCertificates.Set(serviceProvider.EncryptionCertificates);
			
			// Request signing is copied last. If it throws, the fields above are already
			// overwritten.
			RequestSigning.Set(serviceProvider.RequestSigning);
		}

		///<inheritdoc/>
		public IConfigObject Get()
		{
			return new Obrotro.StoreFront.Model.Authentication.SAML20.ServiceProvider
			           	{
			           		Uri = SetUri(Uri),
			           		NameClaimType = NameClaimType,
			           		RequireArtifactResolution = RequireArtifactResolution,
			           		SecurityTokenHandlerFactoryName = SecurityTokenHandlerFactoryName,
			           		EncryptionCertificates = (Certificates)EncryptionCertificates.Get(),
			           		RequestSigning = (Obrotro.StoreFront.Model.Authentication.SAML20.RequestSigning)RequestSigning.Get()
			           	};
		}

		#endregion IConfigManagement Members

        /// <summary>
        /// Helper function for setting a Uri.
        /// </summary>
        /// <param name="uriString">The string to convert.</param>
        /// <returns>The converted URI or null</returns>
        private static Uri SetUri(string uriString)
        {
            // This returns null for null or empty input. Any other string must parse as an
            // absolute URI.
            return !String.IsNullOrEmpty(uriString) ? new Uri(uriString) : null;
        }

        /// <summary>
        /// Helper function for getting a Uri.
        /// </summary>
        /// <param name="uri">The URI to convert.</param>
        /// <returns>Empty string if URI is null, otherwise the string version of the URI</returns>
        private static string GetUri(Uri uri)
        {
            // The inverse of SetUri: null becomes "", never null.
            return uri != null ? uri.ToString() : string.Empty;
        }
	}
}
