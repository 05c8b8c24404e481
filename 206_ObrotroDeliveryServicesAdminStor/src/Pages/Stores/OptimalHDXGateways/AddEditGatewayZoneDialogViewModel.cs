/*
 * Backs the small dialog that adds a new zone name or edits an existing one for the Assign Zones
 * dialog. InitializeViewModel must be called before the dialog is shown: it copies the parent's
 * current zone list and, for editing, prefills the name from the parent's selected zone.
 * ValidateInternal rejects a name that is already in that copied list or already in any delivery
 * controller's zones, comparing case-insensitively. Nothing is saved here; the calling command
 * reads ZoneName after the dialog returns OK.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Obrotro.Console.Common;
using Obrotro.Console.CommonControls;

using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.OptimalHDXGateways
{
    /// <summary>
    /// This is the implementation of the Add/Edit gateway zone dialog's ViewModel
    /// </summary>
    public class AddEditGatewayZoneDialogViewModel : DialogViewModelBase
    {

        #region Class Members

        /// <summary>
        /// Backing field for ZoneName; it is set only through the property so that change
        /// notifications fire.
        /// </summary>
        private string zoneName;
                
        #endregion // Class Members

        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        /// <remarks>Required to be Common.ComponentModel.INotifyPropertyChanged enabled which allows an MMC to check for "Dirty" data</remarks>
        public AddEditGatewayZoneDialogViewModel()
            : base(IoC.Resolve<IMessageBoxProvider>())
        {
            AssignedZones = new ObservableCollection<string>();
        }

        public void InitializeViewModel(AssignZonesDialogViewModel parentViewModel, bool isForEdit = false)
        {
            if (parentViewModel == null)
            {
                throw new ArgumentNullException("parentViewModel");
            }

            ParentViewModel = parentViewModel;
            // Snapshot of the parent's zones, used only for the duplicate check; later changes to
            // the parent list do not show up here.
            AssignedZones.AddRange(ParentViewModel.AssignedZones);
            WindowTitle = isForEdit ? Resources.OptimalHDX_EditZone_TitleText : Resources.OptimalHDX_AddZone_TitleText;
            Description = isForEdit ? Resources.OptimalHDX_EditZone_DescriptionText : Resources.OptimalHDX_AddZone_DescriptionText;

            if (isForEdit)
            {
                // Prefills the field with the zone being edited; when adding, the empty string
                // starts the field blank.
                ZoneName = ParentViewModel.SelectedZone;
            }
            else
            {
                ZoneName = string.Empty;
            }
        }

        #endregion // Construction

        #region Properties 

        public ObservableCollection<string> AssignedZones { get; private set; }

        #endregion // Properties

        #region DialogViewModelBase overrides

        /// <summary>
        /// Left empty because the command that opened the dialog takes the result from ZoneName.
        /// </summary>
        protected override void SaveChangesInternal()
        {
        }

        #endregion // DialogViewModelBase overrides

        #region Public properties 

        public string SelectedZone { get; set; }

        public AssignZonesDialogViewModel ParentViewModel { get; set; }

        #endregion // Public properties

        #region Public properties bound to controls 

        public string ZoneName
        {
            get { return zoneName; }
            set 
            {
                // Skips the notification when the text is unchanged, so bindings are not refreshed
                // for nothing.
                if (value != zoneName)
                {
                    zoneName = value;
                    InvokePropertyChanged("ZoneName");
                }                
            }
        }

        #endregion // Public properties bound to controls

        protected override void ValidateInternal()
        {
            // Resets to valid first, so an earlier failure does not stick once the name changes.
            IsValid = true;
            InvalidReason = string.Empty;
            // The comparison ignores case: with "North" already assigned, typing "north" counts as
            // a duplicate.
            var duplicates = AssignedZones.Where(x => x.Equals(ZoneName, StringComparison.OrdinalIgnoreCase));

            if (duplicates.Any())
            {
                InvalidReason = Resources.AssignZonesDialogViewModel_DuplicateName_ErrorText;
                IsValid = false;

                return;
            }

            // Walks up two levels, through the Assign Zones view model to the page view model, to
            // check every delivery controller's zones; the same error text is reused for this
            // case.
            var assignedToOtherGateways = ParentViewModel.ParentViewModel.DeliveryControllerItems.Any(deliveryController => deliveryController.Zones.Any(x => x.Equals(ZoneName, StringComparison.OrdinalIgnoreCase)));
            if (assignedToOtherGateways)
            {
                IsValid = false;
                InvalidReason = Resources.AssignZonesDialogViewModel_DuplicateName_ErrorText;
            }
        }
    }
}
