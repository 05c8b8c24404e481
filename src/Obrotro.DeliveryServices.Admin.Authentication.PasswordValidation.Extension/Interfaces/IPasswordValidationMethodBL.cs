// The admin console's password validation business-layer contract: sets a site's validation method.
using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.Extension.Interfaces
{
    public interface IPasswordValidationMethodBL
    {
        void SetPasswordValidationMethod(IISSiteDetails iisSiteDetails);
    }
}
