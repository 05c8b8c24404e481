/*
 * Deployment step that runs one PowerShell upgrade command for a store. The constructor reads the
 * administration install directory from the registry and builds the two module objects against a
 * command runner factory, using files from the Cmdlets folder. It then creates the runner and
 * prepares the command with the site id, virtual path and site name. Execute only runs that
 * prepared command, and Rollback and the prerequisite check do nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Obrotro.DeliveryServices.DazzleResources.Installer.Upgrade
{
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Framework.Deployment;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
    using Obrotro.DeliveryServices.PowerShell.Command.Runner;

    public class ConfigureSubscriptionStoreStep : DeploymentStep
    {
        private const string UtilsModule = "UtilsModule.psm1";
        private const string StoresModule = "StoresModule.psm1";

        private ICommandRunner CmdRunner { get; set; }
        private PowerShellCommandNoResultBase ConfigureStoreSubscriptionServiceCmd { get; set; }

        public ConfigureSubscriptionStoreStep(long siteId, string virtualPath, string siteName)
        {
            var installDir = StoreFrontRegistry.GetAdministrationProperty("InstallDir") as string;
            // The check happens at construction, so a missing or non-string InstallDir value fails
            // when the step is created rather than when it runs.
            if (installDir == null)
            {
                throw new Exception("Unable to locate Administration Console installation directory.");
            }

            // Create the powershell environment
            installDir = Path.Combine(installDir, "Cmdlets");

            var cmdRunnerFactory = new CommandRunnerFactory();
            // The module objects are not kept; each is built with the factory before Create is
            // called on it.
            new UtilsPowerShellModule(cmdRunnerFactory, Path.Combine(installDir, UtilsModule));
            new StoresPowerShellModule(cmdRunnerFactory, Path.Combine(installDir, StoresModule));

            this.CmdRunner = cmdRunnerFactory.Create(true);
            
            var pairs = new Dictionary<string, object>();
            // These keys name the values handed to the command along with the site id, virtual
            // path and site name.
            pairs.Add("siteId", siteId);
            pairs.Add("virtualPath", virtualPath);
            pairs.Add("siteName", siteName);

            this.ConfigureStoreSubscriptionServiceCmd = new PowerShellCommandNoResultBase("Update-SubscriptionStoreSeviceUpgrade", pairs);
        }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine("DazzleResourcesFeatureInstance::ConfigureStoreSubscriptionServiceCmd: Executing step");
            // Any failure from the runner propagates, and because RollBack is empty, nothing is
            // undone.
            this.CmdRunner.RunCommand(this.ConfigureStoreSubscriptionServiceCmd);
            Trace.WriteLine("DazzleResourcesFeatureInstance::ConfigureStoreSubscriptionServiceCmd: Completed default install of required Roaming components");
        }

        public override void RollBack()
        {
        }

        public override void CheckPrerequisites()
        {
        }

        public class UtilsPowerShellModule :  PowerShellModule
        {
            public UtilsPowerShellModule(ICommandRunnerFactory factory, string path)
                : base(factory)
            {
                this.Name = "UtilsModule";
                this.ModuleFile = path;
            }

            /// <summary>
            /// Returns the full path given at construction, for example
            /// installDir\Cmdlets\UtilsModule.psm1.
            /// </summary>
            public override string GetModulePath()
            {
                return this.ModuleFile;
            }
        }

        public class StoresPowerShellModule : PowerShellModule
        {
            public StoresPowerShellModule(ICommandRunnerFactory factory, string path)
                : base(factory)
            {
                this.Name = "StoresModule";
                this.ModuleFile = path;
            }

            public override string GetModulePath()
            {
                return this.ModuleFile;
            }
        }
    }
}
