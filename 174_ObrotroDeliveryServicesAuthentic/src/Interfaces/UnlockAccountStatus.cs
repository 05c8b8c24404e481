/*
 * Lists outcomes of unlocking an account; UnlockAccountResult.IsSuccess accepts only the first
 * two, values 0 and 1.
 */
using JetBrains.Annotations;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Interfaces
{
    [PublicAPI]
    public enum UnlockAccountStatus
    {
        Success = 0,
        SuccessAccountNotLocked = 1,
        FailedAccountNotFound = 2,
        FailedUnknownError = 3,
        FailedForbidden = 4,
        FailedNotSupported = 5,
        InternalError = 6,
    }
}
