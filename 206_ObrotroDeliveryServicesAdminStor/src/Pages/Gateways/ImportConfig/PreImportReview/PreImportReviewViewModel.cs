/*
 * Page view model for the pre-import review step of a gateway import. On each show it takes the
 * document from the STA resolver view model. It reruns a test import through IRoamingBL only when
 * that document has changed, then rebuilds its flags from the runtime type of the validation
 * result. A single-replacement or multiple-match result turns on the conflict preview and fills
 * GatewayWrappers with a placeholder, one entry per conflicting gateway, and a create-new entry;
 * any other result marks the page complete. Changes to SelectedWrapper drive HasAllData and the
 * removal of the placeholder. While the preview shows, UpdateIsValidFlags needs either a listed
 * conflicting gateway or create-new.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;


using Obrotro.Console.Common;
using Obrotro.DeliveryServices.Admin.Utils;

using Obrotro.DeliveryServices.Admin.RoamingModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;

using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration;

using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig.PreImportReview.Commands;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig.PreImportReview
{
    public class PreImportReviewViewModel : WizardPageViewModelBase
    {
        #region Fields
        private NetScalerConfigurationDocument importDocument;
        private GatewayReviewControlViewModel reviewControlVM;
        /// <summary>
        /// The source of the document under review. OnShow reads it, so it must not be null. The
        /// default constructor creates one, and the third constructor replaces it.
        /// </summary>
        private STAResolverViewModel staResolverVM;
        private PreviewCommand previewCommand;
        private bool displayConflictPreview;
        private ObservableCollection<StatusMessage> statusItems;
        private DocumentValidation validationResult;
        private List<RoamingGateway> importTargets;
        #endregion

        /// <summary>
        /// Every other constructor chains here, so the review control, the resolver and the status
        /// list are set before any of them runs.
        /// </summary>
        public PreImportReviewViewModel()
        {
            CreateText = Properties.Resources.GatewayImportConfig_PreImportReview_Create_Button_Text;
            ReviewControlVm = new GatewayReviewControlViewModel();
            staResolverVM = new STAResolverViewModel();
            StatusItems = new ObservableCollection<StatusMessage>();

            ResetFlags();
        }

        /// <summary>
        /// OnShow overwrites this document whenever staResolverVM.ImportedDocument is a different
        /// object.
        /// </summary>
        public PreImportReviewViewModel(NetScalerConfigurationDocument document) : this()
        {
            ImportDocument = document;
        }

        public PreImportReviewViewModel(STAResolverViewModel previousViewModel) : this()
        {
            staResolverVM = previousViewModel;
        }

        

        #region Methods

        /// <summary>
        /// An existing StatusItems collection is cleared rather than replaced, so views bound to it
        /// keep the same instance.
        /// </summary>
        private void ResetFlags()
        {
            DisplayConflictPreview = false;
            HasAllData = false;
            if (StatusItems != null)
            {
                StatusItems.Clear();
            }
            else
            {
                StatusItems = new ObservableCollection<StatusMessage>();
            }
        }

        private void UpdateFlags()
        {
            // Resetting first keeps messages and flags from an earlier validation from carrying
            // over to a new one.
            ResetFlags();
            // The match is on the exact runtime type name, so a derived type with any other name
            // takes the default branch.
            switch (this.ValidationResult.GetType().Name)
            {
                case "DocumentValidationReplacement":
                    UpdateForSingleConflict();
                    break;
                case "DocumentValidationMultipleMatches":
                    UpdateForMultipleConflicts();
                    break;
                // With no conflict there is nothing to choose, so the page counts as complete at
                // once.
                default:
                    DisplayConflictPreview = false;
                    HasAllData = true;
                    break;
            }
        }

        private void CommonConflictTasks(string statusText, List<RoamingGateway> gateways)
        {
            // A null or empty list returns early and leaves the state ResetFlags set: no preview,
            // no messages and HasAllData false.
            if (gateways == null || gateways.Count == 0)
            {
                return;
            }

            DisplayConflictPreview = true;
            StatusMessage displayText = new StatusMessage{
                Text = statusText,
                StatusType = StatusType.Information
            };
            AddStatusIfNotAlreadyPresent(displayText);

            ImportTargets = new List<RoamingGateway>();
            ImportTargets.AddRange(gateways);

            // Both wrap null, and the flag marks the create-new entry. The list ends up as
            // placeholder, targets, create-new; two conflicting gateways give four entries.
            var placeHolderWrapper = new GatewayComboBoxWrapper(null, false);
            var createNewWrapper = new GatewayComboBoxWrapper(null, true);
            GatewayWrappers = new ObservableCollection<GatewayComboBoxWrapper>{placeHolderWrapper};            

            GatewayWrappers.AddRange(
                    ImportTargets.Select(
                       gateway => new GatewayComboBoxWrapper(gateway, false)
                    )
                );
            GatewayWrappers.Add(createNewWrapper);
            // This assignment goes through the SelectedWrapper setter, so HasAllData is worked out
            // again for the placeholder.
            SelectedWrapper = placeHolderWrapper;
        }

        private void UpdateForMultipleConflicts()
        {
            var validationReplacement = this.ValidationResult as DocumentValidationMultipleMatches;
            var gateways = new List<RoamingGateway>();
            // If the cast fails, the list stays empty and CommonConflictTasks returns without
            // changing anything.
            if (validationReplacement != null)
            {
                gateways.AddRange(validationReplacement.ImportTargets);
            }

            CommonConflictTasks(Properties.Resources.GatewayImportPreview_Multiple_Conflicting_Gateway_Message, gateways);
        }

        private void UpdateForSingleConflict()
        {
            var validationReplacement = this.ValidationResult as DocumentValidationReplacement;
            var gateways = new List<RoamingGateway>();
            if (validationReplacement != null)
            {
                gateways.Add(validationReplacement.ImportTarget);
            }
            CommonConflictTasks(Properties.Resources.GatewayImportPreview_Single_Conflicting_Gateway_Message, gateways);
        }

        public override void UpdateIsValidFlags()
        {
            // Without a conflict preview the page is always valid. With one, the selection must
            // wrap a gateway in the current ImportTargets or be the create-new entry.
            // InvalidReason is set every time, whatever IsValid turns out to be.
            IsValid = true;
            if (DisplayConflictPreview)
            {
                IsValid = (SelectedGatewayToOverwrite != null && ImportTargets.Contains(SelectedGatewayToOverwrite)) || IsCreateNewGateway;
            }
            InvalidReason = Properties.Resources.GatewayImport_Generic_Error_Message;
        }

        /// <summary>
        /// Two messages count as duplicates when both StatusType and Text are equal. statusItems
        /// and StatusItems refer to the same collection.
        /// </summary>
        private void AddStatusIfNotAlreadyPresent(StatusMessage status)
        {
            if (StatusItems.Count == 0)
            {
                StatusItems.Add(status);
                return;
            }

            if (!statusItems.Any(statusMessage => statusMessage.StatusType.Equals(status.StatusType) && statusMessage.Text.Equals(status.Text)))
            {
                StatusItems.Add(status);
            }
        }

        public override void OnShow()
        {
            // The comparison is by reference. Coming back to the page with the same document
            // object keeps the previous ValidationResult and does not run the import test again.
            if (ImportDocument != staResolverVM.ImportedDocument)
            {
                ImportDocument = staResolverVM.ImportedDocument;
                // UpdateFlags below reads the ValidationResult that TestImport sets, so it depends
                // on this work having finished.
                DispatchWorkThenWait(TestImport, true);
            }

            UpdateFlags();
            // The review control is rebuilt on every show so that it reflects the current
            // document.
            ReviewControlVm = new GatewayReviewControlViewModel(ImportDocument);
        }
        
        private void TestImport()
        {
            var roamingBl = IoC.Resolve<IRoamingBL>();

            // IgnoreStaErrors is always true here, and both trailing arguments are passed as null.
            ValidationResult = roamingBl.TestImportNetScalerConfiguration(ImportDocument, IgnoreStaErrors, null,  null);
        }

        private void UpdateUIOnSelectionChange(GatewayComboBoxWrapper wrapper)
        {
            var gateway = wrapper.WrappedObject;
            var importTargetChange = wrapper.WrapperContains;
            // NewItem is always complete. An object entry counts only if its gateway is one of
            // ImportTargets. Any other state, such as the placeholder, is incomplete.
            switch (importTargetChange)
            {
                case WrapperContains.NewItem:
                    HasAllData = true;
                    break;
                case WrapperContains.Object:
                    HasAllData = gateway != null && ImportTargets.Contains(gateway);
                    break;
                default:
                    HasAllData = false;
                    break;

            }

            // Once a real choice is made, the leading placeholder is taken out of the list so it
            // cannot be picked again. Only the first entry is checked and removed.
            if (HasAllData && !importTargetChange.Equals(WrapperContains.Placeholder) && GatewayWrappers.Contains(wrapper))
            {
                var dummyItem = GatewayWrappers.First();
                if (dummyItem.WrapperContains == WrapperContains.Placeholder)
                {
                    GatewayWrappers.Remove(GatewayWrappers.First());
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The display name for the page
        /// </summary>
        public override string DisplayName
        {
            get { return Properties.Resources.GatewayImportConfig_PreImportReview_Page_WindowTitle; }
        }

        public override string TitleText
        {
            get { return Properties.Resources.GatewayImportConfig_PreImportReview_Page_WindowTitle; }
        }

        public override string DescriptionText
        {
            get { return Properties.Resources.GatewayImportConfig_PreImportReview_Page_Description; }
        }

        public NetScalerConfigurationDocument ImportDocument
        {
            get
            {
                return importDocument;
            }

            set
            {
                if (importDocument != value)
                {
                    importDocument = value;
                    OnPropertyChanged("ImportDocument");
                }
            }
        }

        public GatewayReviewControlViewModel ReviewControlVm
        {
            get
            {               
                return reviewControlVM;
            }

            set
            {
                if (reviewControlVM != value)
                {
                    reviewControlVM = value;
                    OnPropertyChanged("ReviewControlVm");
                }
            }
        }

        public GatewayReviewControlViewModel PreviewControlVm
        {
            // A new view model is built from the current selection on every read. For the
            // placeholder, create-new or no selection, it gets a null gateway.
            get { return new GatewayReviewControlViewModel(SelectedGatewayToOverwrite); }
        }

        public bool IgnoreStaErrors{ get { return true; } }

        public bool DisplayConflictPreview
        {
            get
            {
                return displayConflictPreview;
            }

            set
            {
                // Raises a change notice even when the value stays the same.
                displayConflictPreview = value;
                OnPropertyChanged("DisplayConflictPreview");
            }
        }

        public DocumentValidation ValidationResult
        {
            get { return validationResult; }
            set
            {
                if (value != validationResult)
                {
                    validationResult = value;
                    OnPropertyChanged("ValidationResult");
                }
            }
        }

        public ObservableCollection<StatusMessage> StatusItems
        {
            get { return statusItems; }
            // Raises a change notice on every assignment, even when the same collection is
            // assigned again.
            set { statusItems = value; OnPropertyChanged("StatusItems"); }
        }

        public List<RoamingGateway> ImportTargets
        {
            get { return importTargets; }
            set
            {
                if (importTargets != value)
                {
                    importTargets = value;
                    OnPropertyChanged("ImportTargets");
                }
            }
        }

        public RoamingGateway SelectedGatewayToOverwrite
        {
            get
            {
                // Returns null for no selection and for wrappers that hold nothing, such as the
                // placeholder and create-new entries.
                if (SelectedWrapper == null)
                {
                    return null;
                }
                return SelectedWrapper.WrappedObject;
            }
        }

        public PreviewCommand PreviewCommand
        {
            get
            {
                // Created lazily, so every binding shares one command instance.
                return previewCommand ?? (previewCommand = new PreviewCommand(this));
            }
        }

        public bool IsCreateNewGateway
        {
            get { return SelectedWrapper != null && SelectedWrapper.WrapperContains.Equals(WrapperContains.NewItem); }
        }

        private ObservableCollection<GatewayComboBoxWrapper> gatewayWrappers;
        public ObservableCollection<GatewayComboBoxWrapper> GatewayWrappers
        {
            get
            {
                return gatewayWrappers;
            }
            set
            {
                gatewayWrappers = value;
                OnPropertyChanged("GatewayWrappers");
            }
        }

        private GatewayComboBoxWrapper selectedWrapper;
        
        public GatewayComboBoxWrapper SelectedWrapper
        {
            get
            {
                return selectedWrapper;
            }
            set
            {
                // Only a different value has any effect. Clearing the selection to null also
                // clears HasAllData, and any other value goes through UpdateUIOnSelectionChange.
                if (value != selectedWrapper)
                {
                    selectedWrapper = value;
                    OnPropertyChanged("SelectedWrapper");

                    if (value != null)
                    {
                        UpdateUIOnSelectionChange(value);
                    }
                    else
                    {
                        HasAllData = false;
                    }
                }
            }
        }

        #endregion
    }
}
