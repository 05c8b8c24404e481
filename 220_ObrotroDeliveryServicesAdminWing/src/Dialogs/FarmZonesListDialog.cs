/*
 * Backs a dialog that lists a farm's zone names with add, edit and remove commands.
 * InitializeDialog copies the given names into the view model's own list and wraps it in an
 * ObservableWrapper. Items exposes that wrapper to the commands through
 * IAddEditRemoveListViewModel. InitializeDialog must run before ZonesList or Items is read, or
 * they are null.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Utils;
using Obrotro.DeliveryServices.Admin.Wing.Common.Commands;
using System;
using System.Windows.Input;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs
{
    /// <summary>
    /// Interaction logic for FarmZonesListDialog.xaml
    /// </summary>
    public partial class FarmZonesListDialog
    {
        public FarmZonesListDialog()
        {
            InitializeComponent();
            InitializeViewModel();
        }
    }

    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class FarmZonesDialogViewModel : DialogViewModelBase, IAddEditRemoveListViewModel<string>
    {
        public FarmZonesDialogViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            zoneNames = new List<string>();
        }

        /// <summary>
        /// Returns the backing list. ZonesList keeps wrapping the list that was current when
        /// InitializeDialog ran, even if a new one is assigned here.
        /// </summary>
        public List<string> Zones
        {
            get { return zoneNames; }
            set { zoneNames = value; }
        }

        #region Commands
        public ObservableWrapper<string> ZonesList { get; private set; }

        /// <summary>
        /// Each command is created on first access with this view model and reused afterwards.
        /// </summary>
        public ICommand AddZoneNameCommand { get { return addZoneNameCommand ?? (addZoneNameCommand = new AddFarmZoneCommand(this)); } }

        public ICommand RemoveZoneNameCommand { get { return removeZoneNameCommand ?? (removeZoneNameCommand = new RemoveCommand<string>(this)); } }

        public ICommand EditZoneNameCommand { get { return editZoneNameCommand ?? (editZoneNameCommand = new EditFarmZoneCommand(this)); } }


        #endregion

        /// <summary>
        /// Throws ArgumentNullException for a null argument. Names are appended, so a second call
        /// adds them to those already present.
        /// </summary>
        public void InitializeDialog(IList<string> initialZoneNames)
        {
            if(initialZoneNames == null) throw new ArgumentNullException("initialZoneNames");

            zoneNames.AddRange(initialZoneNames);
            ZonesList = new ObservableWrapper<string>(zoneNames);
        }

        protected override void SaveChangesInternal()
        {
            //no specific action for it
        }

        /// <summary>
        /// Currently selected Zone
        /// </summary>
        public string SelectedItem
        {
            get { return selectedItem; }
            set
            {
                // Also announces HasSelectedItem, which is derived from SelectedItem being
                // non-null.
                selectedItem = value;
                InvokePropertyChanged("HasSelectedItem");
                InvokePropertyChanged("SelectedItem");
            }
        }


        public bool HasSelectedItem
        {
            get { return SelectedItem != null; }
        }


        private List<string> zoneNames;
        private ICommand addZoneNameCommand;
        private ICommand editZoneNameCommand;
        private ICommand removeZoneNameCommand;
        private string selectedItem;

        #region IAddEditRemoveListViewModel<string> Members


        /// <summary>
        /// The same object as ZonesList, seen as a Collection&lt;string&gt; by the shared add, edit
        /// and remove commands.
        /// </summary>
        public System.Collections.ObjectModel.Collection<string> Items
        {
            get { return ZonesList; }
        }

        #endregion
    }
}
