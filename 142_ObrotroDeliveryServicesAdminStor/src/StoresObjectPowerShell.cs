/*
 * Finds the manifest of the stores PowerShell module. The constructor sets the module name and
 * manifest file name, and GetModulePath builds the full path from the install directory read from
 * the local machine registry, the static module folder and that manifest name.
 */
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.Registry;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System;
using System.IO;
using System.Management.Automation;
using Exceptions = Obrotro.DeliveryServices.Admin.Exceptions;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell
{
    public class StoresObjectPowerShell : PowerShellModule
    {
        public const string ModuleName = "Obrotro.StoreFront.Stores";
        public const string DefaultModuleFolder = @"PowerShellSDK\Modules\Obrotro.StoreFront.Stores";

        public static string ModuleFolder { get; private set; }

        /// <summary>
        /// ModuleFolder starts as DefaultModuleFolder, and its setter is private, so only this
        /// class can change it.
        /// </summary>
        static StoresObjectPowerShell()
        {
            ModuleFolder = DefaultModuleFolder;
        }

        public StoresObjectPowerShell(ICommandRunnerFactory commandRunnerFactory)
            : base(commandRunnerFactory)
        {
            Logger.TraceInfo("Constructed StoresObjectPowerShell");
            Name = ModuleName;
            // ModuleFile is the manifest file name that GetModulePath appends last.
            ModuleFile = "Obrotro.StoreFront.Stores" + ".psd1";
        }

        public override string GetModulePath()
        {
            String installDir =
                Utils.IoC.Resolve<IRegistryHelper>().GetStringFromLocalMachine(@"SOFTWARE\Obrotro\DeliveryServices", "InstallDir");
            // A missing or empty InstallDir value throws, so GetModulePath never returns a
            // relative path.
            if (string.IsNullOrEmpty(installDir))
            {
                throw new Exceptions.DeliveryServicesAdminException();
            }
            // With InstallDir "C:\DS" this yields
            // "C:\DS\PowerShellSDK\Modules\Obrotro.StoreFront.Stores\Obrotro.StoreFront.Stores.psd1".
            return Path.Combine(Path.Combine(installDir, ModuleFolder), ModuleFile);
        }
    }
}
