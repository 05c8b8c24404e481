/*
 * Lets the user choose which delivery controllers are aggregated and how. Execute opens a modal
 * dialog seeded with a list of the controllers and the current aggregation, load-balance and
 * identical-farms settings. On OK it writes the dialog's aggregated controller names and its two
 * flags back through UpdateControllerAggregation. On cancel the view model is left unchanged.
 */
using System.Linq;

using System.Windows.Forms;

using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings;
using Axe = Obrotro.DeliveryServices.Admin.Stores.Properties;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands.DeliveryControllers
{
    public class AggregateResourcesCommand : CommandBase<UserFarmMappingsDialogViewModel>
    {
        public AggregateResourcesCommand(UserFarmMappingsDialogViewModel viewModel)
            : base(viewModel)
        {
        }

        /// <summary>
        /// Always available, because nothing here depends on a selection or on state.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            using (var dlgAggregateResources = new MMCDialogHost<AggregateResourcesDialog, AggregateResourcesDialogViewModel>())
            {
                dlgAggregateResources.ViewModel.WindowTitle = Axe.Resources.AggregateResourcesDialog_Title;
                dlgAggregateResources.ViewModel.Description = Axe.Resources.AggregateResourcesDialog_Description;

                // ToList gives the dialog a new list object, so the view model's Controllers
                // collection is not the list it receives, although the controller items themselves
                // are shared.
                dlgAggregateResources.ViewModel.InitializeDialog(
                    ViewModel.Controllers.ToList(),
                    ViewModel.AggregatedControllers,
                    ViewModel.LoadBalanceAggregatedControllers,
                    ViewModel.AggregatedControllersAreIdentical
                    );

                if (dlgAggregateResources.ShowDialog() == DialogResult.OK)
                {
                    var aggregatedControllerNames = dlgAggregateResources.ViewModel.GetAggregatedControllerNames();
                    // The names, the load-balance flag and the identical-farms flag are applied
                    // together in one call.
                    ViewModel.UpdateControllerAggregation(
                        aggregatedControllerNames,
                        dlgAggregateResources.ViewModel.LoadBalance,
                        dlgAggregateResources.ViewModel.FarmsAreIdentical
                        );
                }
            }
        }
    }
}
