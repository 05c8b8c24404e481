/*
 * String values defined by the forms protocol: its XML namespace and content type, plus the texts
 * that appear in Status, Result, credential Type and label elements. FormsParser compares Status
 * and Result against these with ordinal, case-sensitive equality, so they must match the server's
 * text exactly.
 */
namespace Obrotro.DeliveryServicesClients.Authentication.Explicit
{
    public class FormsElements
    {
        /// <summary>
        /// Bound to the "ag" prefix by FormsParser; documents in any other namespace are not
        /// recognised as forms responses.
        /// </summary>
        public const string FormsProtocolXmlNamespaceV1 = "http://obrotro.com/authentication/response/1";
        /// <summary>
        /// Matched as a prefix of the response Content-Type, so trailing parameters are allowed.
        /// </summary>
        public const string FormsProtocolContentType = "application/vnd.obrotro.authenticateresponse-1+xml";

        #region Status values

        public const string StatusSuccess = "success";
        public const string StatusErrorParamsNotExpected = "error-params-not-expected";
        public const string StatusErrorSessionInvalid = "error-sessionid-invalid";
        public const string StatusErrorInternalFailure = "error-internal-failure";
        // User feedback if the content is different from the expected value, e.g. missing field.
        public const string StatusErrorBadRequest = "error-bad-request";

        #endregion Status values

        #region Result values

        /// <summary>
        /// Status and Result share the "success" text but live in different elements, so the parser
        /// checks each against its own element.
        /// </summary>
        public const string ResultSuccess = "success";
        public const string ResultFail = "fail";
        public const string ResultCancelled = "cancelled";
        /// <summary>
        /// Both more-info and update-credentials results carry a form to show and a postback URL.
        /// </summary>
        public const string ResultMoreInfo = "more-info";
        public const string ResultUpdateCredentials = "update-credentials";

        #endregion Result values

        #region Credential type values

        public const string CredentialTypeNone = "none";
        public const string CredentialTypeUserName = "username";
        public const string CredentialTypeDomain = "domain";
        public const string CredentialTypePassword = "password";
        public const string CredentialTypeNewPassword = "newpassword";
        public const string CredentialTypePasscode = "passcode";
        public const string CredentialTypeSaveCredentials = "savecredentials";
        public const string CredentialTypeTextCredential = "textcredential";
        public const string CredentialTypeX509 = "x509";

        #endregion Credential type values

        #region Label type values

        public const string LabelTypeNone = "none";
        public const string LabelTypePlain = "plain";
        public const string LabelTypeHeading = "heading";
        public const string LabelTypeInformation = "information";
        public const string LabelTypeWarning = "warning";
        public const string LabelTypeError = "error";
        public const string LabelTypeConfirmation = "confirmation";
        public const string LabelTypeImage = "image";

        #endregion Label type values
    }
}
