/*
 * View model for the first-time wizard page that picks an IIS site and a base server address. The
 * constructor resolves its services, lists the IIS sites and selects the first one. Selecting a
 * site fetches a suggested base URI and copies it into both SuggestedAddress and ServerAddress.
 * Each accepted ServerAddress change recomputes the wildcard and HTTP flags. UpdateIsValidFlags
 * validates ServerAddress against the suggestion and builds the error text shown to the user.
 */
using System;
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.Admin.Common.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn;
using Microsoft.Practices.Composite;

namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Wizard.Models
{
    public class FTUWizardPageViewModel : WizardPageViewModelBase, IServerAddressControlViewModel
    {
        private readonly ObservableCollection<IISSite> iisSites = new ObservableCollection<IISSite>();
        private string serverAddress;
        private string suggestedAddress;
        private IISSite selectedIISSite;
        private bool doMultipleSitesExist;
        private bool isIncompleteServerAddress;
        private bool isUsingHttpProtocol;

        public FTUWizardPageViewModel()
        {
            Logger.TraceInfo("Initializing FTUWizardPageViewModel.");

            // Both services must be resolved before SetIISWebSites, because selecting a site calls
            // Utils and listing sites calls IiisBL.
            this.Utils = IoC.Resolve<IUtilitiesBL>();
            this.IiisBL = IoC.Resolve<IiisBL>();

            IsDomainJoined = AdminConsoleSnapIn.IsDomainJoinedHost;

            SetIISWebSites();
        }

        private IiisBL IiisBL { get; set; }
        private IUtilitiesBL Utils { get; set; }

        public IISSite SelectedIISSite
        {
            get { return selectedIISSite; }
            set
            {
                if (selectedIISSite != value)
                {
                    selectedIISSite = value;
     
                    var gslbServiceUrl = Utils.GetSuggestedBaseHostUri(selectedIISSite.Id);
                    // The inner assignment stores a trimmed SuggestedAddress first. ServerAddress
                    // then receives the same raw URI and trims it itself.
                    this.ServerAddress = SuggestedAddress = gslbServiceUrl;
                    OnPropertyChanged("SelectedIISSite");
                }
            }
        }

        public bool DoMultipleSitesExist
        {
            get { return doMultipleSitesExist; }
            set
            {
                Logger.TraceInfo(string.Format("Multiple sites exist: {0}", value));
                doMultipleSitesExist = value;
                OnPropertyChanged("DoMultipleSitesExist");
            }
        }

        public ObservableCollection<IISSite> AvailableIISWebSites { get { return iisSites; } }

        public bool IsDomainJoined { get; private set; }
        
        public string SuggestedAddress
        {
            get { return suggestedAddress; }
            set
            {
                // Unlike ServerAddress, this setter raises no PropertyChanged, so bindings are not
                // told when the suggestion changes.
                suggestedAddress = value != null ? value.Trim() : null;
            }
        }

        public string ServerAddress
        {
            get { return serverAddress; }

            set
            {
                // The comparison uses the untrimmed incoming value. Setting " a " when the field
                // holds "a" therefore passes the check, stores "a" again and raises the change
                // once more. An empty or null current value always accepts the new one.
                if (string.IsNullOrEmpty(serverAddress) || !serverAddress.Equals(value, StringComparison.CurrentCulture))
                {
                    serverAddress = value != null ? value.Trim() : null;
                    OnPropertyChanged("ServerAddress");

                    // Both derived flags are refreshed only on accepted changes. Their own setters
                    // notify only when the flag actually flips.
                    IsIncompleteServerAddress = this.CheckForWildcharInServerAddress(serverAddress);
                    IsUsingHttpProtocol = this.CheckForHttpProtocol(serverAddress);
                }
            }
        }

        public bool IsUsingHttpProtocol
        {
            get
            {
                return isUsingHttpProtocol;
            }

            set
            {
                if (isUsingHttpProtocol != value)
                {
                    isUsingHttpProtocol = value;
                    OnPropertyChanged("IsUsingHttpProtocol");
                }
            }
        }

        public bool IsIncompleteServerAddress
        {
            get { return isIncompleteServerAddress; }
            set
            {
                if (isIncompleteServerAddress != value)
                {
                    isIncompleteServerAddress = value;
                    OnPropertyChanged("IsIncompleteServerAddress");
                }
            }
        }

        public override string DisplayName
        {
            get { return Properties.Resources.WizardPageNewDeployment_DisplayName; }
        }

        public override void OnShow()
        {
        }

        private void SetIISWebSites()
        {
            iisSites.Clear();
            iisSites.AddRange(IiisBL.GetWebSites());            
        
            // The flag is true only for two or more sites. With one site it stays false and that
            // site is still selected. With none, nothing is selected and ServerAddress stays null.
            DoMultipleSitesExist = iisSites.Count > 1;
            if(iisSites.Count > 0)
            {
                SelectedIISSite = iisSites[0];
            }
        }

        public override void UpdateIsValidFlags()
        {
            const string baseUrlSampleString = @"http://localhost:80";
            const string baseUrlSampleInternalExtra = @"/path";
            const string baseUrlSampleExternalExtra = "://";

            // The suggested address is given to the validator as its initial URL, so the check
            // runs relative to what the selected site proposed.
            var urlvalidator = new UrlValidator {ForceEmptyPath = true, InitialUrl = SuggestedAddress};
            var periodValidationResult = urlvalidator.Validate(ServerAddress);
            Logger.TraceInfo(string.Format("BaseHostUrl Validated: Result: {0}", periodValidationResult.InvalidReason));

            // Any result other than Valid makes the page invalid and goes on to build
            // InvalidReason.
            IsValid = (periodValidationResult == UrlValidationResult.Valid);
            if (!IsValid)
            {
                var baseHostUriSampleString = baseUrlSampleString + ((periodValidationResult == UrlValidationResult.NotIncludedExternally)
                                                      ? baseUrlSampleExternalExtra
                                                      : baseUrlSampleInternalExtra);
                // Only InvalidHost prepends the validator's own reason and a newline before the
                // formatted prompt. Other failures show the prompt alone.
                InvalidReason = periodValidationResult == UrlValidationResult.InvalidHost
                    ? (periodValidationResult.InvalidReason + Environment.NewLine + string.Format(Properties.Resources.BaseURL_Prompt_Error, baseHostUriSampleString))
                     : (string.Format(Properties.Resources.BaseURL_Prompt_Error, baseHostUriSampleString));
            }
        }
    }
}
