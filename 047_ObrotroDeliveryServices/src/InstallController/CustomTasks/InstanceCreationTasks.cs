namespace Obrotro.DeliveryServices.InstallController.CustomTasks
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Reflection;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Framework.Interfaces;
    using Obrotro.DeliveryServices.InstallController.Interfaces;
    using Obrotro.DeliveryServices.PowerShell.Command.Runner;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    /// <summary>
    /// Defines all individual/single instances that can exist in the StoreFront system which are run as install
    /// actions on upgrade. 
    /// </summary>
    [Localizable(false)]
    public static class InstanceCreationTasks
    {
        #region File path constants

        private const string KirkUpgradeModule = "SF_2_5_UpgradeModule.psm1";

        private const string ArthurUpgradeModule = "SF_2_6_UpgradeModule.psm1";

        private const string DannoUpgradeModule = "SF_3_0_UpgradeModule.psm1";

        private const string BladeUpgradeModule = "SF_3_5_UpgradeModule.psm1";

        private const string ColdfireUpgradeModule = "SF_3_6_UpgradeModule.psm1";

        private const string DareDevilUpgradeModule = "SF_3_7_UpgradeModule.psm1";

        private const string ElektraUpgradeModule = "SF_3_8_UpgradeModule.psm1";

        private const string NixUpgradeModule = "SF_3_18_UpgradeModule.psm1";

        private const string VersionIndependantUpgradeModule = "SF_Version_Independant_UpgradeModule.psm1";

        private const string UtilsModule = "UtilsModule.psm1";

        private const string ClusterConfigurationModule = "ClusterConfigurationModule.psm1";

        private const string StoresModule = "StoresModule.psm1";

        private const string AuthenticationModule = "AuthenticationModule.psm1";

        private const string WebReceiverModule = "WebReceiverModule.psm1";

        private const string RoamingRecordsModule = "RoamingRecordsModule.psm1";

        private const string FarmsModule = "FarmsModule.psm1";

        private const string ServiceRecordsModule = "ServiceRecordsModule.psm1";

        #endregion

        /// <summary>
        /// Initializes static members of the <see cref="InstanceCreationTasks" /> class.
        /// </summary>
        static InstanceCreationTasks()
        {
            // Static list shared by all callers for the life of the process.
            SingleInstanceClassesCreated = new List<Guid>();
        }

        /// <summary>
        /// Gets the feature instances created.
        /// </summary>
        public static List<Guid> SingleInstanceClassesCreated { get; private set; }

        /// <summary>
        /// Resolved on each access; throws when the Administration InstallDir registry value is
        /// missing.
        /// </summary>
        private static string AdminConsoleModulePath
        {
            get
            {
                string baseModulePath = StoreFrontRegistry.GetAdministrationProperty("InstallDir") as string;
                if (baseModulePath == null)
                {
                    throw new Exception("Unable to locate Administration Console installation directory.");
                }

                return Path.Combine(baseModulePath, @"Cmdlets");
            }
        }

        /// <summary>
        /// The upgrade scripts are expected in the same folder as this assembly.
        /// </summary>
        private static string UpgradeModulePath
        {
            get
            {
                string baseModulePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                // Location is an empty string, not null, for assemblies loaded from bytes, and
                // Path.GetDirectoryName then throws.
                if (baseModulePath == null)
                {
                    throw new Exception("Unable to locate Administration Console installation directory.");
                }

                return Path.GetDirectoryName(baseModulePath);
            }
        }

        /// <summary>
        /// Tasks that should be carried out after all custom setup files are run, but before the upgrade wizard page is displayed
        /// </summary>
        /// <param name="versionFrom">Version that is being upgraded from</param>
        /// <param name="versionTo">Version that is being upgraded to</param>
        /// <param name="previousController">Represents the instance of the <see cref="IFrameworkVersionController"/>
        /// that was being used before the uprade process.</param>
        /// <param name="newController">Represents the instance of the new <see cref="IFrameworkController"/>.</param>
        public static void ExecuteRequiredPreUpgradePowerShell(Version versionFrom, Version versionTo, IFrameworkVersionController previousController, IFrameworkController newController)
        {
            // Upgrade tasks for upgrading to next major release
            // 1. New environment gateway module doesnt exist prior to Kirk, only Arthur
            // so we must execute prepare upgrade for previous Kirk instances.
            if (IsVersionPreThisMajorRelease(versionFrom))
            {
                // The Kirk upgrade module is loaded so that Start-PrepareUpgrade is defined in the
                // session that runs it.
                CommandRunnerFactory commandRunnerFactory = new CommandRunnerFactory();
                // The module is registered with the factory when it is constructed; the variable
                // itself is never used afterwards.
                PowerShellModule kirkPowerShellUpgradeModule = new KirkPowerShellUpgradeModule(commandRunnerFactory, Path.Combine(UpgradeModulePath, KirkUpgradeModule));
                Dictionary<string, object> parameterList = new Dictionary<string, object>();
                var preUpgradeKirk = new PowerShellCommandNoResultBase("Start-PrepareUpgrade", parameterList);
                ICommandRunner runner = commandRunnerFactory.Create(true);
                runner.RunCommand(preUpgradeKirk);
            }
        }

        /// <summary>
        /// Confirms if the upgrade version is prior to this major release
        /// </summary>
        /// <param name="versionFrom">Version upgrading from</param>
        /// <returns>Returns boolean of check</returns>
        private static bool IsVersionPreThisMajorRelease(Version versionFrom)
        {
            // Gets the assembly version
            Version thisVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

            Version thisMajorRelease = new Version(thisVersion.Major, thisVersion.Minor);
            return versionFrom < thisMajorRelease;
        }

        /// <summary>
        /// Tasks that should be carried out after all custom setup files are run, and after all the upgrade wizard pages are displayed
        /// </summary>
        /// <param name="versionFrom">Version that is being upgraded from</param>
        /// <param name="versionTo">Version that is being upgraded to</param>
        /// <param name="previousController">Represents the instance of the <see cref="IFrameworkVersionController"/>
        /// that was being used before the uprade process.</param>
        /// <param name="newController">Represents the instance of the new <see cref="IFrameworkController"/>.</param>
        public static void ExecuteRequiredPostUpgradePowerShell(Version versionFrom, Version versionTo, IFrameworkVersionController previousController, IFrameworkController newController)
        {
            // Upgrade tasks for upgrading to next major release
            // 1. New environment gateway module doesnt exist prior to Kirk, only Arthur
            // so we must execute upgrades for previous Kirk instances. can only upgrade one module at a time
            // due to an issue in creation of filters
            if (IsVersionPreThisMajorRelease(versionFrom))
            {
                // The steps are cumulative and must run oldest first. An install from 2.6, for
                // example, runs everything from the 3.0 module onward, each in its own session.
                if (versionFrom < new Version(2, 5))
                {
                    ExecutePostUpgradePowerShellModule<KirkPowerShellUpgradeModule>(Path.Combine(UpgradeModulePath, KirkUpgradeModule));
                }

                if (versionFrom < new Version(2, 6))
                {
                    ExecutePostUpgradePowerShellModule<ArthurPowerShellUpgradeModule>(Path.Combine(UpgradeModulePath, ArthurUpgradeModule));
                }

                if (versionFrom < new Version(3, 0))
                {
                    ExecutePostUpgradePowerShellModule<DannoPowerShellUpgradeModule>(Path.Combine(UpgradeModulePath, DannoUpgradeModule));
                }

                // The threshold here is 3.1, not 3.5, so a 3.0 or 3.0.x install runs the Blade
                // module.
                if (versionFrom < new Version(3, 1))
                {
                    ExecutePostUpgradePowerShellModule<BladePowerShellUpgradeModule>(Path.Combine(UpgradeModulePath, BladeUpgradeModule));
                }

                if (versionFrom < new Version(3, 6))
                {
                    ExecutePostUpgradePowerShellModule<ColdfirePowerShellUpgradeModule>(Path.Combine(UpgradeModulePath, ColdfireUpgradeModule));
                }

                if (versionFrom < new Version(3, 7))
                {
                    // Loads the DareDevil script file under the Coldfire module name.
                    ExecutePostUpgradePowerShellModule<ColdfirePowerShellUpgradeModule>(Path.Combine(UpgradeModulePath, DareDevilUpgradeModule));
                }

                if (versionFrom < new Version(3, 8))
                {
                    ExecutePostUpgradePowerShellModule<ElektraPowerShellUpgradeModule>(Path.Combine(UpgradeModulePath, ElektraUpgradeModule));
                }

                if (versionFrom < new Version(3, 18))
                {
                    ExecutePostUpgradePowerShellModule<NixPowerShellUpgradeModule>(Path.Combine(UpgradeModulePath, NixUpgradeModule));
                }

                // Always runs last, whatever the starting version, once the version-specific steps
                // are done.
                ExecutePostUpgradePowerShellModule<VersionIndependantPowerShellUpgradeModule>(Path.Combine(UpgradeModulePath, VersionIndependantUpgradeModule));
            }
        }

        /// <summary>
        /// Executes a post upgrade powershell module, ensuring all required modules are setup
        /// in a single powershell session.
        /// </summary>
        /// <typeparam name="PSUpgradeModule">The upgrade module being executed</typeparam>
        /// <param name="upgradeModulePath">Path to the upgrade module file</param>
        private static void ExecutePostUpgradePowerShellModule<PSUpgradeModule>(string upgradeModulePath)
        {
            // Each call uses a new factory, so every upgrade module gets its own session with the
            // shared admin modules reloaded.
            CommandRunnerFactory commandRunnerFactory = new CommandRunnerFactory();

            // The admin console modules are registered with the factory before the upgrade module,
            // so their commands are available when it runs.
            new UtilsPowerShellModule(commandRunnerFactory, Path.Combine(AdminConsoleModulePath, UtilsModule));
            new ClusterConfigurationPowerShellModule(commandRunnerFactory, Path.Combine(AdminConsoleModulePath, ClusterConfigurationModule));
            new AuthenticationPowerShellModule(commandRunnerFactory, Path.Combine(AdminConsoleModulePath, AuthenticationModule));
            new WebReceiverPowerShellModule(commandRunnerFactory, Path.Combine(AdminConsoleModulePath, WebReceiverModule));
            new StoresPowerShellModule(commandRunnerFactory, Path.Combine(AdminConsoleModulePath, StoresModule));
            new RoamingRecordsPowerShellModule(commandRunnerFactory, Path.Combine(AdminConsoleModulePath, RoamingRecordsModule));
            new FarmsPowerShellModule(commandRunnerFactory, Path.Combine(AdminConsoleModulePath, FarmsModule));
            new ServiceRecordsPowerShellModule(commandRunnerFactory, Path.Combine(AdminConsoleModulePath, ServiceRecordsModule));

            // PSUpgradeModule must have a public (factory, path) constructor; without one this
            // fails at run time.
            Activator.CreateInstance(typeof(PSUpgradeModule), commandRunnerFactory, upgradeModulePath);

            Dictionary<string, object> parameterList = new Dictionary<string, object>();
            // End-CompleteUpgrade is assumed to be defined by the loaded upgrade module.
            var endCompleteUpgrade = new PowerShellCommandNoResultBase("End-CompleteUpgrade", parameterList);
            // The argument true is passed to the factory for every upgrade command.
            ICommandRunner runner = commandRunnerFactory.Create(true);
            runner.RunCommand(endCompleteUpgrade);
        }

        /// <summary>
        /// Represents a upgrade powershell module for use in the install process
        /// </summary>
        public class UpgradePowerShellModule : PowerShellModule
        {
            /// <summary>
            /// Name identifies the module within the session, and ModuleFile is the full path to
            /// the .psm1 file that gets loaded.
            /// </summary>
            public UpgradePowerShellModule(string moduleName, ICommandRunnerFactory factory, string path)
                : base(factory)
            {
                this.Name = moduleName;
                this.ModuleFile = path;
            }

            public override string GetModulePath()
            {
                return this.ModuleFile;
            }
        }

        /// <summary>
        /// Represents the authentication powershell module
        /// </summary>
        public class AuthenticationPowerShellModule : UpgradePowerShellModule
        {
            public AuthenticationPowerShellModule(ICommandRunnerFactory factory, string path)
                : base("AuthenticationModule", factory, path)
            {
            }
        }

        /// <summary>
        /// Represents the utils powershell module
        /// </summary>
        public class UtilsPowerShellModule : UpgradePowerShellModule
        {
            public UtilsPowerShellModule(ICommandRunnerFactory factory, string path)
                : base("UtilsModule", factory, path)
            {
            }
        }

        /// <summary>
        /// Represents the cluster configuration powershell module
        /// </summary>
        public class ClusterConfigurationPowerShellModule : UpgradePowerShellModule
        {
            public ClusterConfigurationPowerShellModule(ICommandRunnerFactory factory, string path)
                : base("ClusterConfigurationModule", factory, path)
            {
            }
        }
        
        /// <summary>
        /// Represents the store powershell module
        /// </summary>
        public class StoresPowerShellModule : UpgradePowerShellModule
        {
            public StoresPowerShellModule(ICommandRunnerFactory factory, string path)
                : base("StoresModule", factory, path)
            {
            }
        }

        /// <summary>
        /// Represents the web receiver powershell module
        /// </summary>
        public class WebReceiverPowerShellModule : UpgradePowerShellModule
        {
            public WebReceiverPowerShellModule(ICommandRunnerFactory factory, string path)
                : base("WebReceiverModule", factory, path)
            {
            }
        }

        /// <summary>
        /// Represents the roaming records powershell module
        /// </summary>
        public class RoamingRecordsPowerShellModule : UpgradePowerShellModule
        {
            public RoamingRecordsPowerShellModule(ICommandRunnerFactory factory, string path)
                : base("RoamingRecordsModule", factory, path)
            {
            }
        }

        /// <summary>
        /// Represents the farms powershell module
        /// </summary>
        public class FarmsPowerShellModule : UpgradePowerShellModule
        {
            public FarmsPowerShellModule(ICommandRunnerFactory factory, string path)
                : base("FarmsModule", factory, path)
            {
            }
        }

        /// <summary>
        /// Represents the service records powershell module
        /// </summary>
        public class ServiceRecordsPowerShellModule : UpgradePowerShellModule
        {
            public ServiceRecordsPowerShellModule(ICommandRunnerFactory factory, string path)
                : base("ServiceRecordsModule", factory, path)
            {
            }
        }

        /// <summary>
        /// Represents the Kirk powershell upgrade module
        /// </summary>
        public class KirkPowerShellUpgradeModule : UpgradePowerShellModule
        {
            public KirkPowerShellUpgradeModule(ICommandRunnerFactory factory, string path)
                : base("KirkPowerShellUpgradeModule", factory, path)
            {
            }
        }

        /// <summary>
        /// Represents the Arthur powershell upgrade module
        /// </summary>
        public class ArthurPowerShellUpgradeModule : UpgradePowerShellModule
        {
            public ArthurPowerShellUpgradeModule(ICommandRunnerFactory factory, string path)
                : base("ArthurPowerShellUpgradeModule", factory, path)
            {
            }
        }

        /// <summary>
        /// Represents the Danno powershell upgrade module
        /// </summary>
        public class DannoPowerShellUpgradeModule : UpgradePowerShellModule
        {
            public DannoPowerShellUpgradeModule(ICommandRunnerFactory factory, string path) 
                : base("DannoPowerShellUpgradeModule", factory, path)
            {
            }    
        }

        /// <summary>
        /// Represents the Blade powershell upgrade module
        /// </summary>
        public class BladePowerShellUpgradeModule : UpgradePowerShellModule
        {
            public BladePowerShellUpgradeModule(ICommandRunnerFactory factory, string path)
                : base("BladePowerShellUpgradeModule", factory, path)
            {
            }
        }
        
        /// <summary>
        /// Represents the Coldfire powershell upgrade module
        /// </summary>
        public class ColdfirePowerShellUpgradeModule : UpgradePowerShellModule
        {
            public ColdfirePowerShellUpgradeModule(ICommandRunnerFactory factory, string path)
                : base("ColdfirePowerShellUpgradeModule", factory, path)
            {
            }
        }
        
        /// <summary>
        /// Represents the Elektra powershell upgrade module
        /// </summary>
        public class ElektraPowerShellUpgradeModule : UpgradePowerShellModule
        {
            public ElektraPowerShellUpgradeModule(ICommandRunnerFactory factory, string path)
                : base("ElektraPowerShellUpgradeModule", factory, path)
            {
            }
        }

        /// <summary>
        /// Represents the Nix powershell upgrade module
        /// </summary>
        public class NixPowerShellUpgradeModule : UpgradePowerShellModule
        {
            public NixPowerShellUpgradeModule(ICommandRunnerFactory factory, string path)
                : base("NixPowerShellUpgradeModule", factory, path)
            {
            }
        }

        /// <summary>
        /// Represents the PowerShell module to upgrade version independant components, for example
        /// roaming secure config.
        /// </summary>
        public class VersionIndependantPowerShellUpgradeModule : UpgradePowerShellModule
        {
            public VersionIndependantPowerShellUpgradeModule(ICommandRunnerFactory factory, string path)
                : base("VersionIndependantPowerShellUpgradeModule", factory, path)
            {
            }
        }
    }
}
