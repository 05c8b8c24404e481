namespace Obrotro.DeliveryServices.Authentication.Saml20.MetadataUpdater
{
    /// <summary>
    /// The SAML constants.
    /// </summary>
    public static class SamlConstants
    {
        /// <summary>
        /// The SAML 1.0 assertion namespace.
        /// </summary>
        public const string Saml10AssertionNamespace = "urn:oasis:names:tc:SAML:1.0:assertion";

        /// <summary>
        /// The SAML 2.0 assertion namespace.
        /// </summary>
        public const string Saml20AssertionNamespace = "urn:oasis:names:tc:SAML:2.0:assertion";

        /// <summary>
        /// The SAML protocol namespace.
        /// </summary>
        public const string SamlProtocolNamespace = "urn:oasis:names:tc:SAML:2.0:protocol";

        /// <summary>
        /// The SAML metadata namespace.
        /// </summary>
        public const string SamlMetadataNamespace = "urn:oasis:names:tc:SAML:2.0:metadata";

        /// <summary>
        /// The SOAP envelope namespace.
        /// </summary>
        public const string SoapEnvelopeNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        /// <summary>
        /// The field name for SAML responses.
        /// </summary>
        public const string SamlResponseFieldName = "SAMLResponse";

        /// <summary>
        /// The field name for SAML artifacts.
        /// </summary>
        public const string SamlArtifactFieldName = "SAMLart";

        /// <summary>
        /// The field name for SAML requests.
        /// </summary>
        public const string SamlRequestFieldName = "SAMLRequest";

        /// <summary>
        /// The field name for SAML relay states.
        /// </summary>
        public const string SamlRelayStateFieldName = "RelayState";
        /// <summary>
        /// The identifier for the success status code.
        /// </summary>
        public const string StatusSuccess = "urn:oasis:names:tc:SAML:2.0:status:Success";

        /// <summary>
        /// The identifier for the requester failed status code.
        /// </summary>
        public const string StatusFailedRequester = "urn:oasis:names:tc:SAML:2.0:status:Requester";

        /// <summary>
        /// The identifier for the responder failed status code.
        /// </summary>
        public const string StatusFailedResponder = "urn:oasis:names:tc:SAML:2.0:status:Responder";

        /// <summary>
        /// The identifier for the version mismatch failed status code.
        /// </summary>
        public const string StatusFailedVersionMismatch = "urn:oasis:names:tc:SAML:2.0:status:VersionMismatch";
        /// <summary>
        /// The URI for the redirect binding.
        /// </summary>
        public const string RedirectBindingUri = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect";

        /// <summary>
        /// The URI for the post binding.
        /// </summary>
        public const string PostBindingUri = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST";

        /// <summary>
        /// The URI for the artifact resolution binding.
        /// </summary>
        public const string ArtifactResolutionBindingUri = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Artifact";

        /// <summary>
        /// The SOAP binding URI.
        /// </summary>
        public const string SoapBindingUri = "urn:oasis:names:tc:SAML:2.0:bindings:SOAP";
        /// <summary>
        /// The HTTP content type for SAML metadata.
        /// </summary>
        public const string SamlMetadataContentType = "application/samlmetadata+xml";
    }
}
