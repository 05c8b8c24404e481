namespace Obrotro.DeliveryServices.Admin.Stores.Commands.Gateways
{
    using System;
    using Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels;

    /// <summary>
    /// The move silent authentication url up command.
    /// </summary>
    public class MoveSilentAuthenticationUrlUpCommand : SilentAuthenticationCommandBase
    {
        public MoveSilentAuthenticationUrlUpCommand(SilentAuthenticationViewModel viewModel)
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
            if (String.IsNullOrEmpty(ViewModel.SelectedSilentAuthenticationUrl))
            {
                return false;
            }

            // Can't move the top one up.
            int index = SelectedSilentAuthenticationUrlIndex();
            // Index 0 cannot move; -1, a selection not found in the list, is rejected as well.
            return index > 0;
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        public override void Execute(object parameter)
        {
            string moveUrl = ViewModel.SelectedSilentAuthenticationUrl;
            int oldIndex = SelectedSilentAuthenticationUrlIndex();
            int newIndex = oldIndex - 1;

            // Removal does not shift anything above, so oldIndex - 1 is the correct slot.
            ViewModel.SilentAuthenticationUrls.RemoveAt(oldIndex);
            ViewModel.SilentAuthenticationUrls.Insert(newIndex, moveUrl);
            // Reselecting the moved URL keeps it highlighted so it can be moved again in a row.
            ViewModel.SelectedSilentAuthenticationUrl = moveUrl;
        }
    }
}
