/*
 * Adds a user-to-farm mapping through a wizard instead of the generic add flow of its base.
 * Execute gathers the controller and aggregation settings from the control view model, along with
 * whether an Everyone mapping already exists, and runs the wizard. On OK it takes the created
 * mapping, gives it a unique UFM_n name, appends it and selects it. GetNextName picks that name
 * starting from the list's count and steps upward past any name already taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;

using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Stores.Controls.UserFarmMapping;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings.Wizard;
using Obrotro.DeliveryServices.Admin.Stores.Model.UserFarmMapping;
using Axe = Obrotro.DeliveryServices.Admin.Stores.Properties;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands.DeliveryControllers
{
    public class AddUserMappingCommand : AddCommandBase<UserFarmMappingViewModel>
    {
        /// <summary>
        /// Name pattern for new mappings; GetNextName fills {0} with a number.
        /// </summary>
        private const string UfmNameFormat = "UFM_{0}";

        // Disable warning: Because instead of calling the base class's Execute() method it passes control to the UFM Wizard.
        #pragma warning disable 108
        public AddUserMappingCommand(UserMappingsControlViewModel viewModel)
            : base(viewModel)
        {
            // Kept as the more specific type so that Execute can reach the mapping list and the
            // controller settings.
            ControlViewModel = viewModel;
        }
        #pragma warning restore 108

        private UserMappingsControlViewModel ControlViewModel { get; set; }

        public override void Execute(Object ignored)
        {
            // Computed before the wizard opens and passed to its controller as an argument.
            var isEveryoneMappingAlreadyPresent = ControlViewModel.UserFarmMappingViewModels.Any(m => m.IsEveryoneMapping);

            using (var userFarmMappingWizardController = new UserFarmMappingWizardController(
                ControlViewModel.Controllers,
                ControlViewModel.AggregatedControllers,
                ControlViewModel.AggregationGroupName,
                ControlViewModel.LoadBalanceAggregatedControllers,
                ControlViewModel.AggregatedControllersAreIdentical,
                isEveryoneMappingAlreadyPresent,
                ControlViewModel.MessageBoxProvider))
            {
                var wizardResult = userFarmMappingWizardController.ShowWizard("Stores", null, Axe.Resources.UserFarmMappingWizard_Title);
                if (wizardResult == DialogResult.OK)
                {
                    // The wizard's created object is cast to the mapping view model type. The name
                    // is assigned after the cast, so any name the object already carries is
                    // replaced.
                    var userFarmMapping = (UserFarmMappingViewModel)userFarmMappingWizardController.UserFarmMappingWizardViewModel.Creating.CreatedObject;
                    userFarmMapping.Name = GetNextName(ControlViewModel.UserFarmMappingViewModels);
                    ControlViewModel.UserFarmMappingViewModels.Add(userFarmMapping);
                    ControlViewModel.SelectedItem = userFarmMapping;
                }
            }
        }

        private string GetNextName(ICollection<UserFarmMappingViewModel> list)
        {
            // Starts at the count. With UFM_0 and UFM_1 in the list, a count of 2 gives UFM_2. If
            // the list holds UFM_0 and UFM_2, UFM_2 is taken, so the loop moves on to UFM_3. The
            // comparison ignores case, so ufm_2 also counts as taken.
            var nameIndex = list.Count;
            var newName = string.Format(UfmNameFormat, nameIndex);

            //in case list contains items not named UFM_X
            while (list.Any(ufm => ufm.Name.Equals(newName, StringComparison.OrdinalIgnoreCase)))
            {
                newName = string.Format(UfmNameFormat, ++nameIndex);
            }

            return newName;
        }
    }
}
