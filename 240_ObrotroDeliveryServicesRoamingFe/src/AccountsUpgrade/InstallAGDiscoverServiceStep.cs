/*
 * Prepares and runs the PowerShell command that installs the AG discover feature at /AGServices on
 * the selected IIS site. The constructor reads the administration install directory, site id and
 * host base URL, and derives whether HTTPS is used. It then builds the Install-DSAGDiscoverFeature
 * command from those values, so lookup failures surface when the step is created, not when it
 * runs. Execute reloads the framework controller, runs the command, and reloads again so later
 * steps see registry changes made by the cmdlet. RollBack and CheckPrerequisites do nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.PowerShell.Command.Runner;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.RoamingFeature.Installer.AccountsUpgrade
{
    public class InstallAGDiscoverServiceStep : DeploymentStep
    {
        #region Constants

        private const string AGDiscoverVirtualPath = "/AGServices";

        #endregion

        #region Properties

        private ICommandRunner CmdRunner { get; set; }
        private PowerShellCommandNoResultBase InstallDsAgDiscoverCmd { get; set; }

        #endregion

        public InstallAGDiscoverServiceStep()
        {
            Trace.WriteLine("RoamingFeatureInstance::InstallAGDiscoverServiceStep: Creating new step");

            //get the admin installation directory
            string adminInstallationDir = StoreFrontRegistry.GetAdministrationProperty("InstallDir") as string;
            // A missing InstallDir stops construction with an exception, because the module paths
            // below are built from it.
            if (adminInstallationDir == null)
            {
                throw new Exception("Unable to locate Administration Console installation directory.");
            }

            IFrameworkController controller = DSRegistry.GetRegistry().FrameworkController;
            string instanceId = controller.GetFrameworkProperty("SelectedIISWebSiteId");
            string baseUrl = controller.GetFrameworkProperty("HostBaseUrl");
            // A HostBaseUrl with the https scheme gives true and any other scheme gives false; new
            // Uri throws if the property is null or not an absolute URI.
            bool useHttps = new Uri(baseUrl).Scheme == Uri.UriSchemeHttps;
            // Both .psm1 module files are expected in the Cmdlets subfolder of the administration
            // install directory.
            adminInstallationDir = Path.Combine(adminInstallationDir, "Cmdlets");

            CommandRunnerFactory factory = new CommandRunnerFactory();
            UtilsPowerShellModule m = new UtilsPowerShellModule(factory, Path.Combine(adminInstallationDir, "UtilsModule.psm1"));
            RoamingPowerShellModule rm = new RoamingPowerShellModule(factory, Path.Combine(adminInstallationDir, "RoamingRecordsModule.psm1"));
            this.CmdRunner = factory.Create(true);

            //preparing cmdlets
            var isssCommandParameters = new Dictionary<string, object>
            {
                { "SiteId", instanceId },
                { "VirtualPath", AGDiscoverVirtualPath },
                { "UseHttps", useHttps }
            };
            // Parameters are fixed at construction, so changes to site properties made after this
            // point are not picked up by the command.
            this.InstallDsAgDiscoverCmd = new PowerShellCommandNoResultBase("Install-DSAGDiscoverFeature", isssCommandParameters);
        }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine("RoamingFeatureInstance::InstallAGDiscoverServiceStep: Executing step");
            
            //make sure controller has the updated values
            var controller = DSRegistry.GetRegistry().FrameworkController;
            // Loading first makes the controller's values current before the cmdlet runs.
            controller.Load();

            this.CmdRunner.RunCommand(this.InstallDsAgDiscoverCmd);

            //update our framework controller from registry incase cmdlets changed
            controller.Load();
            DSRegistry.GetRegistry().FrameworkController.Load();

            Trace.WriteLine("RoamingFeatureInstance::InstallAGDiscoverServiceStep: Completed default install of InstallAGDiscoverServiceStep component");
        }

        public override void RollBack()
        {
        }

        public override void CheckPrerequisites()
        {
        }

        /// <summary>
        /// Names the module and points it at an explicit .psm1 path, which GetModulePath returns
        /// unchanged.
        /// </summary>
        public class UtilsPowerShellModule : PowerShellModule
        {
            public UtilsPowerShellModule(ICommandRunnerFactory factory, string path)
                : base(factory)
            {
                Name = "UtilsModule";
                ModuleFile = path;
            }

            public override string GetModulePath()
            {
                return ModuleFile;
            }
        }

        /// <summary>
        /// Same pattern as UtilsPowerShellModule, for the roaming records module file.
        /// </summary>
        public class RoamingPowerShellModule : PowerShellModule
        {
            public RoamingPowerShellModule(ICommandRunnerFactory factory, string path)
                : base(factory)
            {
                Name = "RoamingRecordsModule";
                ModuleFile = path;
            }

            public override string GetModulePath()
            {
                return ModuleFile;
            }
        }
    }
}
