/*
 * Loads the Obrotro.StoreFront PowerShell module from the install directory. The static
 * constructor sets the module folder. The instance constructor sets the module name and the
 * manifest file name. GetModulePath reads InstallDir from the local machine registry through the
 * IoC container and joins it with the folder and the file. If InstallDir is missing or empty, it
 * throws rather than return a relative path.
 */
using System.IO;
using Obrotro.DeliveryServices.Admin.Exceptions;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Registry;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell
{
    public class StoreFrontObjectPowerShell : PowerShellModule
    {
        public const string ModuleName = @"Obrotro.StoreFront";
        public const string DefaultModuleFolder = @"PowerShellSDK\Modules\Obrotro.StoreFront";

        static StoreFrontObjectPowerShell()
        {
            // ModuleFolder has a private setter. In the code shown it is assigned only here, so it
            // always equals DefaultModuleFolder.
            ModuleFolder = DefaultModuleFolder;
        }

        public StoreFrontObjectPowerShell(ICommandRunnerFactory commandRunnerFactory)
            : base(commandRunnerFactory)
        {
            Logger.TraceInfo("Constructed StoreFrontObjectPowerShell");
            Name = ModuleName;
            ModuleFile = @"Obrotro.StoreFront.psd1";
        }

        public static string ModuleFolder { get; private set; }

        public override string GetModulePath()
        {
            // The registry helper is resolved from the container on every call, so it must be
            // registered before GetModulePath runs.
            string modulePath = IoC.Resolve<IRegistryHelper>().GetStringFromLocalMachine(@"SOFTWARE\Obrotro\DeliveryServices", @"InstallDir");
            if (string.IsNullOrEmpty(modulePath))
            {
                // The exception carries no message, so the cause has to be inferred from the call
                // site.
                throw new DeliveryServicesAdminException();
            }
            // Yields
            // InstallDir\PowerShellSDK\Modules\Obrotro.StoreFront\Obrotro.StoreFront.psd1.
            return Path.Combine(Path.Combine(modulePath, ModuleFolder), ModuleFile);
        }
    }
}
