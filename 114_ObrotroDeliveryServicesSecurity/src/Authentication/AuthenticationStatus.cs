namespace Obrotro.DeliveryServices.Security.Authentication
{
    /// <summary>
    /// The outcome of a user log on. Success is the default value, which is why a new
    /// <see cref="AuthenticationResult"/> sets Failed itself.
    /// </summary>
    public enum AuthenticationStatus
    {
        Success,
        SuccessInExpiryPeriod,
        Failed,
        FailedAccountDisabled,
        FailedAccountExpired,
        FailedAccountLockedOut,
        FailedBlankUsername,
        FailedChangeExpiredSecret,
        FailedInvalidCredentialFormat,
        FailedInvalidDomain,
        FailedMissingDomain,
        FailedNotLicensed,
        FailedOutsideLoginHours,
        FailedPasswordComplexity,
        FailedSecretExpired,
        FailedSmartcardRequired,
        FailedWrongWorkstation,
        ServiceProviderFailure,
        InternalError
    }
}
