using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageAuthenticationMethods;
using Obrotro.DeliveryServices.Admin.Stores.Model;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls.Authentication
{
    /// <summary>
    /// The advanced settings section of the manage authentication methods dialog: it follows the
    /// dialog's store.
    /// </summary>
    public class AdvancedSettingsControlViewModel : ControlViewModelBase
    {
        public ManageAuthenticationMethodsDialogViewModel Parent { get; private set; }

        public StoreSiteSummary StoreSummary { get; private set; }

        public void InitializeViewModel(ManageAuthenticationMethodsDialogViewModel parent, StoreSiteSummary storeSummary)
        {
            Parent = parent;
            StoreSummary = storeSummary;
            OnPropertyChanged("StoreSummary");
        }

        /// <summary>
        /// A method built with the Authentication SDK extends another feature: its package names a
        /// parent feature class.
        /// </summary>
        public static bool IsAuthSdkPackage(Package package)
        {
            return !string.IsNullOrEmpty(package.ParentFeatureClassId);
        }
    }
}
