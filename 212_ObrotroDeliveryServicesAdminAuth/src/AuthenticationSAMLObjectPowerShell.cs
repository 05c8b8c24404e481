/*
 * Locates the SAML authentication PowerShell module. The constructor sets the module name and
 * manifest file, and GetModulePath joins the DeliveryServices install directory from the
 * local-machine registry, the module folder and the manifest name.
 */
namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell
{
    using System.Diagnostics.CodeAnalysis;
    using System.IO;

    using Obrotro.DeliveryServices.Admin.Exceptions;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.Utils.Registry;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    public class AuthenticationSAMLObjectPowerShell : PowerShellModule
    {
        public const string ModuleName = "Obrotro.StoreFront.Authentication.Saml";
        public const string DefaultModuleFolder = @"PowerShellSDK\Modules\" + ModuleName;
        public AuthenticationSAMLObjectPowerShell(ICommandRunnerFactory commandRunnerFactory) : base(commandRunnerFactory)
        {
            Logger.TraceInfo("Constructed AuthenticationSamlObjectPowerShell");
            Name = ModuleName;
            ModuleFile = "Obrotro.StoreFront.Authentication.Saml.psd1";
        }

        /// <summary>
        /// Set to DefaultModuleFolder by the static constructor; the private setter keeps changes
        /// inside this class.
        /// </summary>
        public static string ModuleFolder { get; private set; }

        static AuthenticationSAMLObjectPowerShell()
        {
            ModuleFolder = DefaultModuleFolder;
        }

        public override string GetModulePath()
        {
            var registryHelper = IoC.Resolve<IRegistryHelper>();

            var installDir = registryHelper.GetStringFromLocalMachine(@"SOFTWARE\Obrotro\DeliveryServices", "InstallDir");
            // A missing or empty install directory throws rather than producing a relative path.
            if (string.IsNullOrEmpty(installDir))
            {
                throw new DeliveryServicesAdminException();
            }

            // For example, install dir C:\DS gives
            // C:\DS\PowerShellSDK\Modules\Obrotro.StoreFront.Authentication.Saml\Obrotro.StoreFront.Authentication.Saml.psd1.
            return Path.Combine(Path.Combine(installDir, ModuleFolder), ModuleFile);
        }
    }
}
