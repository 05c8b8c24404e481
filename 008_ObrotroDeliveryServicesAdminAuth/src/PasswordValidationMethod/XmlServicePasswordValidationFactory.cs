/*
 * Creates one XmlServicePasswordValidation per call, bound to the given site and the stores using
 * its authentication.
 */
using Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.Extension.Dialogs;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.Extension.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.XmlService.PasswordValidationMethod
{
    public class XmlServicePasswordValidationFactory : IPasswordValidationMethodFactory
    {
        public PasswordValidationMethodBase Create(IISSiteDetails iisSiteDetails,
            IEnumerable<StoreSiteSummary> storesUsingAuth)
        {
            // ToList copies storesUsingAuth at creation, so later changes to the source sequence
            // are not seen; a null sequence throws there.
            return new XmlServicePasswordValidation
            {
                IisSiteDetails = iisSiteDetails,
                StoresUsingAuth = storesUsingAuth.ToList()
            };
        }

        public int DisplayOrder
        {
            // The same constant is returned on every call.
            get { return 200; }
        }
    }
}
