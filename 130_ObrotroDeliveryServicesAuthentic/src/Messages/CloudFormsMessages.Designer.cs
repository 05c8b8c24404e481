namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Messages
{
    /// <summary>
    /// Has constant only for messages.
    /// </summary>
    public class CloudFormsMessages
    {
        public const string BaseName = "CloudForms";

        public const string ResourceBundle = BaseName + ":";
        public const string AuthenticateHeadingKey = ResourceBundle + "AuthenticateHeadingText";
        public const string SecondFactorEmptyErrorKey = ResourceBundle + "SecondFactorEmptyErrorText";
        public const string SecondFactorIncorrectErrorKey = ResourceBundle + "SecondFactorIncorrectErrorText";
        public const string NotAbleToIssueChallengeKey = ResourceBundle + "NotAbleToIssueChallengeText";
        public const string UserHasNoPhoneRegisteredKey = ResourceBundle + "NoPhoneRegistered";
        public const string TwilioAssistiveTextKey = ResourceBundle + "TwilioAccessCodeAssistiveText";
        public const string TwilioCodeSentFormatKey = ResourceBundle + "TwilioCodeSentTextFormat";
        public const string TwilioCodeResentFormatKey = ResourceBundle + "TwilioCodeResentTextFormat";
        public const string TwilioWaitForResendFormatKey = ResourceBundle + "TwilioWaitForResendTextFormat";

        public const string IdPNotConfiguredKey = ResourceBundle + "SamlErrorIdPNotConfigured";
        public const string InvalidReturnUrlKey = ResourceBundle + "SamlErrorInvalidReturnUrlSpecified";
        public const string MappedAccountFailureKey = ResourceBundle + "MappedAccountFailure";
        public const string RelayStateFailedVerificationKey = ResourceBundle + "SamlErrorRelayStateFailedVerification";

        public const string MissingRequiredFieldsKey = ResourceBundle + "MissingRequiredFields";

        public const string AthenaOidcServiceNotConfiguredKey = ResourceBundle + "AthenaOidcServiceNotConfigured";
    }
}
