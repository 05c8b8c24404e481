/*
 * Drives the wizard page where the user picks the receiver's website path, and keeps the suggested
 * virtual path and service name that the creating page later reads. On construction the path is
 * filled from a resource template with the store's name, then replaced by a free path suggested by
 * the shared ServiceLocationViewModel. UpdateIsValidFlags checks the path's format, then asks the
 * IIS layer whether the path can be used on the selected site. It refreshes the suggestions only
 * when both checks pass.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Obrotro.DeliveryServices.Admin.Exceptions;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateWebReceiver.ViewModels
{
    /// <summary>
    /// ViewModel responsible for the site url choice within web receiver creation
    /// </summary>
    public class SiteUrlViewModel : WizardPageViewModelBase
    {

        /// <summary>
        /// Shared with the creating page; supplies the selected IIS site, the host base URL and the
        /// search for free folder and service names.
        /// </summary>
        private readonly ServiceLocationViewModel serviceLocationViewModel;

        private string websitePath;

        /// <summary>
        /// Public so the creating page can log it; also the base of the suggested service name.
        /// </summary>
        public readonly string storeFriendlyName;

        private bool isWebReceiverDefaultSite;


        public override string DisplayName
        {
            get { return Resources.WizardPageStoreService_DisplayName; }
        }

        public SiteUrlViewModel(ServiceLocationViewModel serviceLocationViewModel, string storeFriendlyName)
        {
            if (serviceLocationViewModel == null)
            {
                throw new ArgumentNullException( "serviceLocationViewModel" );
            }
            
            websitePath = string.Empty;
            SuggestedReceiverVirtualPath = string.Empty;
            ReceiverServiceName = string.Empty;

            this.serviceLocationViewModel = serviceLocationViewModel;
            this.storeFriendlyName = storeFriendlyName;
            this.SetWebsitePath();
        }

        private void SetWebsitePath()
        {
            // Spaces are stripped before filling the template, e.g. a store named "Main Store"
            // becomes "MainStore"; storeFriendlyName must be non-null because this runs outside
            // the try.
            string storeVirtualPathOrServiceName = storeFriendlyName.Replace(" ", string.Empty);
            websitePath = string.Format(Resources.SiteLocationViewModel_VirtualFolderTemplate_For_Override_StoreName, storeVirtualPathOrServiceName);
            try
            {
                // If the search for a free name fails, the template-filled path stays as
                // WebsitePath and only a warning is traced.
                this.UpdateWebReceiverVirtualPathAndSiteName();
                this.websitePath = this.SuggestedReceiverVirtualPath;
            }
            catch (Exception)
            {
                Trace.TraceWarning("Unexpected exception during the search of available virtual paths and service names. It is not garanteed that the suggested values are free");
            }
            OnPropertyChanged("WebsitePath");
        }

        public string WebsitePath
        {
            get
            {
                return websitePath;
            }
            set
            {
                // The comparison uses the untrimmed value, so a padded copy of the current path
                // still passes and is trimmed; null is stored as null.
                if (websitePath == value)
                {
                    return;
                }
                websitePath = (value != null) ? value.Trim() : null;
                OnPropertyChanged("WebsitePath");
            }
        }

        public bool IsWebReceiverDefaultSite
        {
            get
            {
                return isWebReceiverDefaultSite;
            }
            set
            {
                if (isWebReceiverDefaultSite != value)
                {
                    isWebReceiverDefaultSite = value;
                    OnPropertyChanged("IsWebReceiverDefaultSite");
                }
            }
        }

        public string HostBaseUrl
        {
            get
            {
                return serviceLocationViewModel.HostBaseUrl;
            }
        }

        public string SuggestedReceiverVirtualPath
        {
            get;
            private set;
        }

        public string ReceiverServiceName
        {
            get;
            private set;
        }

        public override void OnShow()
        {
        }

        public override void UpdateIsValidFlags()
        {
            // check if WebsitePath is Valid
            IsValid = true;

            if (!IsWebsitePathValid())
            {
                IsValid = false;
                InvalidReason = Resources.StoreUrlViewModel_InvalidWebsitePath;
            }

            //check if the website path is used by another website
            try
            {
                // Any exception here, including one from a missing selected site, is logged and
                // the path is treated as free, leaving IsValid as set above.
                var iisBL = IoC.Resolve<IiisBL>();
                IISSiteDetails siteDetails = new IISSiteDetails()
                {
                    Id = serviceLocationViewModel.SelectedIISSite.Id,
                    VirtualPath = this.websitePath
                };
                if (!iisBL.GetCanInstallServiceToSite(siteDetails))
                {
                    IsValid = false;
                    InvalidReason = Resources.StoreUrlViewModel_WebSitePathInUse;
                }
            }
            catch (Exception e)
            {
                Logger.TraceException(e, @"Error while checking if the website path is free. Let's assume it is.");
            }

            if (IsValid)
            {
                // Suggestions are refreshed only for a valid path; a failure keeps the previous
                // suggestions and traces a warning.
                try
                {
                    UpdateWebReceiverVirtualPathAndSiteName();
                }
                catch (Exception)
                {
                    Trace.TraceWarning("Unexpected exception during the search of available virtual paths and service names. It is not garanteed that the suggested values are free.");
                }
            }
        }

        /// <summary>
        /// Validates if the WebsitePath is valid
        /// </summary>
        /// <returns></returns>
        [Localizable(false)]
        private bool IsWebsitePathValid()
        {
            //The VirtualPath should not be empty and like "" , "/"

            if (string.IsNullOrEmpty(WebsitePath) || WebsitePath == "/" || !WebsitePath.StartsWith("/") || WebsitePath.EndsWith("/"))
            {
                // Rejects an empty path, a lone slash, a path not starting with a slash and one
                // ending with a slash; e.g. "Store/Web" and "/Store/" both fail here.
                return false;
            }

            //Construct an url from websitePath so that we can validate it as Url
            string newUrl = "http://hostbase" + WebsitePath;
            // Prefixing a placeholder host turns the path into a full URL, so the generic URL
            // validator can judge it.
            var urlValidator = new UrlValidator();

            //validate if it is an url, if the WesitePath is invalid then url is invalid.
            var result = urlValidator.Validate(newUrl);

            if (result != UrlValidationResult.Valid)
            {
                return false;
            }

            // Only letters, digits, hyphens, underscores and slashes are allowed, so spaces, dots
            // and braces fail.
            var matchVirtualFolder = Regex.Match(WebsitePath, @"^[a-zA-Z0-9-_/]+$", RegexOptions.CultureInvariant);
            if (!matchVirtualFolder.Success)
            {
                return false;
            }

            // Skipping the root segment, every remaining segment must be non-empty and not a bare
            // slash: "/Store/Web" gives "Store/" and "Web" and passes, while "/a//b" yields a "/"
            // segment and fails.
            var segment = new Uri(newUrl).Segments.Skip(1);
            return segment.All(x => !string.IsNullOrEmpty(x) && x != "/");
        }

        private void UpdateWebReceiverVirtualPathAndSiteName()
        {
            // The service name template is the store name plus a resource suffix plus a {0}
            // placeholder; the folder template is the current path with braces removed plus {0},
            // so "/Store/Web" gives "/Store/Web{0}".
            string suggestedServiceNameTemplate = string.Format("{0}{1}{2}", storeFriendlyName, Resources.SiteLocationViewModel_VirtualFolderTemplate_Suffix, @"{0}");
            string suggestedVirtualFolderTemplate = WebsitePath.Replace("{", string.Empty).Replace("}", string.Empty) + @"{0}";
            
            // Exceptions from this search are not caught here; both callers catch them and keep
            // the earlier values.
            this.serviceLocationViewModel.GetAvailableVirtualFolderAndServiceName(suggestedVirtualFolderTemplate, suggestedServiceNameTemplate, out string suggestedVirtualFolder, out string suggestedServiceName);

            SuggestedReceiverVirtualPath = suggestedVirtualFolder;
            ReceiverServiceName = suggestedServiceName;
        }

        
    }
}
