/*
 * Backs the dialog that lists and edits the zones of the currently selected delivery controller.
 * InitializeViewModel copies that controller's zones into AssignedZones, so additions, edits and
 * removals made through the three commands change only this copy. SelectedZone tracks the list
 * selection; it decides whether the edit command can run and supplies the prefill for the add/edit
 * dialog. After OK, the opening command copies AssignedZones back to the controller, which is why
 * SaveChangesInternal is empty.
 */
using System;
using System.Collections.ObjectModel;

using Obrotro.Console.Common;

using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.OptimalHDXGateways
{
    /// <summary>
    /// This is the implementation of the Assign Zones dialog's ViewModel
    /// </summary>
    public class AssignZonesDialogViewModel : DialogViewModelBase
    {
        #region Class Members

        private string selectedZone;        
        /// <summary>
        /// Each command instance is created on first access and then reused.
        /// </summary>
        private AddGatewayZoneCommand addGatewayZoneCommand;
        private EditGatewayZoneCommand editGatewayZoneCommand;
        private RemoveGatewayZoneCommand removeGatewayZoneCommand;

        #endregion // Class Members

        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        /// <remarks>Required to be Common.ComponentModel.INotifyPropertyChanged enabled which allows an MMC to check for "Dirty" data</remarks>
        public AssignZonesDialogViewModel()
            : base(IoC.Resolve<IMessageBoxProvider>())
        {
            AssignedZones = new ObservableCollection<string>();
        }

        public void InitializeViewModel(OptimalHDXViewModel parentViewModel)
        {
            // The parent must also have a selected delivery controller; the opening command's
            // CanExecute checks for one.
            if (parentViewModel == null)
            {
                throw new ArgumentNullException("parentViewModel");
            }

            ParentViewModel = parentViewModel;
            WindowTitle = Resources.OptimalHDX_AssignZones_TitleText;
            Description = Resources.OptimalHDX_AssignZones_DescriptionText;

            // Populate Assigned zones
            if (CollectionUtils.IsNullOrEmpty(ParentViewModel.SelectedDeliveryController.Zones))
            {
                // When the controller has no zones, the list stays empty.
                return;
            }

            // Zones are copied one by one so the dialog never edits the controller's collection
            // directly.
            foreach(var zone in ParentViewModel.SelectedDeliveryController.Zones)
            {
                AssignedZones.Add(zone);
            }
        }

        #endregion // Construction

        #region Properties 

        public ObservableCollection<string> AssignedZones { get; private set; }

        public string SelectedZone
        {
            get
            {
                return selectedZone;
            }
            set
            {
                if (selectedZone != value)
                {
                    selectedZone = value;
                    InvokePropertyChanged("SelectedZone");
                }
            }
        }

        #endregion // Properties

        #region Commands

        /// <summary>
        /// The Add/Edit dialog reaches through this to every delivery controller when it checks for
        /// duplicate zone names.
        /// </summary>
        public OptimalHDXViewModel ParentViewModel { get; private set; }

        public AddGatewayZoneCommand AddGatewayZoneCommand
        {
            // Passes this view model so the command can read and change AssignedZones and
            // SelectedZone.
            get { return addGatewayZoneCommand ?? (addGatewayZoneCommand = new AddGatewayZoneCommand(this)); }
        }

        public EditGatewayZoneCommand EditGatewayZoneCommand
        {
            get { return editGatewayZoneCommand ?? (editGatewayZoneCommand = new EditGatewayZoneCommand(this)); }
        }

        public RemoveGatewayZoneCommand RemoveGatewayZoneCommand
        {
            get { return removeGatewayZoneCommand ?? (removeGatewayZoneCommand = new RemoveGatewayZoneCommand(this)); }
        }

        #endregion // Commands

        #region DialogViewModelBase overrides

        protected override void SaveChangesInternal()
        {            
        }

        #endregion // DialogViewModelBase overrides
    }
}
