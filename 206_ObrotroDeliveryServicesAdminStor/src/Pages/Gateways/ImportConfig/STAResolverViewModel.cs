/*
 * Drives a wizard page that tests the STAs of an imported NetScaler configuration document and
 * lets the user correct their URLs. OnShow takes the document from the auth type selection page
 * and tests it through IRoamingBL, building one ImportedStaValidationViewModel per returned
 * status. Later retests merge new results into the existing view models by URL and authority id.
 * URL edits are written back into the document's gateway STAs by UpdateDocument. Each replacement
 * or change of StaStatuses reruns CheckStaValidity, and UpdateIsValidFlags decides whether the
 * wizard may move on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Web.Script.Serialization;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig.AuthTypeSelection;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration;
using StaValidationStatus = Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration.StaValidationStatus;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig
{

    public class STAResolverViewModel : WizardPageViewModelBase
    {
        /// <summary>
        /// Supplies the document read in OnShow. It is only set by the constructor that takes it,
        /// so OnShow depends on that constructor having been used.
        /// </summary>
        private readonly AuthTypeSelectionViewModel authTypeSelectionPageVM;
        private bool staFailedValidation;
        private ObservableCollection<ImportedStaValidationViewModel> staStatuses;
        private ImportedStaValidationViewModel selectedSta;
        private NetScalerConfigurationDocument document;
        private EditStaUrlCommand editStaUrlCommand;
        private ObservableCollection<StatusMessage> statusItems;
        private bool skipValidation;

        #region EditSTAUrlFlyout

        public EditStaUrlCommand EditStaUrlCommand
        {
            // Created on first access and then kept, so every binding gets the same command
            // instance tied to this view model.
            get { return this.editStaUrlCommand ?? (this.editStaUrlCommand = new EditStaUrlCommand(this)); }
        }

        /// <summary>
        /// Constructor to instantiate the ViewModel using an imported NetScalerConfigurationDocument to create it's test data to bind to.
        /// </summary>
        /// <param name="importedDocument"> A NetScalerConfigurationDocument containing the document that's been imported </param>
        /// <param name="statuses"> A list of STA Validation Statuses to display </param>
        public STAResolverViewModel(NetScalerConfigurationDocument importedDocument, IEnumerable<StaValidationStatus> statuses)
            : this()
        {
            this.ImportedDocument = importedDocument;
            // The view models are added one by one to a fresh collection assigned through the
            // setter, so each Add raises CollectionChanged and reruns CheckStaValidity.
            this.StaStatuses = new ObservableCollection<ImportedStaValidationViewModel>();
            foreach (var status in statuses)
            {
                this.StaStatuses.Add(new ImportedStaValidationViewModel(status));
            }
        }

        public STAResolverViewModel(AuthTypeSelectionViewModel authTypeSelectionVm)
            : this()
        {
            this.authTypeSelectionPageVM = authTypeSelectionVm;
            // HasAllData is set at once. The document itself only arrives when OnShow copies it
            // from the auth type selection page.
            this.HasAllData = true;
        }

        public STAResolverViewModel()
        {
            // Both other constructors chain to this one, so StatusItems and an observed
            // StaStatuses exist before either of them assigns anything.
            this.CreateText = Resources.GatewayImportConfig_STAResolver_Create_Button_Text;
            this.StatusItems = new ObservableCollection<StatusMessage>();
            this.StaStatuses = new ObservableCollection<ImportedStaValidationViewModel>();
            this.StaStatuses.CollectionChanged += OnStaStatusesCollectionChanged;
        }

        public void OnStaStatusesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.CheckStaValidity();
        }

        private void CheckStaValidity()
        {
            // Any STA whose view model reports IsValid false marks the whole page as failed. An
            // empty list gives false.
            this.STAFailedValidation = this.StaStatuses.Any(x => !x.IsValid);
            var statusMessage = new StatusMessage
            {
                Text = Resources.STAResolver_STA_Error,
                StatusType = StatusType.Error
            };

            this.AddStatusIfNotAlreadyPresent(statusMessage);
        }

        private void AddStatusIfNotAlreadyPresent(StatusMessage status)
        {
            // An empty list takes the message directly. Otherwise it is added once for each
            // existing message that differs from it in type or text, so a list holding only an
            // identical message is left unchanged.
            if (this.StatusItems.Count == 0)
            {
                this.StatusItems.Add(status);
                return;
            }

            foreach (var statusMessage in this.StatusItems.Where(statusMessage => !statusMessage.StatusType.Equals(status.StatusType) || !statusMessage.Text.Equals(status.Text)))
            {
                this.StatusItems.Add(status);
            }
        }

        /// <summary>
        /// Sets the edited URL of the selected STA and applies it to the imported document.
        /// </summary>
        public void UpdateAction(string updatedUrl)
        {
            // SelectedSta must be set before this is called. The edit is applied to the document
            // right away, and the whole document is then serialized to JSON for the trace log.
            this.SelectedSta.EditedUrl = updatedUrl;
            this.UpdateDocument();

            var serializer = new JavaScriptSerializer();
            var json = serializer.Serialize(ImportedDocument);
            Logger.TraceInfo(string.Format("Import Document changed to: {0}", json));
        }
        
        /// <summary>
        /// Allow the user to skip validation
        /// </summary>
        public bool SkipValidation
        {
            get { return this.skipValidation; }
            set
            {
                if (this.skipValidation == value)
                {
                    return;
                }
                this.skipValidation = value;
                this.OnPropertyChanged("SkipValidation");
            }
        }

        /// <summary>
        /// Check if we have valudation errors in the STAs
        /// </summary>
        public bool STAFailedValidation
        {
            get { return this.staFailedValidation; }
            set
            {
                if (this.staFailedValidation == value)
                {
                    return;
                }
                this.staFailedValidation = value;
                this.OnPropertyChanged("STAFailedValidation");
            }
        }

        /// <summary>
        /// Whether the option to ignore errors is shown to the user.
        /// </summary>
        public bool DisplayIgnoreErrors { get { return false; } }
        #endregion

        public override void OnShow()
        {
            Logger.TraceInfo("OnShow called");
            // This is a reference comparison. Returning to the page with the same document keeps
            // the current list and any URL edits, while a different document from the previous
            // page starts over.
            if (this.ImportedDocument == this.authTypeSelectionPageVM.ImportedDocument)
            {
                return;
            }
            this.ImportedDocument = this.authTypeSelectionPageVM.ImportedDocument;

            // Clear and rebuild the StaStatuses list
            this.StaStatuses = new ObservableCollection<ImportedStaValidationViewModel>();
            // The emptied list makes TestProvidedStas build fresh view models rather than merge
            // into old ones.
            this.DispatchWork(() => this.TestProvidedStas(), true);
        }

        private void TestProvidedStas()
        {
            // The business layer is resolved on each run, and a null result from testing is
            // treated as no statuses.
            var roamingBL = IoC.Resolve<IRoamingBL>();

            // Get the test status for each STA in ImportedDocument
            var statuses = roamingBL.TestSecureTicketAuthorities(this.ImportedDocument) ?? new List<StaValidationStatus>();

            // If we don't already have any statuses we create the VMs for each item
            if (this.StaStatuses.Count == 0)
            {
                var statusViewModels = new ObservableCollection<ImportedStaValidationViewModel>();
                foreach (var staValidationStatus in statuses)
                {
                    statusViewModels.Add(new ImportedStaValidationViewModel(staValidationStatus));
                }
                this.StaStatuses = statusViewModels;
            }
            else
            {
                // Each status is keyed by its URL followed by its authority id; for example, URL
                // "A" and id "7" give "A7". ToDictionary throws ArgumentException if two statuses
                // produce the same key.
                var statusesDictionary = new SortedDictionary<string, StaValidationStatus>(statuses.ToDictionary(x => (x.StaUrl + x.ConfigurationStaAuthorityId), x => x));
                this.MergeProvidedStas(statusesDictionary);
            }
        }

        /// <summary>
        /// Merges the id statuses with already existing ID status'
        /// </summary>
        /// <param name="stasToMerge"> dictionary of stas to merge with </param>
        private void MergeProvidedStas(SortedDictionary<string, StaValidationStatus> stasToMerge)
        {
            // Holds merged view models under the key they matched, so each key is claimed by at
            // most one existing view model.
            var matches = new Dictionary<string, ImportedStaValidationViewModel>();

            foreach (var s in this.StaStatuses)
            {
                // The edited URL is tried before the provided one, so after an edit the result for
                // the new URL is found. Example: with provided "A", edited "B" and id "7", "B7" is
                // looked up first. "A7" is used only if there is no "B7" result or that key is
                // already taken.
                var searchAgainst = s.EditedUrl + s.ConfigurationStaAuthorityId;
                var originalSearchAgainst = s.ProvidedStaUrl + s.ConfigurationStaAuthorityId;

                StaValidationStatus match = null;
                if (stasToMerge.ContainsKey(searchAgainst) && !matches.ContainsKey(searchAgainst))
                {
                    stasToMerge.TryGetValue(searchAgainst, out match);
                    if (match != null)
                    {
                        matches.Add(searchAgainst, s.MergeModels(match));
                    }
                }
                else if (stasToMerge.ContainsKey(originalSearchAgainst) && !matches.ContainsKey(originalSearchAgainst))
                {
                    stasToMerge.TryGetValue(originalSearchAgainst, out match);
                    if (match != null)
                    {
                        matches.Add(originalSearchAgainst, s.MergeModels(match));
                    }
                }
            }
            // The new list holds only merged view models. A view model with no matching result, or
            // whose key was already taken, is dropped, and results that match no view model are
            // not added.
            var statusValues = new ObservableCollection<ImportedStaValidationViewModel>(matches.Values);
            this.StaStatuses = statusValues;
        }

        public NetScalerConfigurationDocument ImportedDocument
        {
            get { return document; }
            set { document = value; }
        }
        public override void UpdateIsValidFlags()
        {
            // UpdateDocument runs first so that any retest works on the document with the user's
            // edited URLs.
            this.UpdateDocument();
            if (!this.SkipValidation)
            {
                // Unless validation is skipped, the STAs are retested through DispatchWorkThenWait
                // before validity is recomputed.
                this.DispatchWorkThenWait(() => this.TestProvidedStas());
            }
            this.CheckStaValidity();
            // Skipping validation lets the page pass even with failed STAs. InvalidReason is set
            // in both cases.
            this.IsValid = !STAFailedValidation || this.SkipValidation;
            this.InvalidReason = string.Format("{0} {1}", Resources.STAResolver_STA_ImportError, Resources.STAResolver_STA_Error);
        }



        private void UpdateDocument()
        {
            // Maps old URL plus id to new URL for each STA whose ExistingEdit differs from its
            // EditedUrl, where an empty value on either side means the provided URL. Example:
            // provided "A", ExistingEdit "", EditedUrl "B" and id "7" map "A7" to "B". Add throws
            // if two STAs give the same key.
            var dictionary = new SortedDictionary<string, string>();
            foreach (var stas in this.staStatuses)
            {
                var id = stas.ConfigurationStaAuthorityId;
                if (!stas.ExistingEdit.Equals(stas.EditedUrl))
                {
                    var existing = string.IsNullOrEmpty(stas.ExistingEdit) ? stas.ProvidedStaUrl : stas.ExistingEdit;
                    var edited = string.IsNullOrEmpty(stas.EditedUrl) ? stas.ProvidedStaUrl : stas.EditedUrl;
                    dictionary.Add(existing + id, edited);
                }
            }

            // With no edits to apply, the document is left untouched.
            if (dictionary.Count == 0)
            {
                return;
            }
            // Every STA of every gateway in the document is looked up by its current URL plus id.
            // With the map above, an STA with Url "A" and Id "7" becomes "B", and unmatched STAs
            // keep their URL.
            foreach (var sta in this.ImportedDocument.Document.Gateways.SelectMany(gateway => gateway.Stas))
            {
                string newUrl;
                dictionary.TryGetValue(sta.Url + sta.Id, out newUrl);
                sta.Url = newUrl == null ? sta.Url : newUrl;
            }
        }

        /// <summary>
        /// The Name of this page
        /// </summary>
        public override string DisplayName
        {
            get { return Resources.GatewayImportConfig_STAResolver_Page_Name; }
        }

        /// <summary>
        /// The Title Text of this page
        /// </summary>
        public override string TitleText
        {
            get { return Resources.GatewayImportConfig_STAResolver_Page_WindowTitle; }
        }

        public override string DescriptionText
        {
            get { return Resources.GatewayImportConfig_STAResolver_Page_Description; }
        }

        /// <summary>
        /// List of StaStatuses that should be displayed on the GUI
        /// </summary>
        public ObservableCollection<ImportedStaValidationViewModel> StaStatuses
        {
            get { return staStatuses; }
            set 
            { 
                staStatuses = value;
                // Subscribes to the new collection so that later additions and removals rerun
                // CheckStaValidity. The SortedStaStatuses notification makes bindings reread the
                // sorted copy.
                this.StaStatuses.CollectionChanged += OnStaStatusesCollectionChanged;
                this.CheckStaValidity();
                this.OnPropertyChanged("StaStatuses"); 
                this.OnPropertyChanged("SortedStaStatuses");
            }
        }

        /// <summary>
        /// A sorted list of StaStatuses to display
        /// </summary>
        public ObservableCollection<ImportedStaValidationViewModel> SortedStaStatuses
        {
            get
            {
                // Built anew on each read. OrderBy is stable and false sorts before true, so
                // failing STAs come first, in their original order.
                return new ObservableCollection<ImportedStaValidationViewModel>(this.staStatuses.OrderBy(x => x.IsValid));
            }
            set 
            { 
                // Routes through StaStatuses, so the same subscription and validity check apply.
                this.StaStatuses = value;
                this.OnPropertyChanged("StaStatuses");
                this.OnPropertyChanged("SortedStaStatuses");
            }
        }

        /// <summary>
        /// Reference to the STA that is currently being edited
        /// </summary>
        public ImportedStaValidationViewModel SelectedSta
        {
            get { return selectedSta; }
            set 
            { 
                selectedSta = value;
                this.OnPropertyChanged("SelectedSta");
            }
        }

        /// <summary>
        /// A collection of Status items to display to the user.
        /// This lint contains errors to help the user work out what is wrong with the current gateway.
        /// </summary>
        public ObservableCollection<StatusMessage> StatusItems
        {
            get
            {
                return this.statusItems;
            }
            private set
            {
                this.statusItems = value;
            }
        }


    }
}
