/*
 * Lists outcomes of changing or resetting a password; ChangePasswordResult.IsSuccess treats only
 * Success as success and every other value as failure.
 */
using JetBrains.Annotations;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Interfaces
{
    [PublicAPI]
    public enum ChangePasswordStatus
    {
        Success = 0,
        OldInvalid = 1,
        NewInvalidPasswordComplexity = 2,
        NewInvalidPasswordHistory = 3,
        NewInvalidTooRecent = 4,
        FailedChangePassword = 5,
        UnknownChangePasswordFailure = 6,
        FailedPasswordComplexity = 7,
        FailedNewPasswordComplexity = 8,
        InternalError = 9,
    }
}
