using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Management;
using System.IO;
using System.Windows.Interop;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.SnapIn.Plugin;
using Obrotro.DeliveryServices.Admin.SnapIn.Properties;
using Obrotro.DeliveryServices.Admin.SnapIn.Root;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell;
using Obrotro.DeliveryServices.PowerShell.Command.Runner;
using Microsoft.ManagementConsole;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Logging;
using Obrotro.DeliveryServices.Logging.Interfaces;
using ILogger = Obrotro.DeliveryServices.Logging.Interfaces.ILogger;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.Exceptions;
using Obrotro.DeliveryServices.Admin.Framework.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Framework.PowerShell;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Utils.Types;
using Obrotro.DeliveryServices.Admin.Utils.Registry;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace Obrotro.DeliveryServices.Admin.SnapIn
{
/// <summary>
/// This is the main SnapIn class for Obrotro Delivery Services Console.
/// </summary>
[SnapInSettings("{CDDCEBF0-2D45-44de-8B7D-A4F0940D46A7}",
DisplayName = ("Obrotro StoreFront Administration Console"),
Description = ("Configure StoreFront using this SnapIn."),
Vendor = ("Obrotro Systems"))]
[PublishesNodeType("{9707B703-C350-4F2D-B7E0-CC93D9D3AB74}")]
public class AdminConsoleSnapIn : Microsoft.ManagementConsole.SnapIn, IPluggableRootNode
{
    #region Fields 

    /// <summary>
    /// Runs before any instance is built, so PopulateIoCContainer always finds a non-null factory
    /// type to register as ICommandRunnerFactory.
    /// </summary>
    static AdminConsoleSnapIn()
    {
        CommandRunnerFactoryType = typeof(CommandRunnerFactory);
    }
    /// <summary>
    /// Determines if the console is enabled
    /// </summary>
    private bool isEnabled = true;

    /// <summary>
    /// Framework BL used by this SnapIn to perform actions
    /// in PowerShell
    /// </summary>
    private IFrameworkBL frameworkBL;

    /// <summary>
    /// keep track on whether this is ralveVan side-by-side deployment, after getting this config from the registry, we also
    /// persist the data into msc file.
    /// </summary>
    private bool isRalveVanSideBySideDeployment;
    #endregion 
    #region Ctor

    /// <summary>
    /// Initializes a new instance of the <see cref="AdminConsoleSnapIn"/> class.
    /// </summary>
    public AdminConsoleSnapIn()
    {
        // Create a dummy HwndSource instance in case WPF is not properly initialized in the main thread of the process
        new HwndSource( 0, 0, 0, 0, 0, string.Empty, IntPtr.Zero );
        Logger.TraceInfo("[AdminConsoleSnapIn::ctor()]");
        // The container must exist before the startup checks, because they resolve the command
        // runner factory, registry helper and view model from it.
        InitializeIoC();
        try
        {
            PerformStartupChecks();
            
            Logger.TraceInfo("AdminConsoleSnapin set root node");
            // Reached only when the startup checks did not throw; a disabled console still gets
            // its root node and shows the disabled message.
            this.RootNode = IoC.Resolve<DeliveryServicesNode>();
            

        }
        catch (Exception ex)
        {
            Logger.LogException(ex, Resources.AdminConsoleSnapIn_AdminConsoleSnapIn_Error_while_creating_the_Delivery_Services_Snap_in );
            // Rethrown so the console reports the failed snap-in load after the reason has been
            // logged.
            throw;
        }

        // Runs outside the try because help setup swallows its own errors and must never block the
        // snap-in from loading.
        TryConfigureCustomHelp();
    }

    /// <summary>
    /// A value indicating if the local machine is a domain member or not
    /// </summary>
    public static bool IsDomainJoinedHost { get; private set; }

    /// <summary>
    /// Determine if this is a domain joined host
    /// </summary>
    /// <returns>True if this is joined to a domain</returns>
    public bool IsDomainMember()
    {
        // WMI lookup of this machine's Win32_ComputerSystem entry; Get() fails if WMI is
        // unavailable, and the constructor's catch then logs and rethrows, so the snap-in never
        // loads.
        using (var ms = new ManagementObject(string.Format("Win32_ComputerSystem.Name='{0}'", Environment.MachineName)))
        {
            ms.Get();
            var domainRole = (UInt16)ms["DomainRole"];
            // DomainRole 0 is a standalone workstation and 2 a standalone server; every other role
            // (member or domain controller) counts as domain joined.
            return domainRole != 0x00 && domainRole != 0x02;
        }
    }
    #endregion 

    #region Type injection for command factory

    private static Type commandRunnerFactoryType;

    private static Type CommandRunnerFactoryType
    {
        get { return commandRunnerFactoryType; }
        set
        {
            // Null resets to the default factory instead of leaving the field empty, so
            // registration never receives a null type.
            if (value == null)
            {
                commandRunnerFactoryType = typeof(CommandRunnerFactory);
            }
            else if (typeof(ICommandRunnerFactory).IsAssignableFrom(value))
            {
                commandRunnerFactoryType = value;
            }
            else
            {
                // Rejected types fail fast here, before the container tries to build an
                // ICommandRunnerFactory from them.
                Logger.TraceError("[AdminConsoleSnapin] Invalid type for command runner factory: {0}", value.FullName);
                throw new ArgumentOutOfRangeException("value");
            }
        }
    }
    #endregion

    #region IoC plumbing - to ensure we are able to leverage IoC components in SnapIn. 

    /// <summary>
    /// Initialize IocContainer.
    /// </summary>
    internal void InitializeIoC()
    {
        // The container is replaced with a new one on every call, so any registration made before
        // this point is lost.
        PopulateIoCContainer();

        var eventLogger = new WindowsEventLogger("Obrotro Delivery Services Admin");
        var consumers = new LogConsumerCollection(new [] { eventLogger });

        var logger = new LoggerImpl(consumers, TimeSpan.FromMinutes(1), 10);

        IoC.RegisterInstance<ILogger>(logger);

        // Register ServiceLocator for "factory" pattern for services
        var locator = new LocatorImpl { };
        // Only GetInstance<TService>() is served by LocatorImpl; callers of the other locator
        // methods get NotSupportedException.
        Microsoft.Practices.ServiceLocation.ServiceLocator.SetLocatorProvider(() => locator);

        //register composite pattern services
        var customDataService = new MmcCustomDataService();
        // Any change to the persisted data marks the console dirty so that MMC asks to save the
        // msc file.
        customDataService.CustomDataChanged += (s, e) => this.IsModified = true;
        IoC.RegisterInstance<IMmcCustomDataService>(customDataService);

        // Resolved straight after registration so the module is loaded into the runspace before
        // dependent modules need its types.
        IoC.RegisterType<IPowerShellModuleProvider, StoreFrontObjectPowerShell>("Obrotro.StoreFront", new ContainerControlledLifetimeManager());
        //We need to ensure that the Obrotro StoreFront module is loaded. 
        //From PowerShell V3, when a module is imported it also gets imported into the hosting application's runspace.
        //Therefore if another powershell module has a dependancy on a type from the Obrotro Powershell module, this will fail.
        //Instantiate the support module for powershell operations involving store objects.
        var cmdStoresSupport = IoC.Resolve<IPowerShellModuleProvider>("Obrotro.StoreFront");


        // Now register object with this harness, this allow child views to use IoC framework
        IoC.RegisterInstance<IPluggableRootNode>(this);
    }

    private static void PopulateIoCContainer()
    {
        var container = new UnityContainer();
        // Must precede every RegisterType below, since they all write to the container set here.
        IoC.SetContainer(container);

        IoC.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager(), false);

        // Register all helper classes

        IoC.RegisterType<IRegistryHelper, RegistryHelper>(new ContainerControlledLifetimeManager(), false);

        IoC.RegisterType<IAssemblyHelper, AssemblyHelper>(new ContainerControlledLifetimeManager(), false);

        // Uses the injectable type from CommandRunnerFactoryType, so it must be registered before
        // anything resolves ICommandRunnerFactory.
        IoC.RegisterType(typeof(ICommandRunnerFactory), CommandRunnerFactoryType, new ContainerControlledLifetimeManager());

        IoC.RegisterType<IPowerShellModuleProvider, UtilsPowerShellModule>("UtilsModule", new ContainerControlledLifetimeManager());

        //We need to ensure that the Utils Powershell module is loaded. 
        //From v3 of PowerShell, when a module is imported it also gets imported into the hosting application's runspace.
        //Therefore if another powershell module has a dependancy on a type from the Utils Powershell module, this will fail to resolve.
        //Instantiate the support module for powershell operations involving store objects.
        var cmdProviderSupport = IoC.Resolve<IPowerShellModuleProvider>("UtilsModule");
        // The utils module was resolved just above, so it is loaded before these business-logic
        // types are registered.
        IoC.RegisterType<IiisBL, IISBL>(new ContainerControlledLifetimeManager(), false);

        IoC.RegisterType<IWindowsFeatureBL, WindowsFeatureBL>(new ContainerControlledLifetimeManager(), false);
        IoC.RegisterType<IUtilitiesBL, UtilitiesBL>(new ContainerControlledLifetimeManager(), false);
        IoC.RegisterType<ICertificateBL, CertificateBL>(new ContainerControlledLifetimeManager(), false);
        // No lifetime manager is given, so each resolve can yield a new message box provider.
        IoC.RegisterType<IMessageBoxProvider, MessageBoxProvider>();

        IoC.RegisterType<IFrameworkBL, FrameworkBL>(new ContainerControlledLifetimeManager(), false);
        IoC.RegisterType<IClusterConfigurationBL, ClusterConfigurationBL>(new ContainerControlledLifetimeManager(), false);
        
        //We need to ensure that the StoreFront Powershell Cluster module is loaded. 
        //In Powershell v3, when a module is imported it also gets imported into the hosting application's runspace.
        //Instantiate the support module for powershell operations involving store objects.
        var clusterBLSupport = IoC.Resolve<IClusterConfigurationBL>();
        // Resolve external plugins. 
        IoC.RegisterType<IPluginDiscovery, PluginDiscovery>(new ContainerControlledLifetimeManager(), false);
        IoC.RegisterType<INavigator, Navigation.Navigator>(new ContainerControlledLifetimeManager(), false);
        // A single shared instance, so every message, icon and command set on it is seen by the
        // disabled view.
        IoC.RegisterType<ConsoleDisabledViewModel>(new ContainerControlledLifetimeManager());

        IoC.RegisterType<IFeatureToggleState, FeatureToggleState>(new ContainerControlledLifetimeManager(), true);
    }
    #endregion


    #region Help

    private void TryConfigureCustomHelp()
    {
        try
        {
            // This code configures the custom help for our snap-in. However, since this is a non-standard mechanism
            // which is not officially sanctioned by Microsoft and wasn't in place in Windows NT 6.1, we need to resort
            // to this ugly reflection code so that we don't get a crash when the help is not available.
            var mscoreAssembly = Assembly.GetAssembly(typeof(Microsoft.ManagementConsole.SnapIn));
            // Looked up by name so that an MMC build without the help callback gives null here
            // instead of a load failure.
            var callbackServiceType = mscoreAssembly.GetType("Microsoft.ManagementConsole.SnapInCallbackService");
            var helpCallbackType = mscoreAssembly.GetType("Microsoft.ManagementConsole.SnapInCallbackService+SnapInHelpTopicCallback");

            if (callbackServiceType != null && helpCallbackType != null)
            {
                var setMethod = callbackServiceType.GetMethod("RegisterSnapInHelpTopicCallback");

                if (setMethod != null)
                {
                    // Binds to the private ShowHelpTopic by name; renaming that method makes this
                    // throw, which is only logged below.
                    var callback = Delegate.CreateDelegate(helpCallbackType, this, "ShowHelpTopic");
                    setMethod.Invoke(null, new object[] { this, callback });
                }
            }
        }
        catch (Exception ex)
        {
            Logger.TraceException(ex, "Error while trying to configure custom help.");
        }
    }

    private void ShowHelpTopic(object sender)
    {
        try
        {
            var url = GetHelpUrl();
            // Starting the URL opens it in the default handler for its scheme.
            Process.Start(url);
        }
        catch (Exception ex)
        {
            // Failures are shown to the user instead of being thrown back into MMC's callback.
            var msgBoxProvider = IoC.Resolve<IMessageBoxProvider>();
            msgBoxProvider.ShowError(Resources.CannotShowHelp_ErrorMessage, ex);
        }
    }

    private static string GetHelpUrl()
    {
        var url = AdminConsoleRegistry.GetHelpUrlFromRegistry();
        // A registry entry overrides the built-in help address; only a missing value (null) falls
        // back.
        if (url == null)
        {
            url = Resources.AdminConsoleSnapIn_AdminConsoleSnapIn_Help_URL;
        }
        return url;
    }
    #endregion
    #region SnapIn overrides & event handlers

    protected override void OnLoadCustomData(AsyncStatus status, byte[] persistenceData)
    {
        Logger.TraceInfo("AdminConsoleSnapIn.OnLoadCustomData");
        try
        {
            // Corrupt or absent saved data is logged but not fatal; enabled-state checks still run
            // afterwards.
            CustomDataService.Initialize(persistenceData);
        }
        catch (Exception ex)
        {
            Logger.TraceError("An error occurred reading data from the console Msc file:\n{0}", ex);
        }

        // Called again after load because the saved side-by-side flag is only known once the msc
        // data is read.
        this.SetConsoleEnabledState();
    }

    internal void SetConsoleEnabledState()
    {
        Logger.TraceInfo("AdminConsoleSnapIn.SetConsoleEnabledState: Checking for external configuration...");

        var enabled = true;
        if (CanUsePowerShell == false)
        {
            DisableConsoleDueToPowerShell();
            return;
        }

        var operationMode = FrameworkBL.GetAdminConsoleOperationMode();

        // The saved flag takes priority over the registry check, so a console saved as
        // side-by-side stays disabled until the mode matches again.
        if (Convert.ToBoolean(this.CustomDataService.GetValue(MscDataKey.RalveVanSideBySideDeploymentProperty)))
        {
            Logger.TraceInfo("AdminConsoleSnapIn.SetConsoleEnabledState: RalveVan side-by-side - checking for external configuration...");
            enabled = (operationMode == OperationMode.XenAppRalveVanSideBySide);
            if (!enabled)
            {
                var model = IoC.Resolve<ConsoleDisabledViewModel>();
                model.Message = Resources.ConsoleDisabled_StatusMessage_RalveVanSideBySide;
            }
        }
        else if (operationMode == OperationMode.MultipleTenant || operationMode == OperationMode.XenAppMultiSite || operationMode == OperationMode.MultipleIIS)
        {
            // Here no message is set; the text set during startup checks for these modes is kept.
            enabled = false;
        }

        Logger.TraceInfo("AdminConsoleSnapIn.SetConsoleEnabledState: Setting IsEnabled to {0}", enabled);
        this.IsEnabled = enabled;
    }

    protected override byte[] OnSaveCustomData(SyncStatus status)
    {
        Logger.TraceInfo("AdminConsoleSnapIn.OnSaveCustomData");

        //persist some properties into msc file. The following properties need to be persisted:
        //1. Whether this is a xenApp/ralveVan side-by-side deployment

        var result = this.CustomDataService.CreateCustomData();
        return result;
    }
    #endregion
    #region custom define methods/properties

    internal IMmcCustomDataServiceInternal CustomDataService
    {
        get
        {
            return (IMmcCustomDataServiceInternal)IoC.Resolve<IMmcCustomDataService>();
        }
    }

    /// <summary>
    /// Gets the framework BL.
    /// </summary>
    private IFrameworkBL FrameworkBL
    {
        get
        {
            return this.frameworkBL ?? (frameworkBL = IoC.Resolve<IFrameworkBL>());
        }
    }

    /// <summary>
    /// Is this Admin console enabled or disabled
    /// </summary>
    public bool IsEnabled
    {
        get
        {
            return isEnabled;
        }
        internal set
        {
            // Only real changes are passed to FrameworkBL, so setting the same value twice makes
            // no extra call.
            if (isEnabled != value)
            {
                isEnabled = value;
                this.FrameworkBL.SetAdminConsoleIsEnabled(isEnabled);
            }
        }
    }

    /// <summary>
    /// can use powershell variable. This is only useful when powershell library can't be loaded
    /// </summary>
    public bool CanUsePowerShell { get; internal set; }

    public bool CanVerifySigningBlock { get; internal set; }

    internal bool IsRalveVanSideBySideDeployment
    {
        get
        {
            return this.isRalveVanSideBySideDeployment;
        }
        private set
        {
            if (isRalveVanSideBySideDeployment != value)
            {
                isRalveVanSideBySideDeployment = value;
                this.FrameworkBL.SetIsRalveVanSideBySideDeployment(isRalveVanSideBySideDeployment);
            }
        }
    }
    #endregion

    #region Detecting if XenApp is installed
    private void PerformStartupChecks()
    {
        Logger.TraceInfo("AdminConsoleSnapIn.PerformStartupChecks");

        // Reset first so that a missing assembly directory leaves both capabilities false.
        CanVerifySigningBlock = false;

        var localAssemblyDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        if (localAssemblyDir != null)
        {
            var crf = IoC.Resolve<ICommandRunnerFactory>();
            crf.CheckPowerShellUsability(Path.Combine(localAssemblyDir, @"Cmdlets\FrameworkModule.psm1"));
            CanVerifySigningBlock = IoC.Resolve<ICommandRunnerFactory>().CanVerifySigningBlock;
        }

        // PowerShell counts as usable only when the signing block can be verified and the
        // execution policy allows it.
        CanUsePowerShell = CanVerifySigningBlock && IoC.Resolve<ICommandRunnerFactory>().IsUsableProcessExecutionPolicy;

        // Worked out even when PowerShell is unusable, so the static value is always set by the
        // end of startup.
        IsDomainJoinedHost = IsDomainMember();

        if (!CanUsePowerShell)
        {
            DisableConsoleDueToPowerShell();
            return;
        }
        // The operation mode is read through PowerShell, so this check runs only after usability
        // is confirmed.
        this.PerformConsoleEnabledCheck();
    }

    internal void PerformConsoleEnabledCheck()
    {
        var operationMode = FrameworkBL.GetAdminConsoleOperationMode();

        Logger.TraceInfo("AdminConsoleSnapIn.PerformConsoleEnabledCheck: Mode is {0}", operationMode);

        if (operationMode == OperationMode.MultipleTenant || operationMode == OperationMode.XenAppMultiSite || operationMode == OperationMode.MultipleIIS)
        {
            this.IsEnabled = false;
            var model = IoC.Resolve<ConsoleDisabledViewModel>();
            switch (operationMode)
            {
                case OperationMode.XenAppMultiSite:
                    model.Message = Resources.ConsoleDisabled_StatusMessage_UnauthenticatedStoresOnlyConfig;
                    break;

                case OperationMode.MultipleTenant:
                    model.Message = Resources.ConsoleDisabled_StatusMessage_MultiTenant;
                    break;

                case OperationMode.MultipleIIS:
                    model.Message = Resources.ConsoleDisabled_StatusMessage_MultiIIS;
                    break;
            }
            return;
        }

        this.IsEnabled = CheckXDSideBySideMode(operationMode);
    }

    internal void DisableConsoleDueToPowerShellModule(PowerShellModuleException ex)
    {
        Logger.TraceError("[AdminConsoleSnapIn::DisableConsoleDueToPowerShellModule]: Unable to use console, cannot load a module");
        // Sets the field directly, skipping the IsEnabled setter, so FrameworkBL is not asked to
        // store the state through the failing module.
        this.isEnabled = false;
        this.CanUsePowerShell = false;
        var model = IoC.Resolve<ConsoleDisabledViewModel>();
        model.Icon = Icon.Warning; // display a '!' warning sign in the error section.
        // The inner exception's message is added after a blank line, when one exists, to give the
        // root cause.
        var errorMessage = ex.InnerException == null ? ex.Message : ex.Message + "\n\n" + ex.InnerException.Message;
        model.Message = string.Format(Resources.ConsoleDisabled_StatusMessage_PowerShellModuleError, errorMessage);
    }

    private void DisableConsoleDueToPowerShell()
    {
        Logger.TraceError("[AdminConsoleSnapIn.DisableConsoleDueToPowerShell]: Unable to use PowerShell, disabling console");
        // The field is set directly because the setter would call into PowerShell, which cannot be
        // used here.
        this.isEnabled = false;
        var model = IoC.Resolve<ConsoleDisabledViewModel>();

        // A missing signing certificate is treated as the main cause and gets a download link;
        // otherwise execution policy is blamed.
        if (CanVerifySigningBlock == false)
        {
            model.Icon = Icon.Error; // display a X in the error section.
            model.Title = Resources.ConsoleDisabled_StatusMessage_CodeSigningCertNotFound;
            model.Message = Resources.ConsoleDisabled_StatusMessage_DownloadCodeSigningCert;
            model.Command = new DelegateCommand<object>(_ => NavigateToDownloadCodeSigningCert());
        }
        else
        {
            model.Icon = Icon.Information; // display 'i' info in the error section.
            model.Message = Resources.ConsoleDisabled_StatusMessage_PowerShellExecutionPolicy;
        }
    }

    private void NavigateToDownloadCodeSigningCert()
    {
        Process.Start(new ProcessStartInfo(Resources.ConsoleDisabled_Download_CodeSigningCertificate_Url));
    }

    private bool CheckXDSideBySideMode(OperationMode mode)
    {
        var enabled = true;
        //check the ralveVanSideBySide flag from registry. 

        var reg = IoC.Resolve<IRegistryHelper>();
        var sideBySideStatus = reg.GetIntFromLocalMachine(@"SOFTWARE\Obrotro\DeliveryServicesManagement", "RalveVanSideBySide");
        // A missing or zero registry value means not side-by-side; any positive number means
        // side-by-side.
        IsRalveVanSideBySideDeployment = sideBySideStatus.HasValue && sideBySideStatus.Value > 0;
        Logger.TraceInfo("AdminConsoleSnapIn.PerformStartupChecks: IsRalveVanSideBySideDeployment={0}", IsRalveVanSideBySideDeployment);

        //we need to set IsEnabled to false but we shouldn't persist this information, as admin can register another host back to StoreFront 
        // Controller to re-enable the console. 
        if (IsRalveVanSideBySideDeployment)
        {
            enabled = mode == OperationMode.XenAppRalveVanSideBySide;
            if (!enabled)
            {
                var model = IoC.Resolve<ConsoleDisabledViewModel>();
                model.Message = Resources.ConsoleDisabled_StatusMessage_RalveVanSideBySide;
            }
            // Only a true flag is written, so a machine that stops being side-by-side keeps its
            // old saved value until it is overwritten.
            CustomDataService.SetProperty(MscDataKey.RalveVanSideBySideDeploymentProperty, IsRalveVanSideBySideDeployment);
        }
        return enabled;
    }
    #endregion

    #region AdapterMethod for Plugins
    /// <summary>
    /// Exposes the snap-in's root node to plugins through the plugin interface.
    /// </summary>
    ScopeNode IPluggableRootNode.RootNode { get { return this.RootNode; } }
    #endregion

    #region Nested classes
    /// <summary>
    /// Locator provider that simple resolve from Unity container.
    /// </summary>
    private class LocatorImpl : IServiceLocator
    {
        public object GetService(Type serviceType)
        {
            throw new NotSupportedException();
        }

        public object GetInstance(Type serviceType)
        {
            throw new NotSupportedException();
        }

        public object GetInstance(Type serviceType, string key)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<object> GetAllInstances(Type serviceType)
        {
            throw new NotSupportedException();
        }

        public TService GetInstance<TService>()
        {
            return IoC.Resolve<TService>();
        }

        public TService GetInstance<TService>(string key)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<TService> GetAllInstances<TService>()
        {
            throw new NotSupportedException();
        }
    }
    #endregion
}
}
