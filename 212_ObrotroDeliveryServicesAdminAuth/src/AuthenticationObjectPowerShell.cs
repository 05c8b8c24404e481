namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell
{
    using System.IO;

    using Obrotro.DeliveryServices.Admin.Exceptions;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.Utils.Registry;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    /// <summary>
    /// Locates the installed Obrotro.StoreFront.Authentication scripting module; the folder is relative to the install
    /// directory read from the registry.
    /// </summary>
    public class AuthenticationObjectPowerShell : PowerShellModule
    {
        public const string ModuleName = "Obrotro.StoreFront.Authentication";
        public const string DefaultModuleFolder = @"PowerShellSDK\Modules\" + ModuleName;

        static AuthenticationObjectPowerShell()
        {
            ModuleFolder = DefaultModuleFolder;
        }

        public AuthenticationObjectPowerShell(ICommandRunnerFactory commandRunnerFactory)
            : base(commandRunnerFactory)
        {
            Logger.TraceInfo("Constructed AuthenticationObjectPowerShell");
            Name = ModuleName;
            ModuleFile = ModuleName + ".psd1";
        }

        public static string ModuleFolder { get; private set; }

        public override string GetModulePath()
        {
            string installFolder = IoC.Resolve<IRegistryHelper>().GetStringFromLocalMachine(@"SOFTWARE\Obrotro\DeliveryServices", "InstallDir");
            if (string.IsNullOrEmpty(installFolder))
            {
                throw new DeliveryServicesAdminException();
            }

            return Path.Combine(Path.Combine(installFolder, ModuleFolder), ModuleFile);
        }
    }
}
