/*
 * Backs the dialog that lists farms with a check box each, so the user can tick farms one by one
 * or all at once through GlobalToggle. The opening command fills AssignedFarms and reads each
 * item's Selected state after OK, so SaveChangesInternal does nothing.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

using Obrotro.Console.Common;
using Obrotro.Console.CommonControls;

using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.OptimalHDXGateways
{
    /// <summary>
    /// This is the implementation of the Assign Obrotro StoreFront Farms dialog's ViewModel
    /// </summary>
    public class AssignFarmsDialogViewModel : DialogViewModelBase
    {

        #region Construction

        public AssignFarmsDialogViewModel()
            : base(IoC.Resolve<IMessageBoxProvider>())
        {
            AssignedFarms = new ObservableCollection<AssignFarmsItemViewModel>();
            // Keeps the select-all box in step as items are added or removed.
            AssignedFarms.CollectionChanged += OnCollectionChanged;
        }

        public ObservableCollection<AssignFarmsItemViewModel> AssignedFarms { get; private set; }

        #endregion // Construction

        protected override void SaveChangesInternal()
        {
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Writes the field directly and raises no change notification; on an empty list All
            // returns true. This runs only when the collection changes, not when an item's
            // Selected flag changes.
            globalToggle = AssignedFarms.All(assignFarm => assignFarm.Selected);
        }

        #region Properties bound to controls 

        private bool globalToggle = false;
        public bool GlobalToggle
        {
            get
            {
                return globalToggle; 
            }

            set
            {
                globalToggle = value;
                // Pushes the new value to every item, so all items are ticked or all are cleared.
                AssignedFarms.ForEach(x => x.Selected = globalToggle);
            }
        }

        #endregion

    }
}
