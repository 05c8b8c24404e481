/*
 * Abstract wizard page for choosing where a delivery service is installed in IIS: a friendly
 * service name, a virtual folder, and the IIS site resolved at construction. The constructor reads
 * the existing delivery services applications, the base host URL and a site id from the utilities
 * logic, then picks the site with that id from the IIS logic.
 * GetAvailableVirtualFolderAndServiceName finds free values by filling numbered templates and
 * testing each candidate against IIS and the known applications; it runs from the constructor when
 * generateDefaultValues is true, and from Configure. Setting either value recomputes HasAllData
 * and IsValid, while UpdateIsValidFlags runs the full checks and sets InvalidReason.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Obrotro.DeliveryServices.Admin.Presentation.Properties;
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.IIS;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.CoreUtilities;

    public abstract class ServiceLocationViewModel : WizardPageViewModelBase
    {
        /// <summary>
        /// Filled once in the constructor; IsServiceNameTaken compares candidate names against it.
        /// </summary>
        private readonly List<IISSiteDetails> deliveryServicesApplications = new List<IISSiteDetails>();
        private string friendlyName;
        private string virtualFolder;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceLocationViewModel" /> class.
        /// </summary>
        protected ServiceLocationViewModel() : this(IoC.Resolve<IUtilitiesBL>(), IoC.Resolve<IiisBL>())
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceLocationViewModel" /> class.
        /// </summary>
        /// <param name="utilitiesBL">The utilities business logic.</param>
        /// <param name="iisBL">The iis business logic.</param>
        protected ServiceLocationViewModel(IUtilitiesBL utilitiesBL, IiisBL iisBL)
            : this(utilitiesBL, iisBL, true)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceLocationViewModel" /> class.
        /// </summary>
        /// <param name="generateDefaultValues"></param>
        protected ServiceLocationViewModel(bool generateDefaultValues) : this(IoC.Resolve<IUtilitiesBL>(), IoC.Resolve<IiisBL>(), generateDefaultValues)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceLocationViewModel" /> class.
        /// </summary>
        /// <param name="utilitiesBL">The utilities business logic.</param>
        /// <param name="iisBL">The iis business logic.</param>
        /// <param name="generateDefaultValues">if set to <c>true</c> [generate default values].</param>
        protected ServiceLocationViewModel(IUtilitiesBL utilitiesBL, IiisBL iisBL, bool generateDefaultValues)
        {
            {
                string hostBaseUrl = string.Empty;
                // Site id 1 is used when no utilities logic is supplied; otherwise GetBaseHostUri
                // overwrites both out values.
                long selectedIISWebSiteId = 1;

                if (utilitiesBL != null)
                {
                    deliveryServicesApplications.AddRange(utilitiesBL.GetDeliveryServicesWebApplications());
                    utilitiesBL.GetBaseHostUri(out hostBaseUrl, out selectedIISWebSiteId);
                }

                HostBaseUrl = hostBaseUrl;
                IisBussinessLogic = iisBL;
                if (iisBL != null)
                {
                    // Left null when no site matches the id or when the IIS logic is null; a null
                    // site makes IsVirtualFolderTaken report every folder as free and makes
                    // ValidateData fail.
                    this.SelectedIISSite = iisBL.GetWebSites().FirstOrDefault(s => s.Id == selectedIISWebSiteId);
                }
            }

            // This runs after the site and applications are loaded, because the search needs them.
            // It also reaches the abstract templates and the virtual RefreshDataModel before any
            // derived constructor body has run, so their overrides cannot rely on fields set in
            // that body.
            if (generateDefaultValues)
            {
                SetAvailableVirtualFolderAndServiceName();
            }
        }

        /// <summary>
        /// Returns the default friendlyName based on the host name
        /// </summary>
        protected abstract string ServiceNameTemplate { get; }

        protected abstract string VirtualFolderTemplate { get; }

        public IiisBL IisBussinessLogic { get; set; }

        public override string DisplayName
        {
            get
            {
                return Resources.WizardPageServiceLocation_DefaultDisplayName;
            }
        }

        /// <summary>
        /// Gets or sets the fiendly name.
        /// </summary>
        /// <value>The name of the fiendly.</value>
        public string FriendlyName
        {
            get
            {
                return friendlyName;
            }

            set
            {
                // Null and whitespace-only input both end up as an empty string.
                var trimmedValue = string.IsNullOrEmpty(value) ? string.Empty : value.Trim();

                if (this.friendlyName != trimmedValue)
                {
                    Logger.TraceInfo("FriendlyName is set to : {0}", trimmedValue);
                    this.friendlyName = trimmedValue;
                    // The folder is cleared on every real name change, so code that sets both
                    // values must set FriendlyName first; Configure and
                    // SetAvailableVirtualFolderAndServiceName both use that order.
                    VirtualFolder = string.Empty;
                    this.OnPropertyChanged("FriendlyName");
                }
            }
        }

        public IISSite SelectedIISSite { get; private set; }

        public string HostBaseUrl { get; private set; }

        public string VirtualFolder
        {
            get
            {
                return this.virtualFolder;
            }

            set
            {
                // There is no equality check here: every assignment, even of the same value,
                // raises the notification and recomputes the flags.
                Logger.TraceInfo("virtualFolder is set to : {0}", value);
                this.virtualFolder = value;
                this.OnPropertyChanged("VirtualFolder");
                // Passing false makes HasAllData ignore the folder, while the IsValid computed in
                // the same call still requires a non-empty folder.
                this.UpdateHasDataFlag(false);
            }
        }

        /// <summary>
        /// Example: baseFriendlyName "Obrotro Policy", siteNameSuffix " Store" and
        /// virtualPathTemplate "/Delivery/{0}" give name template "Obrotro Policy Store{0}" and
        /// path template "/Delivery/ObrotroPolicy{0}". baseFriendlyName must not be null or
        /// contain braces, since it ends up inside a format string.
        /// </summary>
        public void Configure(string baseFriendlyName, string siteNameSuffix, string virtualPathTemplate)
        {
            // Example :  
            // baseFriendlyName -> Obrotro Policy
            // virtualPathName -> ObrotroPolicy
            baseFriendlyName = baseFriendlyName.Trim();
            
            // The trailing {0} is the slot for the numeric suffix that SuggestServiceName fills.
            string siteNameTemplate = string.Format("{0}{1}{2}", baseFriendlyName, siteNameSuffix, "{0}");
            string virtualFolderNameTemplate = baseFriendlyName.Replace(" ", string.Empty);
            string virtualFolderNameTemplateFinal = string.Format(virtualPathTemplate, virtualFolderNameTemplate);
            // Strips any braces left after formatting, then appends a single {0}, so the folder
            // template has exactly one placeholder for the suffix.
            virtualFolderNameTemplateFinal = virtualFolderNameTemplateFinal.Replace("{", string.Empty).Replace("}", string.Empty) + "{0}";
            string virtualFolder;
            string friendlyName;
            // The candidates come back through locals and are assigned name first, because setting
            // FriendlyName clears the folder.
            GetAvailableVirtualFolderAndServiceName(virtualFolderNameTemplateFinal, siteNameTemplate, out virtualFolder, out friendlyName);
            this.FriendlyName = friendlyName;
            this.VirtualFolder = virtualFolder;   
        }

        public IISSiteDetails GetIISDetails()
        {
            // SelectedIISSite must be non-null here; ValidateData treats a null site as incomplete
            // data.
            var iISSiteDetails = new IISSiteDetails()
                {
                    FriendlyName = this.FriendlyName,
                    Id = SelectedIISSite.Id,
                    VirtualPath = this.VirtualFolder
                };
            
            return iISSiteDetails;
        }

        public override void OnShow()
        {
        }

        /// <summary>
        /// Updates all "IsValid*" properties based on the current data state.
        /// </summary>
        public override void UpdateIsValidFlags()
        {
            // The checks run in order, and each later check runs only while all earlier ones pass,
            // so InvalidReason holds the first failure and the IIS lookup in IsVirtualFolderTaken
            // is skipped for a malformed path. Example: "Delivery/Policy" lacks the leading slash
            // and stops at the first check.
            bool isValid = true;
            if (!this.IsVirtualPathValid())
            {
                isValid = false;
                InvalidReason = Resources.ServiceLocationViewModel_Validate_Please_specify_a_valid_virtual_path;
            }

            if (isValid && this.IsVirtualFolderTaken(VirtualFolder))
            {
                isValid = false;
                this.InvalidReason = Resources.ServiceLocationViewModel_Validate_Please_specify_a_valid_virtual_path__The_one_you_have_specified_is_currently_in_use;
            }

            if (isValid && !IsSiteNameValid())
            {
                isValid = false;
                this.InvalidReason = Resources.ServiceLocationViewModel_Validate_Please_specify_a_valid_Site_Name;
            }

            if (isValid)
            {
                InvalidReason = null;
            }

            this.IsValid = isValid;
       }

        /// <param name="serviceName"></param>
        protected virtual void SetVirtualFolderBasedOnServiceName(string serviceName)
        {
        }

        protected bool IsVirtualFolderTaken(string possibleVirtualFolder)
        {           
            if (SelectedIISSite == null || SelectedIISSite.Applications == null)
            {
                return false;
            }

            // A case-insensitive match against the site's applications avoids the IIS call when
            // the path is plainly in use, e.g. "/delivery/policy" matches "/Delivery/Policy".
            var doesVirtualPathExist = SelectedIISSite.Applications.Any(application => application.VirtualPath.Equals(possibleVirtualFolder, StringComparison.OrdinalIgnoreCase));
            if (doesVirtualPathExist)
            {
                return true;
            }

            try
            {
                var iISSiteDetails = new IISSiteDetails()
                    {
                        Id = this.SelectedIISSite.Id,
                        VirtualPath = possibleVirtualFolder
                    };
                // A site that cannot take the install at this path counts the path as taken.
                doesVirtualPathExist = !IisBussinessLogic.GetCanInstallServiceToSite(iISSiteDetails);
            }
            catch (Exception exception)
            {
                Logger.TraceException(exception, "Error while checking if the virtual path is valid");
                // A failed check is logged and the path is treated as free, so the search and
                // validation carry on instead of failing.
                doesVirtualPathExist = false;
            }

            return doesVirtualPathExist;
        }

        protected virtual bool IsServiceNameTaken(string suggestServiceName)
        {
            // Candidate names are compared against the names loaded at construction, ignoring case
            // under the invariant culture.
            return deliveryServicesApplications.Any(app => app.FriendlyName.Equals(suggestServiceName, StringComparison.InvariantCultureIgnoreCase));
        }

        protected virtual void RefreshDataModel() { }
        
        public void GetAvailableVirtualFolderAndServiceName(string virtualFolderTemplate, string serviceNameTemplate, out string virtualPath, out string serviceName)
        {
            virtualPath = string.Empty;
            serviceName = string.Empty;

            // Tries suffixes 1 through 98, where suffix 1 formats with an empty string so that the
            // first candidate has no number. If every candidate is taken the out value stays
            // empty, which later fails both ValidateData and IsVirtualPathValid.
            for (int i = 1; i < 99; i++)
            {
                string suggestVirtualFolder = SuggestVirtualFolder(i, virtualFolderTemplate);

                if (!IsVirtualFolderTaken(suggestVirtualFolder))
                {
                    virtualPath = suggestVirtualFolder;
                    break;
                }
            }

            // This search runs independently of the folder search, so the two results may carry
            // different suffixes, e.g. the folder "/Delivery/Policy2" with the name "Policy
            // Store".
            for (int i = 1; i < 99; i++)
            {
                string suggestServiceName = SuggestServiceName(i, serviceNameTemplate);
                if (!this.IsServiceNameTaken(suggestServiceName))
                {
                    serviceName = suggestServiceName;
                    break;
                }
            }

            Logger.TraceInfo("GetAvailableVirtualFolderAndServiceName: [virtualPath: {0}] [ServiceName: {1}]", virtualPath, serviceName);
        }

        private string SuggestServiceName(int i, string serviceNameTemplate)
        {
            if (i == 1)
            {
                // Trim drops the whitespace left when the placeholder follows a space. Example:
                // "Policy Store {0}" gives "Policy Store" for i=1 and "Policy Store 2" for i=2.
                return string.Format(serviceNameTemplate, string.Empty).Trim();
            }
            return string.Format(serviceNameTemplate, i).Trim();
        }

        private void SetAvailableVirtualFolderAndServiceName()
        {
            // Lets derived classes reload their data before the availability checks run.
            RefreshDataModel();

            // Sets the appropriate virtual folder and service names which are not in use yet.
            string virtualPath;
            string serviceName;
            GetAvailableVirtualFolderAndServiceName(VirtualFolderTemplate, ServiceNameTemplate, out virtualPath, out serviceName);            
           
            this.FriendlyName = serviceName;
            VirtualFolder = virtualPath;

            Logger.TraceInfo("SetAvailableVirtualFolderAndServiceName: [VirtualPath: {0}] [ServiceName: {1}]", VirtualFolder, FriendlyName);
        }

        private string SuggestVirtualFolder(int i, string virtualFolderTemplate)
        {
            if (i == 1)
            {
                // Uses the same suffix scheme as SuggestServiceName: i=1 gives the unnumbered
                // path, e.g. "/Delivery/Policy", and i=3 gives "/Delivery/Policy3".
                return string.Format(virtualFolderTemplate, string.Empty).Trim();
            }
            return string.Format(virtualFolderTemplate, i).Trim();            
        }

        /// <summary>
        /// Updates the has data flag based on the current state of the data fields.
        /// </summary>
        /// <param name="verifyVirtualFolder">if set to <c>true</c> [verify virtual folder].</param>
        private void UpdateHasDataFlag(bool verifyVirtualFolder)
        {
            HasAllData = ValidateData(verifyVirtualFolder);
            IsValid = ValidateData(true);
        }

        /// <summary>
        /// Validates the data.
        /// </summary>
        /// <param name="verifyVirtualFolder">if set to <c>true</c> [verify virtual folder].</param>
        /// <returns></returns>
        private bool ValidateData(bool verifyVirtualFolder)
        {
            // Complete data means a non-empty name and a resolved site, plus a non-empty folder
            // when verifyVirtualFolder is true.
            bool retval = (!string.IsNullOrEmpty(this.FriendlyName)) && (this.SelectedIISSite != null);
            if (verifyVirtualFolder)
            {
                retval = retval && (!string.IsNullOrEmpty(VirtualFolder));
            }
            return retval;
        }

        protected bool IsSiteNameValid()
        {
            // Reads the backing field, which the FriendlyName setter has already trimmed.
            return PathUtilities.IsPathNameValid(this.friendlyName);
        }

        /// <summary>
        /// Gets whether the virtualPath and the virtualFolder is valid.
        /// </summary>
        /// <returns></returns>
        private bool IsVirtualPathValid()
        {
            // Only the format is checked here; whether the path is free is left to
            // IsVirtualFolderTaken.
            return !String.IsNullOrEmpty(VirtualFolder) && VirtualFolder.StartsWith("/");
        }
    }
}
