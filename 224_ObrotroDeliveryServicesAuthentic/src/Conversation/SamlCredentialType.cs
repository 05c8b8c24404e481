namespace Obrotro.DeliveryServices.Authentication.Saml20.Forms.Conversation
{
    /// <summary>
    /// Credential type used in Forms for all extarnal saml calls.
    /// </summary>
    public static class SamlCredentialType
    {
        /// <summary>
        /// Constant to define the credential type used by Forms when making SAML requests.
        /// </summary>
        public const string SamlType = "webview";
    }
}
