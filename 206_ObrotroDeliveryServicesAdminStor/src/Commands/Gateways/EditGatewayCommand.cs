/*
 * Opens the property pages for the selected gateway and, on OK, writes the edited gateway back
 * into the gateway list. It builds a new DTO from the selection and derives its usage from the
 * logon type and STA URLs. It then assembles the pages, with appliance and silent-authentication
 * pages only for one deployment and version combination, and shows them. Afterwards it replaces
 * the list, reselects the gateway, refreshes roaming and raises the service-changed event.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Commands.Gateways
{
    using System.Linq;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using DTO = RoamingModel.DTO;
    using System.Windows.Forms;
    using Presentation.Commands;
    using Presentation.WizardDialog;
    using Presentation.PropertyPage;
    using CreateGateway.ViewModels;
    using Controllers;
    using Pages.Gateways;
    using Model;
    using Properties;
    using Utils;

    /// <summary>
    /// The edit gateway command.
    /// </summary>
    public class EditGatewayCommand : CommandBase<GatewaysViewModel>
    {
        public EditGatewayCommand(GatewaysViewModel viewModel)
            : base(viewModel)
        {
        }

        /// <summary>
        /// Determine whether the command can be run.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        /// <returns>true if the command can be run, false otherwise.</returns>
        public override bool CanExecute(object parameter)
        {
            // Execute dereferences the selection throughout, so a gateway must be selected.
            return ViewModel.SelectedGateway != null;
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        public override void Execute(object parameter)
        {
            using (PropertyDialogController ctrlr = IoC.Resolve<PropertyDialogController>())
            {
                // All gateways except the selected one, by the != comparison. They feed the
                // name-in-use check and form the base of the rebuilt list.
                List<DTO.ExtendedGatewayDTO> GatewaysForEdit = ViewModel.Gateways.Where(gw => (gw != ViewModel.SelectedGateway)).ToList();

                // The pages bind to this new instance rather than to the list entry, so on Cancel
                // it is simply discarded.
                DTO.ExtendedGatewayDTO selectedGateway = new DTO.ExtendedGatewayDTO(ViewModel.SelectedGateway);

                // Usage precedence: an HDX-only logon wins regardless of STA URLs. Otherwise zero
                // STA URLs means authentication only, and one or more means both. Example: a logon
                // that is not HDX-only, with two STA URLs, gets Authentication_and_HDX_routing.
                if (selectedGateway.Logon == DTO.LogonType.UsedForHDXOnly) // Pure HTTP(S) gateway
                {
                    selectedGateway.GatewayUsage = DTO.NetscalerUsage.HDX_routing_only;
                    
                }
                else if (selectedGateway.SecureTicketAuthorityURLs.Count == 0)
                {
                    selectedGateway.GatewayUsage = DTO.NetscalerUsage.Authentication_only;
                }
                else
                {
                    selectedGateway.GatewayUsage = DTO.NetscalerUsage.Authentication_and_HDX_routing;
                }

                List<WizardPageBase> propertyPages = new List<WizardPageBase>();
                GeneralSettingsViewModel generalPageVM = new GeneralSettingsViewModel(selectedGateway);
                // Only the other gateways' names are listed, so the general page can reject a name
                // already in use while the gateway may keep its own.
                generalPageVM.GatewayNamesInUse = GatewaysForEdit.Select(elem => elem.Name).ToList();
                
                propertyPages.Add(new GeneralSettingsPage(generalPageVM)); // First page
                // Appliance and silent-authentication pages are added only for Appliance
                // deployment on exactly this version. Every other gateway gets the general, STA
                // and authentication pages only.
                if (selectedGateway.DeploymentType == DTO.DeploymentMode.Appliance && selectedGateway.AccessGatewayVersion == DTO.AccessGatewayVersion.Version10_0_69_4)
                {
                    ApplianceViewModel applianceVM = new ApplianceViewModel(selectedGateway);
                    propertyPages.Add(new AppliancePage(applianceVM));
                    SilentAuthenticationViewModel silentAuthVM = new SilentAuthenticationViewModel(selectedGateway);
                    propertyPages.Add(new SilentAuthenticationPage(silentAuthVM));

                }
                SecureTicketAuthorityViewModel staVM = new SecureTicketAuthorityViewModel(selectedGateway);
                propertyPages.Add(new SecureTicketAuthorityPage(staVM));
                AuthenticationSettingsViewModel authVM = new AuthenticationSettingsViewModel(selectedGateway);
                propertyPages.Add(new AuthenticationSettingsPage(authVM));
                ctrlr.Pages.AddRange(propertyPages);
                // The title uses the name the DTO holds before the pages run.
                DialogResult result = ctrlr.ShowPropertyPage(null, string.Format(Resources.EditGateway_Title, selectedGateway.Name));
                if (result == DialogResult.OK)
                {

                    List<DTO.ExtendedGatewayDTO> modifiedGateways = new List<DTO.ExtendedGatewayDTO>();
                    modifiedGateways.AddRange(GatewaysForEdit);
                    // The edited gateway is appended, so after an edit it sits at the end of the
                    // list.
                    modifiedGateways.Add(selectedGateway);

                    // The selection is set after SetGateways so that it points at an item in the
                    // new list.
                    ViewModel.SetGateways(modifiedGateways, true);
                    ViewModel.SelectedGateway = selectedGateway;
                    StoresController.RefreshRoaming();
                    // The event receives a list of the gateways as they stand after the update.
                    StoresController.RaiseServiceChangedEvent(ViewModel.Gateways.ToList());

                }
            }
        }
    }
}
