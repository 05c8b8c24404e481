/*
 * Defines the combo-box item wrapper for user import logon types and the wizard page that hosts
 * the auth type choice. The wrapper treats UserImportLogonType.None as the placeholder entry. Each
 * other listed logon type maps to a localized resource string, and any unlisted value falls back
 * to the placeholder text. The page registers with the wizard base under a fixed id. When the page
 * is given a view model, it passes the view model its Dispatcher before making it the DataContext.
 */
using System;
using System.Windows.Controls;
using System.Windows.Markup;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.StoreFront.Model.Roaming;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig.AuthTypeSelection
{
    public class AuthTypeComboBoxWrapper: ComboBoxWrapper<UserImportLogonType>
    {
        /// <summary>
        /// The default of None gives a placeholder entry. Passing any other value makes the wrapper
        /// hold a real object.
        /// </summary>
        public AuthTypeComboBoxWrapper(UserImportLogonType logonType = UserImportLogonType.None)
            :base (logonType, Resources.GatewayImportConfig_AuthTypeSelection_AuthTypePlaceholder, "")
        {
            // Only None selects the placeholder state. For example, new
            // AuthTypeComboBoxWrapper(UserImportLogonType.SMS) holds an object and displays
            // Resources.LogonType_SMS.
            WrapperContains = logonType.Equals(UserImportLogonType.None) ? WrapperContains.Placeholder : WrapperContains.Object;
        }

        public override string DisplayValue
        {
            // Shows a localized logon name when an object is wrapped, and PlaceholderMessage
            // otherwise.
            get { return WrapperContains.Equals(WrapperContains.Object) ? GetUiFriendlyLogonString(WrappedObject) : PlaceholderMessage; }
        }

        private string GetUiFriendlyLogonString(UserImportLogonType logonType)
        {
            switch (logonType)
            {
                case UserImportLogonType.Domain:
                    return Resources.LogonType_Domain;
                case UserImportLogonType.DomainAndRSA:
                    return Resources.LogonType_DomainAndRSA;
                case UserImportLogonType.SMS:
                    return Resources.LogonType_SMS;
                case UserImportLogonType.RSA:
                    return Resources.LogonType_RSA;
                case UserImportLogonType.SmartCard:
                    // SmartCard on its own maps to the no-fallback string, which keeps it apart
                    // from the SmartCard combinations below.
                    return Resources.LogonType_SmartCard_NoFallback;
                case UserImportLogonType.SmartCardDomain:
                    return Resources.LogonType_SmartCard_Domain;
                case UserImportLogonType.SmartCardDomainAndRSA:
                    return Resources.LogonType_SmartCard_DomainAndRSA;
                case UserImportLogonType.SmartCardSMS:
                    return Resources.LogonType_SmartCard_SMS;
                case UserImportLogonType.SmartCardRSA:
                    return Resources.LogonType_SmartCard_RSA;
                // Any value without a case here, None included, shows the placeholder message.
                default:
                    return PlaceholderMessage;
            }
        }
    }

    /// <summary>
    /// Interaction logic for AuthTypeSelectionPage.xaml
    /// </summary>
    public partial class AuthTypeSelectionPage : WizardPageBase
    {
        public const string PageId = "AuthTypeSelectionPage";

        public AuthTypeSelectionPage(): base(PageId)
        {
            InitializeComponent();
        }

        public AuthTypeSelectionPage(AuthTypeSelectionViewModel viewModel)
            :this()
        {
            // The Dispatcher is set first, so it is already in place when the view model becomes
            // the DataContext and bindings start reading it.
            viewModel.Dispatcher = Dispatcher;
            DataContext = viewModel;
        }
    }
}
