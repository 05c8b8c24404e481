/*
 * Backs a dialog that lists unassigned controllers for the user to tick. InitializeDialog must be
 * called first to build the chooser. After that, GetSelectedItems returns the ticked controllers.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Stores.Controls.UserFarmMapping;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;


namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings
{
    public class SelectControllersDialogViewModel : DialogViewModelBase
    {
        private ControllerChooserControlViewModel controllerChooserViewModel;

        public SelectControllersDialogViewModel()
            : base(IoC.Resolve<IMessageBoxProvider>())
        {
        }

        public ControllerChooserControlViewModel ControllerChooserViewModel
        {
            get { return controllerChooserViewModel; }
            private set
            {
                controllerChooserViewModel = value;
                this.InvokePropertyChanged("ControllerChooserViewModel");
            }
        }

        public void InitializeDialog(IList<FarmViewModel> unassignedControllers, IList<string> aggregatedControllers)
        {
            // Passes the unassigned controllers, a false flag where the aggregation dialog passes
            // true, and the names already aggregated.
            ControllerChooserViewModel = new ControllerChooserControlViewModel(unassignedControllers, false, aggregatedControllers);
        }

        public List<ControllerItem> GetSelectedItems()
        {
            // OfType drops placeholder and title rows, so only checked ControllerItem entries are
            // returned; an empty list means nothing was ticked.
            return ControllerChooserViewModel.Items.OfType<ControllerItem>().Where(ci => ci.IsChecked).ToList();
        }

        protected override void ValidateInternal()
        {
            // Selecting no controllers still counts as valid.
            IsValid = true;
        }

        protected override void SaveChangesInternal()
        {
        }
    }
}
