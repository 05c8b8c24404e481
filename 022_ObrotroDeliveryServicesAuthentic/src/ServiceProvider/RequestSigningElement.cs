using System.Configuration;
using Obrotro.DeliveryServices.Authentication.Saml20.Configuration.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Saml20.Configuration.Properties;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Obrotro.StoreFront.Model.Authentication.SAML20;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Saml20.Configuration.ServiceProvider
{
	/// <summary>
	/// Configuration element for holding properties for request signing.
	/// </summary>
	public class RequestSigningElement : ConfigurationElement, IConfigManagement
	{
		#region Constants
		
		#region Configuration File Property Names
		
		/* Do not change without backwards compatibility issues! */

		/// <summary>
		/// Name of the property Enabled
		/// </summary>
		private const string EnabledPropertyName = "enabled";

		/// <summary>
		/// Name of the property CertificateManagerId
		/// </summary>
		private const string CertificateManagerIdPropertyName = "certificateManagerId";

		/// <summary>
		/// Name of the property Algorithm
		/// </summary>
		private const string AlgorithmPropertyName = "algorithm";

	    #endregion
		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets a value indicating whether request signing is enabled.
		/// </summary>
		[ConfigurationProperty(EnabledPropertyName, IsRequired = false, DefaultValue = false)]
		public bool Enabled
		{
			// The default is false, so omitting the attribute disables signing and skips all
			// certificate checks.
			get { return (bool)this[EnabledPropertyName]; }
			set { this[EnabledPropertyName] = value; }
		}

		/// <summary>
		/// Gets or sets the ID of the certificate that will be used for signing requests.
		/// </summary>
		[ConfigurationProperty(CertificateManagerIdPropertyName, IsRequired = false, DefaultValue = "")]
		public string CertificateManagerId
		{
			// The default is the empty string. With signing enabled, an empty id fails validation
			// in BuildRequestSigningSettings.
			get { return (string)this[CertificateManagerIdPropertyName]; }
			set { this[CertificateManagerIdPropertyName] = value; }
		}

		/// <summary>
		/// Gets or sets the algorithm to be used for request signing.
		/// </summary>
		[ConfigurationProperty(AlgorithmPropertyName, IsRequired = false, DefaultValue = "http://www.w3.org/2000/09/xmldsig#rsa-sha1")]
		public string Algorithm
		{
			// The default applies only when the attribute is absent. An explicit empty value
			// passes loading but fails when signing is enabled.
			get { return (string)this[AlgorithmPropertyName]; }
			set { this[AlgorithmPropertyName] = value; }
		}

		#endregion Public Properties

		#region Member Methods

		/// <summary>
		/// Builds request signing settings for use with module.
		/// </summary>
		/// <param name="certificateManager">The certificate manager object holding the certificates.</param>
		/// <returns>Request signing settings object</returns>
		public RequestSigningSettings BuildRequestSigningSettings(ICertificateManager certificateManager)
		{
			// Validation runs only when signing is enabled. When disabled, a null manager or a
			// missing id is accepted.
			if (Enabled)
			{
				// All four conditions are checked before any lookup, so the indexer below is never
				// reached with a null manager or an unknown id.
				if (certificateManager == null || string.IsNullOrEmpty(CertificateManagerId) || !certificateManager.ContainsKey(CertificateManagerId) || string.IsNullOrEmpty(Algorithm))
				{
                    // The error is traced before the throw, so the cause is logged even if the
                    // caller swallows the exception.
                    SamlConfigurationTracer.Tracer.WriteError("SAML request signing was enabled, but the certificate or the algorithm were not specified.");
					throw new ConfigurationErrorsException(Resources.RequestSigningEnabledButNotValid);
				}
			}

			// When disabled, the certificate and the algorithm are both null, whatever the
			// configuration holds. Consumers should test Enabled first.
			return new RequestSigningSettings
			{
				Enabled = Enabled,
				SigningCertificate = Enabled ? certificateManager[CertificateManagerId] : null,
				Algorithm = Enabled ? Algorithm : null
			};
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

			// The model's SigningCertificateId maps to the certificateManagerId attribute. Get
			// reverses this mapping.
			var queryStringServiceProvider = configurationObject as Obrotro.StoreFront.Model.Authentication.SAML20.RequestSigning;

			if (queryStringServiceProvider == null) throw new System.NullReferenceException("requestSigning");

			Enabled = queryStringServiceProvider.Enabled;
			CertificateManagerId = queryStringServiceProvider.SigningCertificateId;
			Algorithm = queryStringServiceProvider.Algorithm;
		}

		/// <summary>
		/// Loads state from a configuration element.
		/// </summary>
		/// <returns>The current state of the configuration element.</returns>
		public IConfigObject Get()
		{
			// Get returns the raw stored values, including the certificate id and algorithm when
			// signing is disabled.
			return new RequestSigning
			{
				Enabled = Enabled,
				SigningCertificateId = CertificateManagerId,
				Algorithm = Algorithm
			};
		}

		#endregion IConfigManagement Members
	}
}
