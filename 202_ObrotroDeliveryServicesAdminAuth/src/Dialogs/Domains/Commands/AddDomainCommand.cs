/*
 * Add command for the domain list. It opens the add/edit domain dialog linked to the domains view
 * model. On OK it appends the new name to both Items and DefaultDomainChoices, selects it, and
 * makes it the default if it is the only entry. Cancel changes nothing.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.Domains.Commands
{
    public class AddDomainCommand : AddCommandBase<string>
    {
        public AddDomainCommand(IAddEditRemoveListViewModel<string> viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            // Logging
            Logger.TraceInfo("AddDomainCommand.Execute");
            using (var addEditDomainDialog = new MMCDialogHost<AddEditDomain, AddEditDomainViewModel>())
            {                
                AddEditDomainViewModel viewModel = addEditDomainDialog.ViewModel;                
                viewModel.WindowTitle = Resources.AddDomainCommand_Execute_Add_Domain;
                // The cast requires the list view model to be a DomainsFormViewModel, and an
                // InvalidCastException is thrown otherwise.
                viewModel.DomainsViewModel = (DomainsFormViewModel)ViewModel;
                if (addEditDomainDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    DomainsFormViewModel domainsViewModel = viewModel.DomainsViewModel;

                    domainsViewModel.Items.Add(viewModel.DomainName);
                    domainsViewModel.SelectedItem = viewModel.DomainName;
                    // Adding to both lists keeps them in the same order, which the edit and remove
                    // commands rely on when they use one index for both.
                    domainsViewModel.DefaultDomainChoices.Add(viewModel.DomainName);
                    // For example, adding "a" to an empty list gives Count 1, so "a" becomes the
                    // default; later additions leave the default alone.
                    if (domainsViewModel.Items.Count == 1)
                    {
                       domainsViewModel.DefaultDomain = viewModel.DomainName;
                    }
                }
            }
        }
    }
}
