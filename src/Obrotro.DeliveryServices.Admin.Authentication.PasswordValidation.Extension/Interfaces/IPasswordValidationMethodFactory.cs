// The admin console's password validation method factory contract: creates a validation method for
// an authentication site and the stores using it.
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.Extension.Dialogs;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.Extension.Interfaces
{
    public interface IPasswordValidationMethodFactory
    {
        PasswordValidationMethodBase Create(IISSiteDetails iisSiteDetails, IEnumerable<StoreSiteSummary> storesUsingAuth);

        int DisplayOrder { get; }
    }
}
