namespace Obrotro.DeliveryServices.Admin.Stores.Commands.Gateways
{
    using System;
    using Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels;

    /// <summary>
    /// The move silent authentication url down command.
    /// </summary>
    public class MoveSilentAuthenticationUrlDownCommand : SilentAuthenticationCommandBase
    {
        public MoveSilentAuthenticationUrlDownCommand(SilentAuthenticationViewModel viewModel)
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

            // Can't move the bottom one down.
            int index = SelectedSilentAuthenticationUrlIndex();
            // For example, with 3 URLs only indexes 0 and 1 can move down.
            return index < ViewModel.SilentAuthenticationUrls.Count - 1;
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        public override void Execute(object parameter)
        {
            string moveUrl = ViewModel.SelectedSilentAuthenticationUrl;
            int oldIndex = SelectedSilentAuthenticationUrlIndex();
            int newIndex = oldIndex + 1;

            // After the removal, oldIndex + 1 is still within bounds because CanExecute excluded
            // the last item.
            ViewModel.SilentAuthenticationUrls.RemoveAt(oldIndex);
            ViewModel.SilentAuthenticationUrls.Insert(newIndex, moveUrl);
            // Reselecting the moved URL keeps it highlighted so it can be moved again in a row.
            ViewModel.SelectedSilentAuthenticationUrl = moveUrl;
        }
    }
}
