using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Presentation.PropertyPage;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.Controls.UserFarmMapping;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings.Wizard;
using Obrotro.DeliveryServices.Admin.Stores.Model.UserFarmMapping;
using Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.UserFarmMapping;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Obrotro.DeliveryServices.Admin.Stores.Commands.DeliveryControllers
{
    /// <summary>
    /// Edits the selected user mapping on a copy through two property pages and writes the copy
    /// back only when the dialog commits.
    /// </summary>
    public class EditUserMappingCommand : EditCommandBase<UserFarmMappingViewModel>
    {
        public EditUserMappingCommand(UserMappingsControlViewModel viewModel)
            : base(viewModel)
        {
            ControlViewModel = viewModel;
        }

        private UserMappingsControlViewModel ControlViewModel { get; set; }
        private UserMappingPageViewModel UserMappingPageViewModel { get; set; }
        private UserFarmMappingViewModel Mapping { get; set; }
        public override void Execute(object parameter)
        {
            using (var dialogHost = new PropertyDialogController())
            {
                dialogHost.CommitChangesCallbackAction = SaveChanges;
                // The user page is told whether any mapping already covers everyone, including the
                // one being edited.
                bool everyoneFound = ControlViewModel.UserFarmMappingViewModels.Any(m => m.IsEveryoneMapping);
                // The pages work on a copy, so a cancelled dialog leaves the listed item
                // unchanged.
                Mapping = ControlViewModel.SelectedItem.GetEditableCopy();
                UserMappingPageViewModel = new UserMappingPageViewModel(Mapping, everyoneFound, ControlViewModel.MessageBoxProvider);
                var controllersPageViewModel = new AssignControllersPageViewModel(Mapping, ControlViewModel.Controllers, ControlViewModel.AggregatedControllers, ControlViewModel.AggregationGroupName, ControlViewModel.LoadBalanceAggregatedControllers, ControlViewModel.AggregatedControllersAreIdentical);

                var pages = new List<Presentation.WizardDialog.WizardPageBase>{
                    new UserMappingPage(UserMappingPageViewModel),
                    new AssignControllersPage(controllersPageViewModel)
                };

                dialogHost.Pages.AddRange(pages);
                dialogHost.ShowPropertyPage(null, Resources.UserFarmMappingPropertyPages_Title);
            }
        }

        private void SaveChanges(IEnumerable<WizardPageViewModelBase> changedViewModels)
        {
            // A second copy is committed, so further edits to Mapping through the still-open pages
            // do not reach the list item.
            UserFarmMappingViewModel toBeCommitted = Mapping.GetEditableCopy();
            // An everyone mapping keeps a single fixed member and drops any groups picked earlier.
            if (UserMappingPageViewModel.UsersControlViewModel.IsForEveryone)
            {
                toBeCommitted.GroupMembers.Clear();
                toBeCommitted.GroupMembers.Add("Everyone", "everyone");
            }
            
            // The index is taken before the selection is cleared, since clearing it would make
            // IndexOf look up null.
            int index = base.ViewModel.Items.IndexOf(base.ViewModel.SelectedItem);

            /* 
             * Force UI to rebind item by reset the selected item. 
             * ViewModel.Items in this case is a Binding.List from the UI framework. here we can not simply bind directly to item property.
             * From the observation, updating a single item does not reflect the chanes in the property. 
             * Here use a workaround by updating the whole binding.List so that UI can reflect the change.
             */
            base.ViewModel.SelectedItem = null;
            // Replacing the element at its index keeps the mapping's position in the list.
            base.ViewModel.Items[index] = toBeCommitted;
            base.ViewModel.SelectedItem = toBeCommitted;

            //Dirty flag must be set after committing the change
            //Otherwise, the changes are discarded because the dialog has determined no change saved
            foreach (var viewModel in changedViewModels)
            {
                // Pages still marked dirty after this callback would make the dialog treat the
                // commit as not saved.
                viewModel.IsDirty = false;
            }
        }
    }
}
