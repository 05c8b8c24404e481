/*
 * Pairs a change or reset password status with the user it concerns; only Success counts, and an
 * unset status defaults to Success (0).
 */
using Obrotro.DeliveryServices.Security.Authentication;
using JetBrains.Annotations;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Interfaces
{
    [PublicAPI]
    public class ChangePasswordResult
    {
        public ChangePasswordStatus ChangePasswordStatus { get; set; }
        public UserInfo UserInfo { get; set; }

        public virtual bool IsSuccess()
        {
            return ChangePasswordStatus == ChangePasswordStatus.Success;
        }
    }
}
