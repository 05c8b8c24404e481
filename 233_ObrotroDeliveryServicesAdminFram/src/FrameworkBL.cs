/*
 * Business layer that reads and writes admin console settings through PowerShell cmdlets. Each
 * method logs a trace, builds one command object, and runs it on a runner newly created by the
 * factory. Getters then return the property that the command filled from its output. The
 * constructor names the module and its relative script path on the PowerShellModule base.
 */
using System;
using System.Management.Automation;
using System.Diagnostics.CodeAnalysis;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.Admin.Framework.PowerShell.Commands;
using Obrotro.DeliveryServices.Admin.Framework.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.StoreFront.Model;

namespace Obrotro.DeliveryServices.Admin.Framework.PowerShell
{
    public class FrameworkBL: PowerShellModule, IFrameworkBL
    {
        public FrameworkBL(ICommandRunnerFactory commandRunnerFactory) : base(commandRunnerFactory)
        {
            Logger.TraceInfo("Constructed FrameworkBL");

            // Stores the module name and the relative .psm1 path on the base class.
            Name = "FrameworkModule";
            ModuleFile = "Cmdlets\\FrameworkModule.psm1";
        }

        /// <summary>
        /// Runs Get-STFDeployment first. With more than one deployment it returns MultipleIIS
        /// without running the mode cmdlet. For example, 2 deployments give MultipleIIS whatever
        /// mode is stored, while 0 or 1 return the stored mode.
        /// </summary>
        public OperationMode GetAdminConsoleOperationMode()
        {
            Logger.TraceInfo("Getting Admin Console Mode.");

            GetStoreFrontDeploymentsCommand command = new GetStoreFrontDeploymentsCommand();
            // Each call gets its own runner from the factory, so this method creates up to two.
            CommandRunnerFactory.Create().RunCommand(command);

            if (command.StoreFrontDeployments.Count > 1)
            {
                return OperationMode.MultipleIIS;
            }

            GetAdminConsoleOperationModeCommand modeCommand = new GetAdminConsoleOperationModeCommand();
            CommandRunnerFactory.Create().RunCommand(modeCommand);
            return modeCommand.AdminConsoleOperationMode;
        }

        /// <summary>
        /// No check here against the MultipleIIS override. A mode set here is returned by
        /// GetAdminConsoleOperationMode only while at most one deployment exists.
        /// </summary>
        public void SetAdminConsoleOperationMode(OperationMode mode)
        {
            Logger.TraceInfo("Setting Admin Console Mode.");

            SetAdminConsoleOperationModeCommand command = new SetAdminConsoleOperationModeCommand(mode);
            CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>
        /// Returns false when the cmdlet gives no output, but true when the member is present and
        /// unparseable.
        /// </summary>
        public bool GetAdminConsoleIsEnabled()
        {
            Logger.TraceInfo("Getting Admin Console IsEnabled.");

            GetAdminConsoleIsEnabledCommand command = new GetAdminConsoleIsEnabledCommand();
            CommandRunnerFactory.Create().RunCommand(command);            
            return command.AdminConsoleIsEnabled;
        }

        public void SetAdminConsoleIsEnabled(bool isEnabled)
        {
            Logger.TraceInfo("Setting Admin Console IsEnabled.");

            SetAdminConsoleIsEnabledCommand command = new SetAdminConsoleIsEnabledCommand(isEnabled);
            CommandRunnerFactory.Create().RunCommand(command);
        }

        public bool GetIsRalveVanSideBySideDeployment()
        {
            Logger.TraceInfo("Getting Is RalveVan Side-By-Side Deployment.");

            GetIsRalveVanSideBySideDeploymentCommand command = new GetIsRalveVanSideBySideDeploymentCommand();
            CommandRunnerFactory.Create().RunCommand(command);
            return command.IsRalveVanSideBySideDeployment;
        }

        public void SetIsRalveVanSideBySideDeployment(bool isRalveVanSideBySideDeployment)
        {
            Logger.TraceInfo("Setting Is RalveVan Side-By-Side Deployment.");

            SetIsRalveVanSideBySideDeploymentCommand command = new SetIsRalveVanSideBySideDeploymentCommand(isRalveVanSideBySideDeployment);
            CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>
        /// Has no matching setter. A failure reading the member comes back as false instead of an
        /// exception.
        /// </summary>
        public bool GetIsMultiTenantDeployment()
        {
            Logger.TraceInfo("Getting Is Multi Tenant Deployment.");

            GetIsMultiTenantDeploymentCommand command = new GetIsMultiTenantDeploymentCommand();
            CommandRunnerFactory.Create().RunCommand(command);
            return command.IsMultiTenantDeployment;
        }
    }
}
