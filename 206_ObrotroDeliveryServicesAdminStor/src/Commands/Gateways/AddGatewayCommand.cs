namespace Obrotro.DeliveryServices.Admin.Stores.Commands.Gateways
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Forms;
    using Presentation.Commands;
    using Presentation.Dialogs;
    using Presentation.WizardDialog;
    using CreateGateway;
    using CreateGateway.ViewModels;
    using RoamingModel.DTO;
    using Utils.Logging;
    using Model;
    using Resources = Properties.Resources;

    /// <summary>
    /// The add gateway command.
    /// </summary>
    public class AddGatewayCommand : CommandBase<GatewaysViewModel>
    {
        public AddGatewayCommand(GatewaysViewModel viewModel)
            : base(viewModel) { }

        /// <summary>
        /// Determine whether the command can be run.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        /// <returns>true if the command can be run, false otherwise.</returns>
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        public override void Execute(object parameter)
        {
            using (var createGatewayController = new CreateGatewayWizardController())
            {
                DialogResult createResult = createGatewayController.ShowWizard("Gateways", null, Resources.AddGateway_WizardCaption);
                // Both the wizard view model and its Creating state must exist; otherwise a
                // cancelled or incomplete wizard would change nothing.
                if (createResult == DialogResult.OK && createGatewayController.ViewModel != null && createGatewayController.ViewModel.Creating != null)
                {
                    // Use viewmodel data to create a new object.
                    ViewModel.NewlyCreatedGatewayName = (createGatewayController.CreateGatewayViewModel.Gateway != null) ? createGatewayController.CreateGatewayViewModel.Gateway.Name : String.Empty;
                    Logger.TraceInfo("GatewaysNode.ShowCreateGatewayWizard: Newly created gateway name: '{0}'", ViewModel.NewlyCreatedGatewayName);

                    // A fresh list is built and handed to SetGateways rather than mutating
                    // ViewModel.Gateways in place.
                    var modifiedGateways = new List<ExtendedGatewayDTO>();
                    modifiedGateways.AddRange(ViewModel.Gateways);

                    // The cast assumes Creating is always a CreatingGatewayViewModel; any other
                    // type throws here.
                    ExtendedGatewayDTO newGateway = ((CreatingGatewayViewModel)createGatewayController.CreateGatewayViewModel.Creating).Gateway;
                    // A null gateway still triggers the refresh below, just with the unchanged
                    // set.
                    if (newGateway != null)
                    {
                        modifiedGateways.Add(newGateway);
                    }
                    // We want to refresh
                    ViewModel.SetGateways(modifiedGateways, true);
                }
            }
        }
    }
}
