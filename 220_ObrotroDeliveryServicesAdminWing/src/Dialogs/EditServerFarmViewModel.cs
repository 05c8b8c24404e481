/*
 * Drives the dialog that creates or edits a server farm, keeping a FarmViewModel, the chosen
 * platform and two child view models in step. One of the InitializeDialog overloads must run
 * first. It records the other farms for duplicate-name checks and the initial name, then assigns
 * FarmViewModel, whose setter rebuilds the XML service and App Controller child view models and
 * aligns their transport choices with the platform. The platform then decides which child is
 * validated and which one supplies servers, port and transport when SaveChangesInternal writes the
 * edits back.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Wing.Common.Commands;
using Obrotro.DeliveryServices.Admin.Wing.Common.Controls;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Admin.Wing.Common.Properties;
using Obrotro.DeliveryServices.Admin.Wing.Model;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class EditServerFarmViewModel : DialogViewModelBase
    {
        /// <summary>
        /// Fills Platforms from Platform.AvailablePlatforms and selects the first entry, so an
        /// empty AvailablePlatforms would throw at Platforms[0]. No child view models exist yet, so
        /// the Platform setter's transport steps return without doing anything.
        /// </summary>
        public EditServerFarmViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            Platforms.AddRange(Platform.AvailablePlatforms);
            Platform = Platforms[0];
        }

        /// <summary>
        /// Names of the other farms, used for the case-insensitive duplicate check in
        /// IsValidFarmName. In the edit overload the farm being edited is left out.
        /// </summary>
        private IList<string> ExistingNames
        {
            get;
            set;
        }

        /// <summary>
        /// Other farms passed to each child view model. This must be set before FarmViewModel is
        /// assigned, because that setter builds the children from it.
        /// </summary>
        private IList<FarmViewModel> ExistingFarms { get; set; }

        public bool IsMultiSiteConfigured
        {
            get;
            set;
        }

        private readonly List<Platform> platforms = new List<Platform>();

        public List<Platform> Platforms
        {
            get { return platforms; }
        }

        public FarmViewModel FarmViewModel
        {
            get { return farmViewModel; }
            // Copies the farm's name and platform into this view model, then rebuilds both child
            // view models and re-applies the transport rules. The two transport calls are repeated
            // here because the Platform setter ran them against the previous children, or skipped
            // them when none existed.
            private set
            {
                farmViewModel = value;
                FarmName = farmViewModel.Name;
                Platform = farmViewModel.Platform;

                UpdateServiceViewModel();
                ValidateTransportTypeForPlatform();
                UpdateAvailableTransportTypes();

                InvokePropertyChanged("FarmViewModel");
            }
        }

        public string FarmName
        {
            get { return farmName; }
            // Stores the trimmed value but compares the untrimmed one. For example, setting "Farm
            // " while "Farm" is stored still stores "Farm" and raises a change notification. Null
            // stays null.
            set
            {
                if (farmName != value)
                {
                    farmName = (null != value) ? value.Trim() : null;
                    InvokePropertyChanged("FarmName");
                }
            }
        }

        public Platform Platform
        {
            get { return platform; }
            // On an actual change, coerces the transport type and refreshes the offered transport
            // list for the new platform. It then also announces PlatformIsAppController, because
            // that value is derived from Platform.
            set
            {
                if (platform != value)
                {
                    platform = value;
                    Logger.TraceInfo("EditServerFarmViewModel.Platform (set): {0}", platform);
                    ValidateTransportTypeForPlatform();
                    UpdateAvailableTransportTypes();
                    InvokePropertyChanged("PlatformIsAppController");
                    InvokePropertyChanged("Platform");
                }
            }
        }

        public bool PlatformIsAppController
        {
            get { return Platform.FarmType == FarmType.AppController; }
        }


        public ConfigureAppControllerViewModel AppControllerViewModel
        {
            get { return appControllerViewModel; }
            set
            {
                if (appControllerViewModel != value)
                {
                    appControllerViewModel = value;
                    InvokePropertyChanged("AppControllerViewModel");
                }
            }
        }

        public ConfigureXmlServiceFarmViewModel XmlServiceViewModel
        {
            get { return xmlServiceViewModel; }
            set
            {
                if (xmlServiceViewModel != value)
                {
                    xmlServiceViewModel = value;
                    InvokePropertyChanged("XmlServiceViewModel");
                }
            }
        }

        public string InitialFarmName
        {
            get { return initialFarmName; }
            set
            {
                if (initialFarmName != value)
                {
                    initialFarmName = (null != value) ? value.Trim() : null;
                    InvokePropertyChanged("InitialFarmName");
                }
            }
        }

        public bool ShowAdvanceSettings
        {
            get { return showAdvanceSettings; }
            set
            {
                if(showAdvanceSettings != value)
                {
                    showAdvanceSettings = value;
                    InvokePropertyChanged("ShowAdvanceSettings");
                }
            }
        }

        /// <summary>
        /// Sets up the dialog for a new farm. The FarmViewModel setter assigns FarmName again from
        /// the fresh FarmSettings, which takes the trimmed InitialFarmName. This overload leaves
        /// IsMultiSiteConfigured untouched.
        /// </summary>
        public void InitializeDialog(IList<FarmViewModel> existingFarms, string startingFarmName, bool isForXmlAuthentication)
        {
            ExistingFarms = existingFarms;
            ExistingNames = ExistingFarms.Select(fvm => fvm.Name).ToList();
            InitialFarmName = startingFarmName;
            FarmName = startingFarmName;
            FarmViewModel = new FarmViewModel(new FarmSettings { FarmName = InitialFarmName });
            SetDialog(isForXmlAuthentication);
        }

        /// <summary>
        /// Sets up the dialog for an existing farm. The edited farm is removed from ExistingFarms
        /// by exact, case-sensitive name, so it does not count as its own duplicate. farmToEdit
        /// itself becomes FarmViewModel, so saving changes that instance in place.
        /// </summary>
        public void InitializeDialog(FarmViewModel farmToEdit, IList<FarmViewModel> existingFarms, bool isMultiSiteConfigured, bool isForAuthService)
        {
            ExistingFarms = existingFarms.Where(fvm => !fvm.Name.Equals(farmToEdit.Name)).ToList();
            ExistingNames = ExistingFarms.Select(fvm => fvm.Name).ToList();
            IsMultiSiteConfigured = isMultiSiteConfigured;
            InitialFarmName = farmToEdit.Name;
            FarmViewModel = farmToEdit;
            SetDialog(isForAuthService);
        }

        private void SetDialog(bool isForAuthService)
        {
            // The advanced settings are hidden when isForAuthService is true.
            ShowAdvanceSettings = !isForAuthService;

            if (!isForAuthService)
            {
                // if we are modifying an existing Farm or Server, we must add the platform to the list
                // if not we hide the VDIinaBox and XenMobile option
                if (this.Platform.Equals(Platform.VDIinaBox))
                {
                    // The extra platform is appended at the end of the list, after the available
                    // platforms.
                    this.Platforms.Add(Platform.VDIinaBox);
                }
                if (this.Platform.Equals(Platform.XenMobile))
                {
                    this.Platforms.Add(Platform.XenMobile);
                }
            }
        }

        /// <summary>
        /// Both children are built on every call from the same FarmViewModel and ExistingFarms,
        /// whatever the platform, so each is ready for whichever platform is chosen later.
        /// </summary>
        private void UpdateServiceViewModel()
        {
            var xmlService = new ConfigureXmlServiceFarmViewModel(FarmViewModel, ExistingFarms);
            var appController = new ConfigureAppControllerViewModel(FarmViewModel, ExistingFarms);
            XmlServiceViewModel = xmlService;
            AppControllerViewModel = appController;
        }

        /// <summary>
        /// Writes the dialog state into FarmViewModel. Servers is cleared first and refilled only
        /// from the child that matches the platform, so entries from the other form never mix in.
        /// For App Controller the farm gets its single server, load balancing and XML validation
        /// switched off, and an empty secret.
        /// </summary>
        private void UpdateViewModel()
        {
            FarmViewModel.Name = FarmName;
            FarmViewModel.Platform = Platform;
            FarmViewModel.Servers.Clear();

            if (Platform.FarmType == FarmType.AppController)
            {
                FarmViewModel.Servers.Add(AppControllerViewModel.Server);
                FarmViewModel.Port = AppControllerViewModel.Port;
                FarmViewModel.TransportType = AppControllerViewModel.TransportType.XmlServiceTransport;
                FarmViewModel.SSLRelayPort = AppControllerViewModel.SSLRelayPort;
                FarmViewModel.LoadBalance = false;
                FarmViewModel.XMLValidationEnabled = false;
                farmViewModel.XMLValidationSecret = "";
            }
            else
            {
                FarmViewModel.Servers.AddRange(XmlServiceViewModel.Servers);
                FarmViewModel.Port = XmlServiceViewModel.XmlServicePort;
                FarmViewModel.TransportType = XmlServiceViewModel.TransportType.XmlServiceTransport;
                FarmViewModel.SSLRelayPort = XmlServiceViewModel.SSLRelayPort;
                FarmViewModel.LoadBalance = XmlServiceViewModel.IsLoadBalanced;
                FarmViewModel.XMLValidationEnabled = xmlServiceViewModel.XMLValidationEnabled;
                FarmViewModel.XMLValidationSecret = xmlServiceViewModel.XMLValidationSecret;
            }
        }

        protected override void SaveChangesInternal()
        {
            UpdateViewModel();
        }


        protected override void ValidateInternal()
        {
            // A null reason from GetInvalidReason means valid. InvalidReason is set only on
            // failure.
            string invalidReason = GetInvalidReason();
            if (invalidReason != null)
            {
                IsValid = false;
                InvalidReason = invalidReason;
                return;
            }
            IsValid = true;
        }

        /// <summary>
        /// Checks the name first, then only the child view model for the current platform. Returns
        /// the message of the first failure, or null when every check passed.
        /// </summary>
        private string GetInvalidReason()
        {
            var invalidReason = IsValidFarmName();
            if (invalidReason != null)
            {
                return invalidReason;
            }

            if (Platform.FarmType.Equals(FarmType.AppController))
            {
                if (!AppControllerViewModel.IsValid)
                {
                    return AppControllerViewModel.InvalidReason;
                }
            }
            else
            {
                if (!XmlServiceViewModel.IsValid)
                {
                    return XmlServiceViewModel.InvalidReason;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a resource message for the first failing rule, or null. Order matters: an empty
        /// name fails first, and a name equal to InitialFarmName ignoring case (such as "SALES" for
        /// "Sales") passes before the path and duplicate checks run. InitialFarmName must be
        /// non-null here.
        /// </summary>
        private string IsValidFarmName()
        {
            if (string.IsNullOrEmpty(FarmName))
            {
                return Resources.EditServerFarmViewModel_IsValidFarmName_Enter_a_name;
            }
            if (InitialFarmName.Equals(FarmName, System.StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            if (!PathUtilities.IsPathNameValid(FarmName))
            {
                return Resources.EditServerFarmViewModel_IsValidFarmName_Enter_a_valid_display_name;
            }
            // Duplicates are matched ignoring case, so "farm1" clashes with an existing "Farm1".
            if (ExistingNames.Any(name => name.Equals(FarmName, System.StringComparison.OrdinalIgnoreCase)))
            {
                return Resources.EditServerFarmViewModel_IsValidFarmName_The_specified_name_already_exist_Enter_a_different_name_and_try_again;
            }

            return null;
        }

        /// <summary>
        /// Returns early while there is no XML service child or transport, which is the case during
        /// construction. For App Controller, CloudGatewayEnterprise and RalveVan platforms, a
        /// selected HTTPSSLBrokering is replaced by HTTPS.
        /// </summary>
        private void ValidateTransportTypeForPlatform()
        {
            if (null == XmlServiceViewModel || null == XmlServiceViewModel.TransportType)
            {
                return;
            }

            if (Platform.FarmType == FarmType.AppController || (Platform.FarmType == FarmType.CloudGatewayEnterprise) || (Platform.FarmType == FarmType.RalveVan))
            {
                if (XmlServiceViewModel.TransportType.XmlServiceTransport == XmlServiceTransport.HTTPSSLBrokering)
                {
                    XmlServiceViewModel.SetTransportType(XmlServiceTransport.HTTPS);
                }
            }
        }

        /// <summary>
        /// HTTP and HTTPS are always offered. HTTPSSLBrokering is added only for XenApp farms.
        /// </summary>
        private void UpdateAvailableTransportTypes()
        {
            if (XmlServiceViewModel != null)
            {
                var newValues = new List<XmlServiceTransport>() { XmlServiceTransport.HTTP, XmlServiceTransport.HTTPS };
                if (Platform.FarmType == FarmType.XenApp)
                {
                    newValues.Add(XmlServiceTransport.HTTPSSLBrokering);
                }
                XmlServiceViewModel.UpdateAvailableTransportTypes(newValues);
            }
        }

        private AdvancedFarmSettingsCommand advancedFarmSettingsCommand;
        private string farmName;
        private FarmViewModel farmViewModel;
        private ConfigureXmlServiceFarmViewModel xmlServiceViewModel;
        private ConfigureAppControllerViewModel appControllerViewModel;
        private string initialFarmName;
        private Platform platform;

        /// <summary>
        /// Created on first access and reused afterwards; the command receives this view model.
        /// </summary>
        public AdvancedFarmSettingsCommand AdvancedFarmSettingsCommand
        {
            get
            {
                if (advancedFarmSettingsCommand == null)
                {
                    advancedFarmSettingsCommand = new AdvancedFarmSettingsCommand(this);

                }
                return advancedFarmSettingsCommand;
            }
        }
        private bool showAdvanceSettings;
    }
}
