/*
 * Assigns delivery controllers to the control's list. CanExecute is true only while some
 * controller in AllControllers is not yet assigned. Execute offers those unassigned controllers in
 * a modal selection dialog, together with the aggregated controllers. On OK with at least one
 * selection, it passes the chosen names to AddControllers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;

using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Stores.Controls.UserFarmMapping;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings;
using Axe = Obrotro.DeliveryServices.Admin.Stores.Properties;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands.DeliveryControllers
{
    public class AssignControllerCommand : AddCommandBase<AssignedControllerViewModel>
    {
        // Disable warning: Because instead of calling the base class's Execute() method it passes control to a dialog.
        #pragma warning disable 108
        public AssignControllerCommand(AssignControllersControlViewModel viewModel)
            : base(viewModel)
        {
            ControlViewModel = viewModel;
        }
        #pragma warning restore 108

        private AssignControllersControlViewModel ControlViewModel { get; set; }

        public override bool CanExecute(object parameter)
        {
            // Except compares controllers with their default equality and also drops duplicates.
            // For example, if AllControllers is A, B, C and A is assigned, B and C remain, so the
            // command is enabled.
            var notSelectedControllers = ControlViewModel.AllControllers
                .Except(ControlViewModel.AssignedControllers.Select(ac => ac.Controller));

            var canExecute = notSelectedControllers.Any();

            return canExecute;
        }

        public override void Execute(Object ignored)
        {
            using (var dlgSelectControllers = new MMCDialogHost<SelectControllersDialog, SelectControllersDialogViewModel>())
            {
                dlgSelectControllers.ViewModel.WindowTitle = Axe.Resources.SelectControllersDialog_Title;
                dlgSelectControllers.ViewModel.Description = Axe.Resources.SelectControllersDialog_Description;

                // Same difference as in CanExecute, copied into a List. Despite the variable name,
                // these are the controllers still available to pick.
                var excludeControllers = new List<FarmViewModel>(ControlViewModel.AllControllers
                    .Except(ControlViewModel.AssignedControllers.Select(ac => ac.Controller)));

                dlgSelectControllers.ViewModel.InitializeDialog(excludeControllers, ControlViewModel.AggregatedControllers);

                if (dlgSelectControllers.ShowDialog() == DialogResult.OK)
                {
                    var assignedControllerItems = dlgSelectControllers.ViewModel.GetSelectedItems();
                    // An OK with nothing selected makes no change.
                    if (assignedControllerItems.Count > 0)
                    {
                        // Only the controller names are passed on, not the view model objects.
                        ControlViewModel.AddControllers(assignedControllerItems.Select(c => c.Name));
                    }
                }
            }
        }
    }
}
