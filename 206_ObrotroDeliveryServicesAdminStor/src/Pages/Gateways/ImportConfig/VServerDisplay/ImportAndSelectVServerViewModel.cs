/*
 * Backs a dialog that loads a NetScaler configuration file and lists the gateways it contains,
 * each tagged with whether it can be used. UpdateImportLocation stores the chosen path and then
 * calls ReadAndValidateFile, which checks the file, reads it through IRoamingBL and assigns
 * LoadedDocument. The LoadedDocument setter does the per-gateway checks: certificate thumbprints
 * against the certificates in the file, then Receiver for Web site URLs against the web receivers
 * of existing stores. The dialog only shows a Close button, and SaveChangesInternal makes no
 * changes.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageGateways;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig.VServerDisplay
{
    public class ImportAndSelectVServerViewModel : DialogViewModelBase
    {
        public ManageGatewaysDialogViewModel dataModel;
        private BrowseFileCommand browseZipFile;
        private string importFileLocation;
        private NetScalerConfigurationDocument loadedDocument;
        private ObservableCollection<GatewayDefinitionListItemViewModel> gatewayItemSource;
        private bool isFileLoaded;
        private GatewayDefinitionListItemViewModel selectedGateway;

        public NetScalerConfigurationDocument LoadedDocument
        {
            get { return this.loadedDocument; }
            private set
            {
                // This is a reference comparison, so assigning the same document again adds
                // nothing. Null adds no items but still raises both notifications. Items are
                // appended, so the caller clears GatewayItemSource first, as ReadAndValidateFile
                // does.
                if (this.loadedDocument == value)
                    return;

                this.loadedDocument = value;
                if (loadedDocument != null)
                {
                    // Each gateway becomes one list item built from the document and its index i.
                    // A certificate mismatch gives InvalidCertificate without checking URLs.
                    for (var i = 0; i < LoadedDocument.Document.Gateways.Length; i++)
                    {
                        if (ValidateGatewayCertificates(LoadedDocument.Document.Gateways[i],
                            LoadedDocument.Certificates))
                        {
                            // For each of the gateway's Receiver for Web sites, this counts the
                            // stores with a web receiver at exactly that URL (case-sensitive
                            // Equals) and sums the counts. Example: with two sites, the first
                            // found in one store and the second in none, the sum is 1 against a
                            // length of 2, which gives InvalidUrl. A gateway with no sites gives 0
                            // == 0 and the default state.
                            int receiverForWebCount =
                                LoadedDocument.Document.Gateways[i].ReceiverForWebSites.Sum(
                                    receiverForWebSite =>
                                        StoresController.AllStoreSummaries.Count(
                                            store =>
                                                store.WebReceiverSummaries.Any(
                                                    storeWebReceiver =>
                                                        storeWebReceiver.Url.Equals(receiverForWebSite.Url))));

                            if (receiverForWebCount ==
                                LoadedDocument.Document.Gateways[i].ReceiverForWebSites.Length)
                            {
                                this.GatewayItemSource.Add(new GatewayDefinitionListItemViewModel(loadedDocument, i,
                                    this));
                            }
                            else
                            {
                                this.GatewayItemSource.Add(new GatewayDefinitionListItemViewModel(loadedDocument, i,
                                    this, GatewayDefinitionListItemViewModel.GatewayStates.InvalidUrl));
                            }
                        }
                        else
                        {
                            this.GatewayItemSource.Add(new GatewayDefinitionListItemViewModel(loadedDocument, i,
                                this, GatewayDefinitionListItemViewModel.GatewayStates.InvalidCertificate));
                        }
                    }
                }
                this.InvokePropertyChanged("LoadedDocument");
                this.InvokePropertyChanged("GatewayItemSource");
            }
        }

        public string ImportFileLocation
        {
            get { return this.importFileLocation; }
            set
            {
                if (importFileLocation == value)
                    return;

                importFileLocation = value;
                this.InvokePropertyChanged("ImportFileLocation");
            }
        }

        public ObservableCollection<GatewayDefinitionListItemViewModel> GatewayItemSource { get; set; }

        public GatewayDefinitionListItemViewModel SelectedGateway
        {
            get { return this.selectedGateway; }
            set
            {
                this.selectedGateway = value;
                this.InvokePropertyChanged("SelectedGateway");
            }
        }

        public bool IsFileLoaded
        {
            get { return this.isFileLoaded; }
            set
            {
                this.isFileLoaded = value;
                this.InvokePropertyChanged("IsFileLoaded");
            }
        }

        public ImportAndSelectVServerViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            // The only visible button is OK, labelled Close.
            this.CancelButtonVisibility = Visibility.Collapsed;
            this.OkButtonAllowsCancel = true;
            this.OkText = Obrotro.Console.CommonControls.Properties.Resources.Button_Close;

            this.WindowTitle = Admin.Stores.Properties.Resources.ImportAndSelectVserverViewModel_WindowTitle_Text;
            this.IsFileLoaded = false;
            this.GatewayItemSource = new ObservableCollection<GatewayDefinitionListItemViewModel>();
        }

        public BrowseFileCommand BrowseZipFile
        {
            get { return browseZipFile ?? (browseZipFile = new BrowseFileCommand(this)); }
        }

        public void ReadAndValidateFile()
        {
            // State is reset and the list cleared before each read, so a failed read leaves
            // nothing from the previous file listed.
            this.IsBusy = true;
            this.IsValid = false;
            this.InvalidReason = "";
            LoadedDocument = null;
            GatewayItemSource.Clear();

            // A null or empty path passes this check. Only a non-empty path to a missing file
            // fails it, with InvalidReason naming the path.
            CheckFileExists(ImportFileLocation);

            if (this.IsValid)
            {
                try
                {
                    var roamingBL = IoC.Resolve<IRoamingBL>();

                    Action readDocument = () => this.LoadedDocument = roamingBL.ReadNetScalerConfiguration(ImportFileLocation);
                    // This is invoked on the dialog's dispatcher, which the dialog sets in its
                    // constructor, because assigning LoadedDocument fills GatewayItemSource and
                    // raises change notifications.
                    this.Dispatcher.Invoke(readDocument);
                }
                catch (Exception)
                {
                    // Any exception while reading ends up as a null document. The finally block
                    // then turns that into IsValid false and a single message box.
                    this.LoadedDocument = null;
                }
                finally
                {
                    IsValid = this.LoadedDocument != null;
                }
                if (!IsValid)
                {
                    MessageBoxProvider.Show(Admin.Stores.Properties.Resources.ImportAndSelectVserverViewModel_InvalidReason_FileNotFound);
                }
                else
                {
                    this.IsFileLoaded = true;
                }
            }
            this.IsBusy = false;
        }
        internal void UpdateImportLocation(string selectedFile)
        {
            // Without a dispatcher, the path is set on the calling thread. Either way, reading
            // starts only after the path is stored.
            if (this.Dispatcher != null)
            {
                Action updateLocation = () => this.UpdateImportLocationImpl(selectedFile);
                this.Dispatcher.Invoke(updateLocation);
            }
            else
            {
                this.UpdateImportLocationImpl(selectedFile);
            }

            this.ReadAndValidateFile();
        }

        private void UpdateImportLocationImpl(string selectedFile)
        {
            ImportFileLocation = selectedFile;
        }

        private void CheckFileExists(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath) && !File.Exists(filePath))
            {
                IsValid = false;
                InvalidReason = string.Format(Resources.ImportAndSelectVserverViewModel_InvalidReason_ImportFailure,
                    filePath);
                return;
            }

            IsValid = true;
        }

        private bool ValidateGatewayCertificates(StoreFront.Model.Roaming.NetScalerConfiguration.Gateway gateway, System.Security.Cryptography.X509Certificates.X509Certificate2[] certificates)
        {
            foreach (var gatewayThumbprint in gateway.CertificateThumbprints)
            {
                // Returns true at the first of the gateway's thumbprints that matches any
                // certificate's thumbprint, ignoring case. A gateway with no thumbprints fails.
                if (certificates.Any(certificate => gatewayThumbprint.Equals(certificate.Thumbprint, StringComparison.InvariantCultureIgnoreCase)))
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// There is nothing to save, because the dialog only loads and displays the file.
        /// </summary>
        protected override void SaveChangesInternal()
        {
            return;
        }
    }
}
