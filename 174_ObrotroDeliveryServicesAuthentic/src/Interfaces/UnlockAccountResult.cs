/*
 * Pairs an unlock status with the user it concerns.
 */
using Obrotro.DeliveryServices.Security.Authentication;
using JetBrains.Annotations;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Interfaces
{
    [PublicAPI]
    public class UnlockAccountResult
    {
        public UnlockAccountStatus UnlockAccountStatus { get; set; }
        public UserInfo UserInfo { get; set; }

        public virtual bool IsSuccess()
        {
            // An account that was not locked still counts as a success; an unset status is 0,
            // Success, so it also reports success.
            return UnlockAccountStatus == UnlockAccountStatus.Success ||
                UnlockAccountStatus == UnlockAccountStatus.SuccessAccountNotLocked;
        }
    }
}
