namespace Obrotro.DeliveryServices.Authentication.Saml20
{
    /// <summary>
    /// SAML constants.
    /// </summary>
    public static class SamlConstants
    {
        /// <summary>
        /// SAML 1.0 namespace constant.
        /// </summary>
        public const string Saml10AssertionNamespace = "urn:oasis:names:tc:SAML:1.0:assertion";

        /// <summary>
        /// SAML 2.0 namespace constant.
        /// </summary>
        public const string Saml20AssertionNamespace = "urn:oasis:names:tc:SAML:2.0:assertion";

        /// <summary>
        /// SAML 2.0 protocol namespace constant.
        /// </summary>
        public const string SamlProtocolNamespace = "urn:oasis:names:tc:SAML:2.0:protocol";

        /// <summary>
        /// SAML 2.0 metadata namespace constant.
        /// </summary>
        public const string SamlMetadataNamespace = "urn:oasis:names:tc:SAML:2.0:metadata";

        /// <summary>
        /// The SOAP envelop namespace constant.
        /// </summary>
        public const string SoapEnvelopeNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

        /// <summary>
        /// The SAML response field name constant.
        /// </summary>
        public const string SamlResponseFieldName = "SAMLResponse";

        /// <summary>
        /// The SAML artifact field name constant.
        /// </summary>
        public const string SamlArtifactFieldName = "SAMLart";

        /// <summary>
        /// The SAML request field name constant.
        /// </summary>
        public const string SamlRequestFieldName = "SAMLRequest";

        /// <summary>
        /// The SAML relay state field name constant.
        /// </summary>
        public const string SamlRelayStateFieldName = "RelayState";

        /// <summary>
        /// Constant for the SAML success status.
        /// </summary>
        public const string StatusSuccess = "urn:oasis:names:tc:SAML:2.0:status:Success";

        /// <summary>
        /// Constant for the SAML request is invalid status.
        /// </summary>
        public const string StatusFailedRequester = "urn:oasis:names:tc:SAML:2.0:status:Requester";

        /// <summary>
        /// Constant for SAML error.
        /// </summary>
        public const string StatusFailedResponder = "urn:oasis:names:tc:SAML:2.0:status:Responder";

        /// <summary>
        /// Constant for SAML request is incorrect SAML version.
        /// </summary>
        public const string StatusFailedVersionMismatch = "urn:oasis:names:tc:SAML:2.0:status:VersionMismatch";

        /// <summary>
        /// The redirect binding URI constant.
        /// </summary>
        public const string RedirectBindingUri = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect";

        /// <summary>
        /// The post binding URI constant.
        /// </summary>
        public const string PostBindingUri = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST";

        /// <summary>
        /// The artifact resolution URI constant.
        /// </summary>
        public const string ArtifactResolutionBindingUri = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Artifact";

        /// <summary>
        /// The content type of the SAML service provider metadata in UTF-8.
        /// </summary>
        public const string SamlMetadataContentType = "application/samlmetadata+xml";
    }
}
