/*
 * Removes the selected certificate entry and moves the selection to the first remaining entry, or
 * to null when the list becomes empty.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Models;
using Obrotro.DeliveryServices.Admin.Presentation.Commands;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Actions
{
    public class RemoveCertCommand : CommandBase<SamlInfoViewModel>
    {
        public RemoveCertCommand(SamlInfoViewModel viewModel) : base(viewModel)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return ViewModel.Certs.Count > 0 && ViewModel.SelectedCert != null;
        }

        public override void Execute(object parameter)
        {
            ViewModel.Certs.Remove(ViewModel.SelectedCert);

            // For example, removing B from [A, B, C] leaves [A, C] with A selected.
            ViewModel.SelectedCert = ViewModel.Certs.Count > 0 ? ViewModel.Certs[0] : null;
        }
    }
}
