/*
 * Supplies the store-specific texts, templates and validation for the store name and location
 * page, building on ServiceLocationViewModel. UpdateIsValidFlags checks the friendly name in a
 * fixed order: first its allowed characters together with the base site-name check, then whether a
 * service already uses it. Only after both pass does it derive a virtual folder from the name, and
 * only if none is set yet, before the base class finishes validation. Two change-notifying flags
 * record whether the store is anonymous and whether it is the default Web Receiver site.
 */
using System;
using System.Text.RegularExpressions;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Stores.Properties;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels
{
    public class StoreServiceLocationViewModel : ServiceLocationViewModel
    {
        private bool isAnonymousStore;
        private bool isWebReceiverDefaultSite;

        #region constructor

        /// <summary>
        /// Both constructors pass false to the base and clear HasAllData, so a freshly created page
        /// reports incomplete data.
        /// </summary>
        public StoreServiceLocationViewModel()
            : base(false)
        {
            HasAllData = false;
        }

        /// <summary>
        /// Same setup as the parameterless constructor, but it also passes the utilities and IIS
        /// business-layer objects to the base class.
        /// </summary>
        public StoreServiceLocationViewModel(IUtilitiesBL utilitiesBL, IiisBL iisBL)
            : base(utilitiesBL, iisBL, false)
        {
            HasAllData = false;
        }

        #endregion

        #region ViewModel's visual glue (display names, description text etc)

        /// <summary>
        /// Gets the name to display
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return Resources.WizardPageStoreName_DisplayName;
            }
        }

        /// <summary>
        /// Gets the TitleText
        /// </summary>
        public override string TitleText
        {
            get
            {
                return Resources.StoreServiceLocationViewModel_Title_Text;
            }
        }

        /// <summary>
        /// Gets the DescriptionText
        /// </summary>
        public override string DescriptionText
        {
            get
            {
                return Resources.StoreServiceLocationViewModel_Description_Text;
            }
        }

        /// <summary>
        /// Gets the ServiceNameTemplate
        /// </summary>
        protected override string ServiceNameTemplate
        {
            get
            {
                return Resources.StoreServiceLocationViewModel_ServiceName_Template;
            }
        }

        /// <summary>
        /// Overrides the base's virtual-folder template with the store-specific resource text,
        /// alongside ServiceNameTemplate.
        /// </summary>
        protected override string VirtualFolderTemplate
        {
            get
            {
                return Resources.StoreServiceLocationViewModel_VirtualFolder_Template;
            }
        }
        #endregion

        /// <summary>
        /// Gets, sets IsAnonymousStore
        /// </summary>
        public bool IsAnonymousStore
        {
            get
            {
                return this.isAnonymousStore;
            }
            set
            {
                // Notification is raised only on an actual change, so setting the same value twice
                // fires PropertyChanged once.
                if (this.isAnonymousStore != value)
                {
                    this.isAnonymousStore = value;
                    this.OnPropertyChanged("IsAnonymousStore");
                }
            }
        }

        /// <summary>
        /// Like IsAnonymousStore, this raises PropertyChanged under its own name only when the
        /// value changes.
        /// </summary>
        public bool IsWebReceiverDefaultSite
        {
            get
            {
                return this.isWebReceiverDefaultSite;
            }
            set
            {
                if(this.isWebReceiverDefaultSite != value)
                {
                    this.isWebReceiverDefaultSite = value;
                    this.OnPropertyChanged("IsWebReceiverDefaultSite");
                }
            }
        }

        #region Overridden Methods

        /// <summary>
        /// Sets virtual folder based on Service Name.
        /// </summary>
        protected override void SetVirtualFolderBasedOnServiceName(string serviceName)
        {
            // A null or empty name leaves VirtualFolder unchanged and is only logged.
            if (string.IsNullOrEmpty(serviceName))
            {
                Logger.TraceInfo("SetVirtualFolderBasedOnServiceName: serviceName is empty");
                return;
            }
            // Whitespace runs are removed, not collapsed. For example, "My  Store 1" becomes
            // "MyStore1".
            serviceName = Regex.Replace(serviceName, @"\s+", "");

            Logger.TraceInfo("SetVirtualFolderBasedOnServiceName: serviceName is {0}", serviceName);

            // The stripped name fills the {0} placeholder of the resource template, and the
            // template text decides the final folder.
            string proposedVirtualFolder = String.Format(Resources.StoreServiceLocationViewModel_StoreVirtualFolderTemplate_ForUserOverride, serviceName);
            Logger.TraceInfo("SetVirtualFolderBasedOnServiceName: proposedVirtualFolder is {0}", proposedVirtualFolder);

            // A taken folder is only logged. The proposal is still assigned below, and no
            // alternative name is tried.
            if (IsVirtualFolderTaken(proposedVirtualFolder))
            {
                Logger.TraceInfo("ProposedVirtualFolder '{0}' is already taken", proposedVirtualFolder);
            }

            this.VirtualFolder = proposedVirtualFolder;
        }

        /// <summary>
        /// Only the first failing check sets InvalidReason, so a name with invalid characters never
        /// reaches the taken-name check.
        /// </summary>
        public override void UpdateIsValidFlags()
        {
            if (!this.IsStoreNameValid(this.FriendlyName))
            {
                this.IsValid = false;
                this.InvalidReason = Resources.StoreServiceLocationViewModel_Validate_Please_Specify_A_Valid_Store_Name;
            }
            else if (this.IsServiceNameTaken(this.FriendlyName))
            {
                this.IsValid = false;
                this.InvalidReason = Resources.StoreServiceLocationViewModel_Validate_Store_Name_Already_Taken;
            }
            else
            {
                // The folder is derived only while it is empty, so later validation passes do not
                // overwrite a folder that is already set, even after the name changes.
                if (String.IsNullOrEmpty(this.VirtualFolder))
                {
                    SetVirtualFolderBasedOnServiceName(this.FriendlyName);
                }
                // Base validation runs only after both name checks pass and the folder is filled
                // in. When a name check fails, the base is skipped and IsValid stays false with
                // that reason.
                base.UpdateIsValidFlags();
            }
        }

        /// <summary>
        /// Returns true only when the base site-name check passes and the name matches the
        /// character pattern.
        /// </summary>
        public bool IsStoreNameValid(string storeName)
        {
            // Accepts one or more spaces, ASCII letters, digits, underscores and hyphens. For
            // example, "Main Store_2" passes, while "Store.1" and "" fail. A null name makes
            // Regex.Match throw.
            var regexCheck = Regex.Match(storeName,
                                            @"^[ a-zA-Z0-9-_]+$",
                                            RegexOptions.CultureInvariant);
            return IsSiteNameValid() && regexCheck.Success;
        }

        #endregion
    }
}
