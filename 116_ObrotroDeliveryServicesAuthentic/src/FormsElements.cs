using System;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Parser
{
    /// <summary>
    /// Defines Gateway Authentication Service protocol elements and constants used when parsing an Authentication Response.
    /// </summary>
    public class FormsElements
    {
        ///<summary>String containing XML namespace.</summary>
        public const string FormsProtocolXmlNamespaceV1 = @"http://obrotro.com/authentication/response/1";

        /// <summary>
        /// Response content type.
        /// </summary>
        public const string FormsProtocolContentType = @"application/vnd.obrotro.authenticateresponse-1+xml";

        // Status and Result values
        #region Status and Result values

        /// <summary>
        /// Status returned in response.
        /// </summary>
        public const string StatusSuccess = @"success";

        /// <summary>
        /// Status returned in response.
        /// </summary>
        public const string StatusErrorParamsNotExpected = @"error-params-not-expected";

        /// <summary>
        /// Status returned in response.
        /// </summary>
        public const string StatusErrorSessionInvalid = @"error-sessionid-invalid";

        /// <summary>
        /// Status returned in response.
        /// </summary>
        public const string StatusErrorInternalFailure = @"error-internal-failure";

        /// <summary>
        /// Status returned in response.
        /// </summary>
        public const string StatusErrorBadRequest = @"error-bad-request";

        /// <summary>
        /// Result indicating check succeeded in response.
        /// </summary>
        public const string ResultSuccess = @"success";

        /// <summary>
        /// Result indicating check failed in response.
        /// </summary>
        public const string ResultFail = @"fail";

        /// <summary>
        /// Result indicating credential check cancelled in response.
        /// </summary>
        public const string ResultCancelled = @"cancelled";

        /// <summary>
        /// Result indicating come more info request in response.
        /// </summary>
        public const string ResultMoreInfo = @"more-info";

        /// <summary>
        /// Result indicating credential check returned update credentials request.
        /// </summary>
        public const string ResultUpdateCredentials = @"update-credentials";
        #endregion Status and Result

        #region definitions for the type of Credentials
        /// <summary>
        /// Credential type for unspecified credentials.
        /// </summary>
        public const string CredentialTypeNone = @"none";

        /// <summary>
        /// Credential type for the username.
        /// </summary>
        public const string CredentialTypeUserName = @"username";

        /// <summary>
        /// Credential type for domain.
        /// </summary>
        public const string CredentialTypeDomain = @"domain";

        /// <summary>
        /// Credential type for the password.
        /// </summary>
        public const string CredentialTypePassword = @"password";

        /// <summary>
        /// Credential type for the new password.
        /// </summary>
        public const string CredentialTypeNewPassword = @"newpassword";

        /// <summary>
        /// Credential type for the passcode.
        /// </summary>
        public const string CredentialTypePasscode = @"passcode";

        /// <summary>
        /// Credential type for save credential checkbox (continue, cancel or more info).
        /// </summary>
        public const string CredentialTypeSaveCredentials = @"savecredentials";

        /// <summary>
        /// Credential type for text.
        /// </summary>
        public const string CredentialTypeTextCredential = @"textcredential";

        /// <summary>
        /// Credential type for an X.509 certificate.
        /// </summary>
        public const string CredentialTypeX509 = @"x509";
        #endregion definitions for the type of Credentials

        #region definitions for the type of Labels
        /// <summary>
        /// Label type for unspecified labels.
        /// </summary>
        public const string LabelTypeNone = @"none";

        /// <summary>
        /// Label type for plain text.
        /// </summary>
        public const string LabelTypePlain = @"plain";

        /// <summary>
        /// Label type for a heading.
        /// </summary>
        public const string LabelTypeHeading = @"heading";

        /// <summary>
        /// Label type for an information message.
        /// </summary>
        public const string LabelTypeInformation = @"information";

        /// <summary>
        /// Label type for a warning message.
        /// </summary>
        public const string LabelTypeWarning = @"warning";

        /// <summary>
        /// Label type for an error message.
        /// </summary>
        public const string LabelTypeError = @"error";

        /// <summary>
        /// Label type for a confirmation.
        /// </summary>
        public const string LabelTypeConfirmation = @"confirmation";

        /// <summary>
        /// Label type for an image.
        /// </summary>
        public const string LabelTypeImage = @"image";
        #endregion definitions for the type of Labels
    }
}
