/*
 * Remove command for the domain list. It deletes the selected domain from Items and
 * DefaultDomainChoices at one shared index. If the removed entry was the default, the default
 * moves to the first remaining choice, or to null when none are left.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.Domains.Commands
{
    public class RemoveDomainCommand : RemoveCommand<string>
    {
        public RemoveDomainCommand(IAddEditRemoveListViewModel<string> viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            // Logging
            Logger.TraceInfo("RemoveDomainCommand.Execute");
            var domainsVM = (DomainsFormViewModel)ViewModel;
            bool primaryIsDefault = (domainsVM.SelectedItem == domainsVM.DefaultDomain);
            // One index serves both lists because the add and edit commands keep them in the same
            // order.
            int removeIndex = domainsVM.Items.IndexOf(ViewModel.SelectedItem);
            domainsVM.Items.RemoveAt(removeIndex);
            domainsVM.DefaultDomainChoices.RemoveAt(removeIndex);
            if (primaryIsDefault)
            {
                // For example, with [a, b, c] and default a, removing a makes b the default;
                // removing the last entry sets the default to null.
                domainsVM.DefaultDomain = domainsVM.DefaultDomainChoices.Count > 0 ? domainsVM.DefaultDomainChoices[0] : null;
            }
        }
    }
}
