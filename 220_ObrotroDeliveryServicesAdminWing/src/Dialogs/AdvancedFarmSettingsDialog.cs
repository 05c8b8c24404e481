/*
 * Describes a farm's advanced settings for display and editing, and provides the dialog view model
 * that fills them. AdvancedFarmSettings takes localized names and descriptions from Resources
 * through attributes. Its Zones list is edited with FarmZonesPropertyGridEditor. InitializeDialog
 * must run before AdvancedSettings is read, because it builds a fresh settings object from a
 * FarmViewModel. Validation always succeeds.
 */
using System.Diagnostics.CodeAnalysis;
using Obrotro.DeliveryServices.Admin.Presentation.Attributes;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Wing.Common.Properties;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using System.Collections.Generic;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs
{
    [LocalizedDisplayName(typeof(Resources), "AdvancedSettings_HeaderName")]
    public class AdvancedFarmSettings
    {
        [LocalizedDisplayName(typeof(Resources), "AdvancedSettings_AllFailedBypassDurationName"),LocalizedDescription(typeof(Resources), "AdvancedSettings_AllFailedBypassDurationDescription")]
        public uint AllFailedByPassDuration { get; set; }

        [LocalizedDisplayName(typeof(Resources), "AdvancedSettings_BypassDurationName"), LocalizedDescription(typeof(Resources), "AdvancedSettings_BypassDurationDescription")]
        public uint ByPassDuration { get; set; }

        [LocalizedDisplayName(typeof(Resources), "AdvancedSettings_MaxFailedServersPerRequestName"), LocalizedDescription(typeof(Resources), "AdvancedSettings_MaxFailedServersPerRequestDescription")]
        public uint MaxFailedServersPerRequest { get; set; }

        [LocalizedDisplayName(typeof(Resources), "AdvancedSettings_TicketTimeToLiveName"), LocalizedDescription(typeof(Resources), "AdvancedSettings_TicketTimeToLiveDescription")]
        public uint TicketTimeToLive { get; set; }

        /// <summary>
        /// The Editor attribute makes a property grid open FarmZonesPropertyGridEditor for this
        /// list instead of its default editor.
        /// </summary>
        [LocalizedDisplayName(typeof(Resources), "AdvancedSettings_ZonesName"), LocalizedDescription(typeof(Resources), "AdvancedSettings_ZonesDescription"), Editor(typeof(FarmZonesPropertyGridEditor), typeof(FarmZonesPropertyGridEditor))]
        public List<string> Zones { get; set; }
    }

    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling"), SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
    public class AdvancedFarmSettingsDialogViewModel : DialogViewModelBase
    {
        public AdvancedFarmSettingsDialogViewModel(IMessageBoxProvider messageBoxProvider) : base(messageBoxProvider)
        { }

        /// <summary>
        /// Copies the farm's int values into unsigned properties. The casts are unchecked by
        /// default, so a value of -1 would appear as 4294967295.
        /// </summary>
        public void InitializeDialog(FarmViewModel farmToEdit)
        {
            // Zones gets a new list copied from the farm's, so adding or removing zones here
            // leaves farmToEdit.Zones unchanged.
            AdvancedSettings = new AdvancedFarmSettings
            {
                ByPassDuration = (uint)farmToEdit.BypassDuration, 
                AllFailedByPassDuration = (uint)farmToEdit.AllFailedBypassDuration,
                MaxFailedServersPerRequest = (uint)farmToEdit.MaxFailedServersPerRequest,
                TicketTimeToLive = (uint)farmToEdit.TicketTimeToLive,
                Zones = new List<string>(farmToEdit.Zones)
            };
        }

        /// <summary>
        /// No setting is checked, so the dialog is reported valid whatever values were entered.
        /// </summary>
        protected override void ValidateInternal()
        {
            IsValid = true;
        }

        protected override void SaveChangesInternal()
        {
            
        }

        public AdvancedFarmSettings AdvancedSettings { get; set; }
    }
}
