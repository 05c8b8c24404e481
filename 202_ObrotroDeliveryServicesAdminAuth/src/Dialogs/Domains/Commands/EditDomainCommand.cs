/*
 * Edit command for the domain list. It opens the add/edit dialog pre-filled with the selected
 * domain. On OK it replaces that entry at the same index in both Items and DefaultDomainChoices,
 * selects the new name, and moves the default to the new name if the edited entry was the default.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.Domains.Commands
{
    public class EditDomainCommand : EditCommandBase<string>
    {
        public EditDomainCommand(IAddEditRemoveListViewModel<string> viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            // Logging
            Logger.TraceInfo("EditDomainCommand.Execute");
            using (var addEditDomainDialog = new MMCDialogHost<AddEditDomain, AddEditDomainViewModel>())
            {                
                AddEditDomainViewModel viewModel = addEditDomainDialog.ViewModel;
                viewModel.WindowTitle = Resources.EditDomainCommand_Execute_Edit_Domain;
                viewModel.InitialValue = ViewModel.SelectedItem;
                viewModel.DomainsViewModel = (DomainsFormViewModel)ViewModel;
                if (addEditDomainDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    DomainsFormViewModel domainsViewModel = viewModel.DomainsViewModel;

                    // Compared before anything is replaced, while SelectedItem still holds the old
                    // name.
                    bool primaryIsDefault = (domainsViewModel.SelectedItem == domainsViewModel.DefaultDomain);
                    // IndexOf returns the first match, so with duplicate names the first copy is
                    // the one replaced.
                    int editIndex = domainsViewModel.Items.IndexOf(domainsViewModel.SelectedItem);
                    domainsViewModel.Items[editIndex] = viewModel.DomainName;
                    domainsViewModel.DefaultDomainChoices[editIndex] = viewModel.DomainName;
                    // The old name is no longer in the list, so the selection is pointed at the
                    // new string.
                    domainsViewModel.SelectedItem = domainsViewModel.Items[editIndex];
                    // For example, with default "a", renaming "a" to "b" makes "b" the default;
                    // renaming a different entry leaves the default as it is.
                    if (primaryIsDefault)
                    {
                       domainsViewModel.DefaultDomain = viewModel.DomainName;
                    }
                }
            }
        }
    }
}
