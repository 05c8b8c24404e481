/*
 * Finds the web receiver PowerShell module manifest on disk. The static constructor fixes the
 * module folder and the instance constructor sets the module name and manifest file name.
 * GetModulePath then joins the install directory, read from the local-machine registry on every
 * call, with that folder and file.
 */
namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell
{
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.Utils.IIS;
    using Obrotro.DeliveryServices.Admin.Utils.Registry;
    using Obrotro.DeliveryServices.Admin.Exceptions;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
    using global::System.IO;

    public class WebReceiverObjectPowerShell : PowerShellModule
    {
        public const string ModuleName = "Obrotro.StoreFront.WebReceiver";
        public const string DefaultModuleFolder = @"PowerShellSDK\Modules\Obrotro.StoreFront.WebReceiver";

        /// <summary>
        /// Runs once before the type is first used, so ModuleFolder is already set by the time any
        /// GetModulePath call reads it; its private setter means nothing outside this class can
        /// change it.
        /// </summary>
        static WebReceiverObjectPowerShell()
        {
            ModuleFolder = DefaultModuleFolder;
        }

        public WebReceiverObjectPowerShell(ICommandRunnerFactory commandRunnerFactory)
            : base(commandRunnerFactory)
        {
            Logger.TraceInfo("Constructed WebReceiverObjectPowerShell");
            Name = ModuleName;
            ModuleFile = "Obrotro.StoreFront.WebReceiver.psd1";
        }

        public static string ModuleFolder { get; private set; }

        public override string GetModulePath()
        {
            // An empty or missing InstallDir raises DeliveryServicesAdminException, because
            // Path.Combine on an empty folder would produce a path relative to the current
            // directory.
            string installFolder = IoC.Resolve<IRegistryHelper>().GetStringFromLocalMachine(@"SOFTWARE\Obrotro\DeliveryServices", "InstallDir");
            if (string.IsNullOrEmpty(installFolder))
            {
                throw new DeliveryServicesAdminException();
            }
            // Example: with InstallDir C:\Program Files\Obrotro\DeliveryServices the result ends
            // in
            // PowerShellSDK\Modules\Obrotro.StoreFront.WebReceiver\Obrotro.StoreFront.WebReceiver.psd1.
            return Path.Combine(Path.Combine(installFolder, ModuleFolder), ModuleFile);
        }
    }
}
