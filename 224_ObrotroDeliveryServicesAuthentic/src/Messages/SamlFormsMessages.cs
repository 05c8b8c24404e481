/*
 * Constant message keys for the SamlForms resource bundle, which ServiceProviderController passes
 * to its Error helper for rendering through the SamlError template.
 */
namespace Obrotro.DeliveryServices.Authentication.Saml20.Forms.Messages
{
	public static class SamlFormsMessages
	{
		public const string BaseName = "SamlForms";
		public const string ResourceBundle = "SamlForms:";

		/// <summary>
		/// Each key is the ResourceBundle prefix, "SamlForms:", followed by a message name.
		/// </summary>
		public const string MissingRequiredFieldsKey = "SamlForms:MissingRequiredFields";
		public const string MappedAccountFailureKey = "SamlForms:MappedAccountFailure";
		public const string IdPNotConfiguredKey = "SamlForms:SamlErrorIdPNotConfigured";
		public const string RelayStateFailedVerificationKey = "SamlForms:SamlErrorRelayStateFailedVerification";
		public const string InvalidReturnUrlKey = "SamlForms:SamlErrorInvalidReturnUrlSpecified";
	}
}
