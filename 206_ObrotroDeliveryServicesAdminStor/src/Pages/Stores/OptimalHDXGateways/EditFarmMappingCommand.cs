/*
 * Opens the farm assignment dialog for the selected delivery controller and applies the result.
 * The dialog lists the page's unassigned farms unticked, followed by the controller's farms
 * ticked. After OK both lists are rebuilt from the tick marks: each ticked farm goes to the
 * controller and each unticked one goes back to the available list. The command then rechecks the
 * direct-access setting and marks the page dirty.
 */
using System.Windows.Forms;

using Obrotro.Console.Common;
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;

using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Stores.Properties;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.OptimalHDXGateways
{
    /// <summary>
    /// This is a custom ICommand class that will:
    /// 1. Show the Assign Obrotro StoreFront Farms dialog
    /// 2. Upon user clicking the Ok button modifying the associated Obrotro StoreFront Farms.
    /// </summary>
    public class EditFarmMappingCommand : CommandBase<OptimalHDXViewModel>
    {

        #region Construction

        public EditFarmMappingCommand(OptimalHDXViewModel viewModel)
            : base(viewModel)
        {
        }

        #endregion // Construction

        #region ICommand Members

        public override bool CanExecute(object parameter)
        {
            // Execute relies on this, because it reads the selected controller without a null
            // check.
            return ViewModel.SelectedDeliveryController != null;
        }

        public override void Execute(object parameter)
        {
            // With no unassigned farms and none on this controller there is nothing to show, so an
            // error message appears instead of the dialog.
            if (ViewModel.AvailableFarmsList.Count + ViewModel.SelectedDeliveryController.Farms.Count == 0)
            {
                var box = new MessageBoxProvider();
                box.Show(Resources.OptimalHDX_AssignFarms_AllFarmsAssignedError);
                return;
            }

            using (var dialogHost = new MMCDialogHost<AssignFarmsDialog, AssignFarmsDialogViewModel>())
            {
                dialogHost.ViewModel.WindowTitle = Resources.OptimalHDX_AssignFarms_TitleText;
                dialogHost.ViewModel.Description = Resources.OptimalHDX_AssignFarms_DescriptionText;

                foreach (var farm in ViewModel.AvailableFarmsList)
                {
                    dialogHost.ViewModel.AssignedFarms.Add(new AssignFarmsItemViewModel(false, farm));
                }

                foreach (var farm in ViewModel.SelectedDeliveryController.Farms)
                {
                    dialogHost.ViewModel.AssignedFarms.Add(new AssignFarmsItemViewModel(true, farm));
                }

                // On Cancel neither list is touched.
                if (dialogHost.ShowDialog() == DialogResult.OK)
                {
                    // Both lists are cleared and rebuilt in the dialog's order: with available [A]
                    // and assigned [B], ticking A and clearing B gives Farms [A] and available
                    // [B].
                    ViewModel.SelectedDeliveryController.Farms.Clear();
                    ViewModel.AvailableFarmsList.Clear();

                    foreach (var item in dialogHost.ViewModel.AssignedFarms)
                    {
                        if (item.Selected)
                        {
                            ViewModel.SelectedDeliveryController.Farms.Add(item.FarmName);
                            ViewModel.AvailableFarmsList.Remove(item.FarmName);
                        }
                        else
                        {
                            ViewModel.AvailableFarmsList.Add(item.FarmName);
                        }
                    }

                    // Runs after the rebuild, so an empty farm list together with no zones
                    // switches direct access off.
                    ViewModel.SelectedDeliveryController.ValidateExternalOnlySetting();
                    ViewModel.SetDirty();
                }
            }
        }

        #endregion // ICommand Members

    }
}
