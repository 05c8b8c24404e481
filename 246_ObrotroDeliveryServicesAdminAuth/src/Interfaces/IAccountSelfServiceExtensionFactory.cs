using Obrotro.DeliveryServices.Admin.Authentication.AccountSelfService.Extension.Dialogs;
using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.Authentication.AccountSelfService.Extension.Interfaces
{
    /// <summary>
    /// Interface to display order in addition to the IAuthenticationDialogFactory
    /// </summary>
    public interface IAccountSelfServiceExtensionFactory
    {
        /// <summary>
        /// Gets the display order
        /// </summary>
        int DisplayOrder { get; }

        /// <summary>
        /// Get control
        /// </summary>
        /// <param name="iisSiteDetails">IIS Site Details</param>
        AccountSelfServiceExtensionBase Create(IISSiteDetails iisSiteDetails);
    }
}
