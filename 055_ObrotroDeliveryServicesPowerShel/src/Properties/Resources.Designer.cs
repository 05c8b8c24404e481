// Strongly typed access to Resources.resx, holding the messages the command runner reports.
namespace Obrotro.DeliveryServices.PowerShell.Command.Runner.Properties
{
    using System.Globalization;
    using System.Resources;

    internal static class Resources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                return resourceManager ?? (resourceManager = new ResourceManager(
                    "Obrotro.DeliveryServices.PowerShell.Command.Runner.Properties.Resources", typeof(Resources).Assembly));
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string CommandRunnerFactory_AddModule_Failed_to_import_required_module { get { return ResourceManager.GetString("CommandRunnerFactory_AddModule_Failed_to_import_required_module", Culture); } }

        internal static string CommandRunnerFactory_AddModule_PowerShell_module_not_found { get { return ResourceManager.GetString("CommandRunnerFactory_AddModule_PowerShell_module_not_found", Culture); } }

        internal static string CommandRunnerFactory_AddSnapin_Failed_to_add_required_snapin { get { return ResourceManager.GetString("CommandRunnerFactory_AddSnapin_Failed_to_add_required_snapin", Culture); } }

        internal static string CommandRunnerFactory_SetProcessExecutionPolicy_Failed_to_set_process_execution_policy { get { return ResourceManager.GetString("CommandRunnerFactory_SetProcessExecutionPolicy_Failed_to_set_process_execution_policy", Culture); } }

        internal static string PowerShellCommandRunner_CheckModuleSignedError { get { return ResourceManager.GetString("PowerShellCommandRunner_CheckModuleSignedError", Culture); } }

        internal static string PowerShellCommandRunner_InvokeCommand_An_error_ocured_during_running_a_PowerShell_command { get { return ResourceManager.GetString("PowerShellCommandRunner_InvokeCommand_An_error_ocured_during_running_a_PowerShell_command", Culture); } }

        internal static string PowerShellCommandRunner_RunCommand_AccessDenied_error_occurred_running_the_command { get { return ResourceManager.GetString("PowerShellCommandRunner_RunCommand_AccessDenied_error_occurred_running_the_command", Culture); } }

        internal static string PowerShellCommandRunner_RunCommand_An_error_occurred_running_the_command { get { return ResourceManager.GetString("PowerShellCommandRunner_RunCommand_An_error_occurred_running_the_command", Culture); } }
    }
}
