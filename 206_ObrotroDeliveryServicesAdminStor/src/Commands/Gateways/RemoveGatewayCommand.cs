/*
 * Removes the selected gateway after the user confirms. Execute builds a warning text: when
 * ServicesUsingGateway has entries, it lists their display values and picks single- or multi-store
 * wording, and for 5.x gateways it appends an extra line. On OK it removes the gateway through the
 * roaming business layer resolved from IoC, then drops it from the view model's list and
 * re-applies that list. Finally it refreshes roaming and raises the service-changed event with the
 * remaining gateways.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Windows.Forms;

using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Axe = Obrotro.DeliveryServices.Admin.Stores.Properties;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands.Gateways
{
    public class RemoveGatewayCommand : CommandBase<GatewaysViewModel>
    {
        public RemoveGatewayCommand(GatewaysViewModel viewModel)
            : base(viewModel)
        {
        }

        // Summary:

        //     Returns true if this command can be executed.

        // Parameters:

        //   parameter:

        //     A ICommandParameter instance.
        public override bool CanExecute(object parameter)
        {
            // Enabled only while a gateway is selected, which Execute relies on because it
            // dereferences SelectedGateway without a check.
            return ViewModel.SelectedGateway != null;
        }
        //
        // Summary:
        //     Execute this command.
        //
        // Parameters:
        //   parameter:
        //     A ICommandParameter instance.
        public override void Execute(object parameter)
        {
            ExtendedGatewayDTO selectedGateway = ViewModel.SelectedGateway;

            // A null ServicesUsingGateway and an empty one both count as not in use.
            bool gatewayBeingUsedByServices = selectedGateway.ServicesUsingGateway != null && selectedGateway.ServicesUsingGateway.Count > 0;
            string description;
            if (gatewayBeingUsedByServices)
            {
                StringBuilder listOfServicesUsingGateway = new StringBuilder();

                foreach (KeyValuePair<string, string> source in selectedGateway.ServicesUsingGateway)
                {
                    // Each display value is followed by a comma and a space, and TrimEnd later
                    // strips the trailing separator, so "Store A, Store B, " becomes "Store A,
                    // Store B".
                    listOfServicesUsingGateway.AppendFormat("{0}, ", source.Value);
                }

                string descriptionFormat;
                // A count of exactly 1 picks the singular wording, and any larger count picks the
                // plural.
                if (selectedGateway.ServicesUsingGateway.Count == 1)
                    descriptionFormat = Axe.Resources.RemoveGateway_NGInUse_SingleStore;
                else
                    descriptionFormat = Axe.Resources.RemoveGateway_NGInUse_MultiStore;
                // The chosen wording and the joined service list fill the description template.
                description = string.Format(Axe.Resources.RemoveGateway_NGInUse_DescriptionText, descriptionFormat, listOfServicesUsingGateway.ToString().TrimEnd(' ', ','));
            }
            else
            {
                description = Axe.Resources.RemoveGateway_NGNotInUse_DescriptionText;
            }

            // Gateways of version 5.x get an extra suffix on a new line, whether or not they are
            // in use.
            if (selectedGateway.AccessGatewayVersion == AccessGatewayVersion.Version5x)
            {
                description = string.Format("{0}{1}{2}", description, Environment.NewLine, Axe.Resources.RemoveGateway_NGForV5_SuffixText);
            }

            var messageBoxProvider = IoC.Resolve<IMessageBoxProvider>();
            // The gateway name fills the caption template.
            var caption = String.Format(Axe.Resources.RemoveGateway_ConfirmationTitleText, selectedGateway.Name);
            var messageBoxResult = messageBoxProvider.Show(caption, description, Axe.Resources.RemoveGateway_WindowTitle, CustomMessageBoxButton.OKCancel, CustomMessageBoxIcon.Warning);
            if (messageBoxResult == CustomMessageBoxResult.OK)
            {
                Logger.TraceInfo("RemoveGatewayCommand: Removing {0}", selectedGateway.Name);

                var roamingBL = IoC.Resolve<IRoamingBL>();
                // The back-end removal runs first. The local list changes only if RemoveGateway
                // returns, so an exception leaves the view model as it was.
                roamingBL.RemoveGateway(selectedGateway);

                ViewModel.Gateways.Remove(selectedGateway);
                ViewModel.SetGateways(ViewModel.Gateways, false);

                StoresController.RefreshRoaming();
                // Each gateway is cast with as, so any item that is not an ExtendedGatewayDTO
                // becomes null in the list passed to the event.
                StoresController.RaiseServiceChangedEvent(ViewModel.Gateways.Select(g => g as ExtendedGatewayDTO).ToList());
            }
        }
    }
}
