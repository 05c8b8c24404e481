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
        InternalError,
        EndUser_Disabled,
        EndUser_AccountBlocked,
        EndUser_Expired,
        EndUser_LogonCannotBeRestrictedToDomain,
        EndUser_LogonDeniedLackOfRequiredTime,
        EndUser_NoConnectionAvailable,
        EndUser_NoLogonServersAvailable,
        EndUser_ProfileLoadTimeout,
        EndUser_Rejected,
        EndUser_BadPassword,
        EndUser_BadUserOrPassword,
        EndUser_PasswordExpired
    }
}
