/*
 * Holds the service-provider side of SAML: its URI, name claim type, token handler factory name,
 * artifact-resolution flag, encryption certificates and request-signing settings.
 */
using System;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Authentication.SAML20
{
	public class ServiceProvider : IConfigObject
	{
		public Uri Uri { get; set; }
		public string NameClaimType { get; set; }
		public string SecurityTokenHandlerFactoryName { get; set; }
		// SFCLOUD-9731. Obrotro ADC RFI Fails after upgrade to StoreFront 3.16
		public bool RequireArtifactResolution { get; set; }
		public Certificates EncryptionCertificates { get; set; }
		public RequestSigning RequestSigning { get; set; }

		/// <summary>
		/// Creates both nested objects so that Clone can call Clone on them; Clone fails if either
		/// is later set to null.
		/// </summary>
		public ServiceProvider()
		{
			this.EncryptionCertificates = new Certificates();
			this.RequestSigning = new RequestSigning();
		}

		/// <summary>
		/// Copies the scalar values and string references, and gives the clone its own copies of
		/// the certificates and the signing settings.
		/// </summary>
		public ServiceProvider Clone()
		{
			return new ServiceProvider
			{
				Uri = this.Uri,
				NameClaimType = this.NameClaimType,
				SecurityTokenHandlerFactoryName = this.SecurityTokenHandlerFactoryName,
				RequireArtifactResolution = this.RequireArtifactResolution,
				EncryptionCertificates = this.EncryptionCertificates.Clone(),
				RequestSigning = this.RequestSigning.Clone()
			};
		}

		/// <summary>
		/// Gives the URI text, or an empty string when no Uri is set.
		/// </summary>
		public override string ToString()
		{
			return this.Uri != null ? this.Uri.ToString() : string.Empty;
		}
	}
}
